using System;
using System.Runtime.CompilerServices;
using vc.cppcli.attributes.j;
using vc.cppcli.modopts;

namespace vc.cppcli.modopts
{
    internal class IsChar16_t
    {
    }

    internal class IsChar32_t
    {
    }
}
namespace vc.cppcli.attributes.j
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string A_0)
        {
        }
    }
}
