/*
 * Wraps one native object, reached through the pointer in amg2d, so managed code can drive it. The
 * constructor allocates and builds that object, and Dispose destroys and frees it. Every other
 * public method passes amg2d and its own arguments to the matching Module1 function and returns
 * the native result unchanged. Strings go across as ANSI text in unmanaged memory, arrays are
 * pinned for the length of one call, and single values come back through caller-supplied pointers.
 * The methods that take a second automesh2dui dispose that argument once the call ends, so the
 * caller gives up ownership of it.
 */
using System;
using System.Runtime.InteropServices;

namespace automesh2dcs;

/// <summary>
/// Owns exactly one native object for its whole lifetime. Calls made after Dispose pass a null
/// pointer to Module1, and the wrapper itself does not check for this.
/// </summary>
public class automesh2dui : IDisposable
{
    /// <summary>
    /// Null when the allocation in the constructor returned null, and null again after
    /// DestroyNative. Otherwise it points to an 8-byte block that this instance alone must free.
    /// </summary>
    private unsafe CAutomesh2DUI* amg2d;

    /// <summary>
    /// Follows the steps of a C++ new expression: it allocates raw storage, constructs the object
    /// in place, and frees the storage only if construction does not finish.
    /// </summary>
    public unsafe automesh2dui()
    {
        // The size 8 must match the size passed to Module1.delete in DestroyNative and in the
        // finally block below, because the same block is released with that size.
        CAutomesh2DUI* ptr = (CAutomesh2DUI*)Module1.@new(8);
        // Stays false only when ConstructAutomesh2DUI throws. The finally block then frees ptr,
        // and the exception still propagates to the caller.
        bool flag = false;
        CAutomesh2DUI* new2dui;
        try
        {
            // When allocation yields null, no construction is tried and the wrapper is left
            // holding a null pointer.
            if (ptr != null)
            {
                // The constructed object lives in the storage allocated above. The returned
                // pointer is what gets stored and later destroyed.
                new2dui = Module1.ConstructAutomesh2DUI(ptr);
                flag = true;
            }
            else
            {
                new2dui = null;
                flag = true;
            }
        }
        finally
        {
            // This runs only on the exception path. Construction did not complete, so only the raw
            // memory is released and no destructor is run.
            if (!flag)
            {
                Module1.delete(ptr, 8);
            }
        }
        // The field is assigned only after construction succeeded, so a partly built object is
        // never stored.
        amg2d = new2dui;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Tears down the native object in two ordered steps. The destructor runs first and the 8-byte
    /// block is freed second, because freeing first would leave the destructor working on released
    /// memory.
    /// </summary>
    private unsafe void DestroyNative()
    {
        CAutomesh2DUI* ptr = amg2d;
        if (ptr != null)
        {
            // Must come before the delete on the next line so the object can release whatever it
            // holds while its storage is still valid.
            Module1.DestructAutomesh2DUI(ptr);
            Module1.delete(ptr, 8);
            // Clearing the field makes a second DestroyNative, and so a second Dispose, skip the
            // null check and do nothing.
            amg2d = null;
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Returns the raw pointer without transferring ownership. It becomes invalid once this wrapper
    /// is disposed, and it is null when construction got no memory.
    /// </summary>
    public unsafe CAutomesh2DUI* GetObj()
    {
        return amg2d;
    }

    /// <summary>
    /// Passes eps straight through. There is no range check on the managed side.
    /// </summary>
    public unsafe void SetTolerance(double eps)
    {
        Module1.SetTolerance(amg2d, eps);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The file path is copied to unmanaged ANSI memory before the call. Characters that have no
    /// ANSI mapping are converted by the marshaller's rules. The native int result is returned
    /// without interpretation.
    /// </summary>
    public unsafe int ImportDxfFile(string dxffile)
    {
        int result = Module1.ImportDxfFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ExportDxfFile(string dxffile)
    {
        int result = Module1.ExportDxfFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ImportShpFile(string shpfile)
    {
        int result = Module1.ImportShpFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ExportShpFile(string shpfile)
    {
        int result = Module1.ExportShpFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ImportGeoFile(string geofile)
    {
        int result = Module1.ImportGeoFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(geofile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ExportGeoFile(string geofile)
    {
        int result = Module1.ExportGeoFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(geofile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ImportMshFile(string mshfile)
    {
        int result = Module1.ImportMshFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// This overload passes a domain number first. The overload below passes only the file name,
    /// and each goes to its own Module1 function.
    /// </summary>
    public unsafe int SaveMshToFile(int dno, string mshfile)
    {
        int result = Module1.SaveMshToFile(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int SaveMshToFile(string mshfile)
    {
        int result = Module1.SaveMshToFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int SaveMshToShpFile(int dno, string shpfile)
    {
        int result = Module1.SaveMshToShpFile(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int SaveMshToShpFile(string shpfile)
    {
        int result = Module1.SaveMshToShpFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int Save9NodeMshToFile(int dno, string mshfile)
    {
        int result = Module1.Save9NodeMshToFile(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int Save9NodeMshToFile(string mshfile)
    {
        int result = Module1.Save9NodeMshToFile(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveAll()
    {
        Module1.RemoveAll(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveMesh(int dno)
    {
        Module1.RemoveMesh(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveMesh()
    {
        Module1.RemoveMesh(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MoveToCentroid()
    {
        Module1.MoveToCentroid(amg2d);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Both AddAPoint and AddAPointNoCheck send the same four values. They differ only in which
    /// Module1 function is called, and each returns that function's int as is.
    /// </summary>
    public unsafe int AddAPoint(double x, double y, double size, int type)
    {
        int result = Module1.AddAPoint(amg2d, x, y, size, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAPointNoCheck(double x, double y, double size, int type)
    {
        int result = Module1.AddAPointNoCheck(amg2d, x, y, size, type);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// x and y must point to writable doubles, such as locals taken with the address-of operator.
    /// The native call writes the coordinates of point no into them.
    /// </summary>
    public unsafe void GetPoint(int no, double* x, double* y)
    {
        Module1.GetPoint(amg2d, no, x, y);
        GC.KeepAlive(this);
    }

    public unsafe int IsAPointUsed(int no)
    {
        int result = Module1.IsAPointUsed(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveAPoint(int no)
    {
        Module1.RemoveAPoint(amg2d, no);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfPoints()
    {
        int result = Module1.GetNumOfPoints(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveFreePoints()
    {
        Module1.RemoveFreePoints(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MergePoints()
    {
        Module1.MergePoints(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MergeLines()
    {
        Module1.MergeLines(amg2d);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// One overload takes existing point numbers n1 and n2 plus a type code. The other takes raw
    /// coordinates. Module1 resolves the two by their parameter types.
    /// </summary>
    public unsafe int AddAStLine(int n1, int n2, int type)
    {
        int result = Module1.AddAStLine(amg2d, n1, n2, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAStLine(double x1, double y1, double x2, double y2)
    {
        int result = Module1.AddAStLine(amg2d, x1, y1, x2, y2);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnArc(int n1, int n2, int n3, int type)
    {
        int result = Module1.AddAnArc(amg2d, n1, n2, n3, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnArc(double x1, double y1, double x2, double y2, double x3, double y3)
    {
        int result = Module1.AddAnArc(amg2d, x1, y1, x2, y2, x3, y3);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddACircle(int no, double radius, int type)
    {
        int result = Module1.AddACircle(amg2d, no, radius, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddACircle(double x, double y, double r)
    {
        int result = Module1.AddACircle(amg2d, x, y, r);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnEllipse(int no, double r1, double r2, double ang, double a1, double a2, int type)
    {
        int result = Module1.AddAnEllipse(amg2d, no, r1, r2, ang, a1, a2, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnEllipse(double x, double y, double r1, double r2, double ang, double a1, double a2)
    {
        int result = Module1.AddAnEllipse(amg2d, x, y, r1, r2, ang, a1, a2);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddASptline(int n1, int n2, int lineno, double rs, double re)
    {
        int result = Module1.AddASptline(amg2d, n1, n2, lineno, rs, re);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int IsALineUsed(int no)
    {
        int result = Module1.IsALineUsed(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveALine(int no)
    {
        Module1.RemoveALine(amg2d, no);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfLines()
    {
        int result = Module1.GetNumOfLines(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveFreeLines()
    {
        Module1.RemoveFreeLines(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int GetLineLayer(int no)
    {
        int result = Module1.GetLineLayer(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// PtrToStringAnsi copies the native text into a new managed string and returns null if the
    /// native pointer is null. The native buffer itself is not released here.
    /// </summary>
    public unsafe string GetLayerName(int no)
    {
        string stringAnsi = Marshal.PtrToStringAnsi((IntPtr)Module1.GetLayerName(amg2d, no));
        GC.KeepAlive(this);
        return stringAnsi;
    }

    public unsafe int GetLineType(int no)
    {
        int result = Module1.GetLineType(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Two overloads read the same line: this one returns end coordinates, and the next one returns
    /// end point numbers. Every out pointer must be writable.
    /// </summary>
    public unsafe void GetStLine(int no, double* x1, double* y1, double* x2, double* y2)
    {
        Module1.GetStLine(amg2d, no, x1, y1, x2, y2);
        GC.KeepAlive(this);
    }

    public unsafe void GetStLine(int no, int* n1, int* n2)
    {
        Module1.GetStLine(amg2d, no, n1, n2);
        GC.KeepAlive(this);
    }

    public unsafe int GetStLineNo(int n1, int n2)
    {
        int result = Module1.GetStLineNo(amg2d, n1, n2);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetArcNo(int n1, int n2, int n3)
    {
        int result = Module1.GetArcNo(amg2d, n1, n2, n3);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetCircleNo(int n, double r)
    {
        int result = Module1.GetCircleNo(amg2d, n, r);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetCurvePos(int no, double r, double* x, double* y)
    {
        Module1.GetCurvePos(amg2d, no, r, x, y);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// The coordinate overload fills six doubles, three x,y pairs. The overload after it fills
    /// three point numbers instead.
    /// </summary>
    public unsafe void GetArc(int no, double* x1, double* y1, double* x2, double* y2, double* x3, double* y3)
    {
        Module1.GetArc(amg2d, no, x1, y1, x2, y2, x3, y3);
        GC.KeepAlive(this);
    }

    public unsafe void GetArc(int no, int* n1, int* n2, int* n3)
    {
        Module1.GetArc(amg2d, no, n1, n2, n3);
        GC.KeepAlive(this);
    }

    public unsafe void GetCircle(int no, double* x, double* y, double* r)
    {
        Module1.GetCircle(amg2d, no, x, y, r);
        GC.KeepAlive(this);
    }

    public unsafe void GetCircle(int no, int* n, double* r)
    {
        Module1.GetCircle(amg2d, no, n, r);
        GC.KeepAlive(this);
    }

    public unsafe void GetEllipse(int no, double* x, double* y, double* r1, double* r2, double* ang, double* a1, double* a2)
    {
        Module1.GetEllipse(amg2d, no, x, y, r1, r2, ang, a1, a2);
        GC.KeepAlive(this);
    }

    public unsafe void GetEllipse(int no, int* n, double* r1, double* r2, double* ang, double* a1, double* a2)
    {
        Module1.GetEllipse(amg2d, no, n, r1, r2, ang, a1, a2);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumptOnPolyline(int no)
    {
        int result = Module1.GetNumptOnPolyline(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumptOnSpline(int no)
    {
        int result = Module1.GetNumptOnSpline(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumlnOnVtpline(int no)
    {
        int result = Module1.GetNumlnOnVtpline(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetSptline(int no, int* n1, int* n2, int* lineno, double* rs, double* re)
    {
        Module1.GetSptline(amg2d, no, n1, n2, lineno, rs, re);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Gets descriptive text for line no through a fixed-size stack buffer. The buffer is released
    /// when the method returns, and the text is copied into str first.
    /// </summary>
    public unsafe void LineProperty(int no, out string str)
    {
        // A buffer of 256 bytes. PtrToStringAnsi reads up to the first zero byte, so the native
        // text and its terminator must fit inside these 256 bytes.
        sbyte* ptr = stackalloc sbyte[256];
        Module1.LineProperty(amg2d, no, ptr);
        // The copy must happen before the method returns, because the stackalloc memory is gone
        // after that.
        str = Marshal.PtrToStringAnsi((IntPtr)ptr);
        GC.KeepAlive(this);
    }

    public unsafe int IsLineInterSection(int l1, int l2)
    {
        int result = Module1.IsLineInterSection(amg2d, l1, l2);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Always passes true as the second native argument. Callers have no way to pass false.
    /// </summary>
    public unsafe int AutoDefineDomains()
    {
        int result = Module1.AutoDefineDomains(amg2d, true);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void AutoDefineDomainsByLayer()
    {
        Module1.AutoDefineDomainsByLayer(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveInnerDomains()
    {
        Module1.RemoveInnerDomains(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int CheckCoincidentDomains()
    {
        int result = Module1.CheckCoincidentDomains(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SimplifyLines(double ang)
    {
        Module1.SimplifyLines(amg2d, ang);
        GC.KeepAlive(this);
    }

    public unsafe void CompositeCurves(double ang)
    {
        Module1.CompositeCurves(amg2d, ang);
        GC.KeepAlive(this);
    }

    public unsafe void DelCompCurves()
    {
        Module1.DelCompCurves(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int AddADomain()
    {
        int result = Module1.AddADomain(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// This overload hands a file path to the native side instead of building the domain from line
    /// numbers.
    /// </summary>
    public unsafe int AddADomain(string pntfile)
    {
        int result = Module1.AddADomain(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(pntfile));
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Hands amg's native object to this one's AddDomainsFrom, then disposes amg on every path.
    /// After this call the caller must treat amg as released.
    /// </summary>
    public unsafe void AddDomainsFrom(automesh2dui amg)
    {
        // Set only after the native call returns normally. It decides whether the finally block
        // has to dispose amg on the exception path.
        bool flag = false;
        try
        {
            Module1.AddDomainsFrom(amg2d, amg.amg2d);
            flag = true;
        }
        finally
        {
            // On an exception, amg is disposed here and the exception continues outward. The block
            // after the try is then skipped, so amg is not disposed twice.
            if (!flag && amg != null)
            {
                amg.Dispose();
            }
        }

        // This is the normal path. Dispose(true) frees the native object and clears its pointer.
        // SuppressFinalize and KeepAlive then mirror what amg.Dispose() itself does.
        if (amg != null)
        {
            amg.Dispose(disposing: true);
            GC.SuppressFinalize(amg);
            GC.KeepAlive(amg);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Follows the same pattern as AddDomainsFrom: amg's pointer goes to the native call and amg is
    /// disposed afterwards, whether or not the call throws. The layer name is sent as ANSI text.
    /// </summary>
    public unsafe void MoveLayerTo(string layer, automesh2dui amg)
    {
        bool flag = false;
        try
        {
            Module1.MoveLayerTo(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(layer), amg.amg2d);
            flag = true;
        }
        finally
        {
            if (!flag && amg != null)
            {
                amg.Dispose();
            }
        }

        if (amg != null)
        {
            amg.Dispose(disposing: true);
            GC.SuppressFinalize(amg);
            GC.KeepAlive(amg);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Same as the string overload, but the layer is chosen by number. The same rule applies: amg
    /// is disposed when the call ends.
    /// </summary>
    public unsafe void MoveLayerTo(int ilayer, automesh2dui amg)
    {
        bool flag = false;
        try
        {
            Module1.MoveLayerTo(amg2d, ilayer, amg.amg2d);
            flag = true;
        }
        finally
        {
            if (!flag && amg != null)
            {
                amg.Dispose();
            }
        }

        if (amg != null)
        {
            amg.Dispose(disposing: true);
            GC.SuppressFinalize(amg);
            GC.KeepAlive(amg);
        }

        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfLoopInDomain(int dno)
    {
        int result = Module1.GetNumOfLoopInDomain(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveADomain(int dno)
    {
        Module1.RemoveADomain(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfDomains()
    {
        int result = Module1.GetNumOfDomains(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveAllDomains()
    {
        Module1.RemoveAllDomains(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void SetDomainType(int dno, int type)
    {
        Module1.SetDomainType(amg2d, dno, type);
        GC.KeepAlive(this);
    }

    public unsafe int GetDomainType(int dno)
    {
        int result = Module1.GetDomainType(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SetDomainName(int dno, string name)
    {
        Module1.SetDomainName(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(name));
        GC.KeepAlive(this);
    }

    public unsafe string GetDomainName(int dno)
    {
        string stringAnsi = Marshal.PtrToStringAnsi((IntPtr)Module1.GetDomainName(amg2d, dno));
        GC.KeepAlive(this);
        return stringAnsi;
    }

    /// <summary>
    /// U1 marshals the result as a single byte, to match a one-byte native bool instead of the
    /// default four-byte BOOL.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isSimplyPolygon(int dno)
    {
        bool result = Module1.isSimplyPolygon(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetVertexNum(int dno)
    {
        int result = Module1.GetVertexNum(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void AutoCalVertexType(int dno)
    {
        Module1.AutoCalVertexType(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe int CheckVertexType(int dno)
    {
        int result = Module1.CheckVertexType(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoAdjustVertexType(int dno)
    {
        int result = Module1.AutoAdjustVertexType(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int DomainIsOutmost(int dno)
    {
        int result = Module1.DomainIsOutmost(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int DomainHasLine(int dno, int lno)
    {
        int result = Module1.DomainHasLine(amg2d, dno, lno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateStructuredMesh(int dno, double size, int iopt)
    {
        int result = Module1.GenerateStructuredMesh(amg2d, dno, size, iopt);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateAllStructuredMesh(double size, int iopt)
    {
        int result = Module1.GenerateAllStructuredMesh(amg2d, size, iopt);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateMeshForThinWall(int dno, double size)
    {
        int result = Module1.GenerateMeshForThinWall(amg2d, dno, size);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateMeshForConcrete(int dno, double size)
    {
        int result = Module1.GenerateMeshForConcrete(amg2d, dno, size);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetDomainLnsArraySize(int dno)
    {
        int result = Module1.GetDomainLnsArraySize(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainArea(int dno)
    {
        double result = Module1.GetDomainArea(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainPerimeter(int dno)
    {
        double result = Module1.GetDomainPerimeter(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainOutPerimeter(int dno)
    {
        double result = Module1.GetDomainOutPerimeter(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainApprThickness(int dno)
    {
        double result = Module1.GetDomainApprThickness(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetDomainCentroid(int dno, double* cx, double* cy)
    {
        Module1.GetDomainCentroid(amg2d, dno, cx, cy);
        GC.KeepAlive(this);
    }

    public unsafe void GetCentroid(double* cx, double* cy)
    {
        Module1.GetCentroid(amg2d, cx, cy);
        GC.KeepAlive(this);
    }

    public unsafe int NumOfRightAngleInDomain(int dno, double tol)
    {
        int result = Module1.NumOfRightAngleInDomain(amg2d, dno, tol);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int NumOfFlatAngleInDomain(int dno, double tol)
    {
        int result = Module1.NumOfFlatAngleInDomain(amg2d, dno, tol);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int NumOfLinesInDomain(int dno)
    {
        int result = Module1.NumOfLinesInDomain(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int IsPointInDomain(double x, double y, int dno)
    {
        int result = Module1.IsPointInDomain(amg2d, x, y, dno);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// bfixed crosses as a one-byte bool (U1). The native side receives 0 or 1.
    /// </summary>
    public unsafe void SetFixedOption(int no, [MarshalAs(UnmanagedType.U1)] bool bfixed)
    {
        Module1.SetFixedOption(amg2d, no, bfixed);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool GetFixedOption(int no)
    {
        bool result = Module1.GetFixedOption(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// One overload sets an interval count and a ratio. The other sets a target size and the bEven
    /// flag. Both forward line number no unchanged.
    /// </summary>
    public unsafe void MeshALine(int no, int ninterval, double ratio)
    {
        Module1.MeshALine(amg2d, no, ninterval, ratio);
        GC.KeepAlive(this);
    }

    public unsafe void MeshALine(int no, double size, [MarshalAs(UnmanagedType.U1)] bool bEven)
    {
        Module1.MeshALine(amg2d, no, size, bEven);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveNodesOnLine(int no)
    {
        Module1.RemoveNodesOnLine(amg2d, no);
        GC.KeepAlive(this);
    }

    public unsafe void MeshAllLines(double size, [MarshalAs(UnmanagedType.U1)] bool bEven)
    {
        Module1.MeshAllLines(amg2d, size, bEven);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveAllNodesOnLines()
    {
        Module1.RemoveAllNodesOnLines(amg2d);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// With dno, the native function acts on that one domain. Without it, a separate Module1
    /// overload receives only the pointer.
    /// </summary>
    public unsafe int AutoEvenNodesAdjust(int dno)
    {
        int result = Module1.AutoEvenNodesAdjust(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoEvenNodesAdjust()
    {
        int result = Module1.AutoEvenNodesAdjust(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SetPolylineMeshPars(double ang, double dis, [MarshalAs(UnmanagedType.U1)] bool keepEnd)
    {
        Module1.SetPolylineMeshPars(amg2d, ang, dis, keepEnd);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumNodesOnLine(int no)
    {
        int result = Module1.GetNumNodesOnLine(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetLineLen(int no)
    {
        double result = Module1.GetLineLen(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetMaxMinLineLen(double* max, double* min)
    {
        Module1.GetMaxMinLineLen(amg2d, max, min);
        GC.KeepAlive(this);
    }

    public unsafe void SetInternalMeshsize(double size)
    {
        Module1.SetInternalMeshsize(amg2d, size);
        GC.KeepAlive(this);
    }

    public unsafe void SetMeshSize(double size)
    {
        Module1.SetMeshSize(amg2d, size);
        GC.KeepAlive(this);
    }

    public unsafe int GenMeshInDomain(int dno, int alg)
    {
        int result = Module1.GenMeshInDomain(amg2d, dno, alg);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenMeshAllDomains(int alg)
    {
        int result = Module1.GenMeshAllDomains(amg2d, alg);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfNodes()
    {
        int result = Module1.GetNumOfNodes(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfNodes(int dno)
    {
        int result = Module1.GetNumOfNodes(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfElements()
    {
        int result = Module1.GetNumOfElements(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfElements(int dno)
    {
        int result = Module1.GetNumOfElements(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void MeshTopologyCleanUp()
    {
        Module1.MeshTopologyCleanUp(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MeshTopologyCleanUp(int dno)
    {
        Module1.MeshTopologyCleanUp(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe void LocalImprove(int dno, int alg)
    {
        Module1.LocalImprove(amg2d, dno, alg);
        GC.KeepAlive(this);
    }

    public unsafe void SmoothMesh(int dno, int alg)
    {
        Module1.SmoothMesh(amg2d, dno, alg);
        GC.KeepAlive(this);
    }

    public unsafe void MergeMeshes()
    {
        Module1.MergeMeshes(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfNodes8()
    {
        int result = Module1.GetNumOfNodes8(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool CheckMeshValid(int dno)
    {
        bool result = Module1.CheckMeshValid(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool CheckMeshValid()
    {
        bool result = Module1.CheckMeshValid(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// The two overloads differ in argument count. With three ints the order is dno, iQtype, elno,
    /// so mixing up the first two silently queries the wrong element.
    /// </summary>
    public unsafe double GetElementQuality(int iQtype, int elno)
    {
        double result = Module1.GetElementQuality(amg2d, iQtype, elno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetElementQuality(int dno, int iQtype, int elno)
    {
        double result = Module1.GetElementQuality(amg2d, dno, iQtype, elno);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Both overloads write the centroid through cx and cy, which must point to writable doubles.
    /// </summary>
    public unsafe void GetElementCentroid(int dno, int eno, double* cx, double* cy)
    {
        Module1.GetElementCentroid(amg2d, dno, eno, cx, cy);
    }

    public unsafe void GetElementCentroid(int eno, double* cx, double* cy)
    {
        Module1.GetElementCentroid(amg2d, eno, cx, cy);
        GC.KeepAlive(this);
    }

    public unsafe double GetElementArea(int dno, int eno)
    {
        double result = Module1.GetElementArea(amg2d, dno, eno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetElementArea(int eno)
    {
        double result = Module1.GetElementArea(amg2d, eno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoMeshForBeam1(string dxffile, double meshsize)
    {
        int result = Module1.AutoMeshForBeam1(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile), meshsize);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoMeshForBeam2(string dxffile, double meshsize)
    {
        int result = Module1.AutoMeshForBeam2(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile), meshsize);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// n is passed separately from lines.Length, and nothing on the managed side checks that the
    /// two agree.
    /// </summary>
    public unsafe int AddADomain(int n, int[] lines)
    {
        int result;
        // Pinning holds lines in place only for the native call. For a null or empty array, fixed
        // produces a null pointer, and that pointer is what the native side receives.
        fixed (int* lines2 = lines)
        {
            result = Module1.AddADomain(amg2d, n, lines2);
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// The caller allocates nodes and must size it for everything the native call writes. No length
    /// is passed or checked.
    /// </summary>
    public unsafe void GetMeshNodes(int dno, double[] nodes)
    {
        fixed (double* nodes2 = nodes)
        {
            Module1.GetMeshNodes(amg2d, dno, nodes2);
        }
        GC.KeepAlive(this);
    }

    public unsafe void GetMeshNodes(double[] nodes)
    {
        fixed (double* nodes2 = nodes)
        {
            Module1.GetMeshNodes(amg2d, nodes2);
        }
        GC.KeepAlive(this);
    }

    public unsafe void GetMeshElements(int dno, int[] elements)
    {
        fixed (int* elements2 = elements)
        {
            Module1.GetMeshElements(amg2d, dno, elements2);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Both arrays are pinned for the same call. The caller sizes each one for the element data and
    /// the per-element domain numbers the native side writes.
    /// </summary>
    public unsafe void GetMeshElements(int[] elements, int[] elementDomains)
    {
        fixed (int* elements2 = elements, elementDomains2 = elementDomains)
        {
            Module1.GetMeshElements(amg2d, elements2, elementDomains2);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// counts and xy are pinned together. nloops is passed separately from counts.Length, and
    /// nothing here checks that the two agree.
    /// </summary>
    public unsafe int GenMeshByBoundaryNodes(int nloops, int[] counts, double[] xy, int alg)
    {
        int result;
        fixed (int* counts2 = counts)
        fixed (double* xy2 = xy)
        {
            result = Module1.GenMeshByBoundaryNodes(amg2d, nloops, counts2, xy2, alg);
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Takes flat arrays directly: xy holds x,y pairs, and elements holds numel groups of node
    /// numbers as the native SetMesh expects.
    /// </summary>
    public unsafe void SetMesh(int numnp, double[] xy, int numel, int[] elements)
    {
        fixed (double* xy2 = xy)
        fixed (int* elements2 = elements)
        {
            Module1.SetMesh(amg2d, numnp, xy2, numel, elements2);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Flattens the struct arrays into the layout the flat overload expects, then delegates to it.
    /// Only the first numnp nodes and numel elements are read.
    /// </summary>
    public unsafe void SetMesh(int numnp, NodeDef[] nodes, int numel, ElementDef[] elements)
    {
        // Two doubles per node. For example, numnp = 3 gives an array of length 6.
        double[] xy = new double[numnp * 2];
        int[] elements2 = new int[numel * 4];
        // Interleaves coordinates. Nodes (1,2) and (3,4) become xy = [1,2,3,4]. If numnp is larger
        // than nodes.Length, an IndexOutOfRangeException is thrown before any native call.
        for (int i = 0; i < numnp; i++)
        {
            xy[i * 2] = nodes[i].x;
            xy[i * 2 + 1] = nodes[i].y;
        }
        // Element i occupies slots 4i to 4i+3. For example, element 2 fills elements2[8] to
        // elements2[11] with n1 to n4.
        for (int i = 0; i < numel; i++)
        {
            elements2[i * 4] = elements[i].n1;
            elements2[i * 4 + 1] = elements[i].n2;
            elements2[i * 4 + 2] = elements[i].n3;
            elements2[i * 4 + 3] = elements[i].n4;
        }
        // Empty inputs produce empty arrays, which the fixed statements in the flat overload turn
        // into null pointers.
        SetMesh(numnp, xy, numel, elements2);
    }

    /// <summary>
    /// Array sizes come from the lengths of the caller's arrays. The caller must allocate nodes and
    /// elements large enough for the mesh the native side returns.
    /// </summary>
    public unsafe void Get8NodeMesh(NodeDef[] nodes, Element8Def[] elements)
    {
        // Two doubles per node and eight ints per element. For example, 10 nodes and 2 elements
        // give buffers of 20 and 16.
        double[] xy = new double[nodes.Length * 2];
        int[] el = new int[elements.Length * 8];
        // The buffers are pinned only while Get8NodeMesh runs. The results are unpacked from the
        // managed arrays afterwards.
        fixed (double* xy2 = xy)
        fixed (int* el2 = el)
        {
            Module1.Get8NodeMesh(amg2d, xy2, el2);
        }
        // Node i reads xy[2i] and xy[2i+1]. For example, node 3 takes xy[6] and xy[7].
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i].x = xy[i * 2];
            nodes[i].y = xy[i * 2 + 1];
        }
        for (int i = 0; i < elements.Length; i++)
        {
            // Element i reads el[8i] to el[8i+7]. For example, element 1 takes el[8] through
            // el[15], in order, into n1 to n8.
            Element8Def e = elements[i];
            (e.n1, e.n2, e.n3, e.n4, e.n5, e.n6, e.n7, e.n8) = (el[i * 8], el[i * 8 + 1], el[i * 8 + 2], el[i * 8 + 3], el[i * 8 + 4], el[i * 8 + 5], el[i * 8 + 6], el[i * 8 + 7]);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Releases the native object only when disposing is true. When disposing is false, nothing is
    /// freed.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DestroyNative();
        }
    }

    /// <summary>
    /// Disposes the native object and suppresses finalization. Repeated calls are harmless because
    /// DestroyNative leaves amg2d null.
    /// </summary>
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
