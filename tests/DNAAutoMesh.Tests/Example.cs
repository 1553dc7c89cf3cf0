/*
 * Runs automesh2dtest's interactive program inside the test process as if a user typed an example
 * number, and captures what it prints. Console input, output and the current directory are shared
 * by the whole process, so this line makes the tests run one at a time, and Run puts all three
 * back in finally even when the program throws.
 */
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DNAAutoMesh.Tests;

// Runs automesh2dtest's own Main, the example number typed in, in a new folder holding the sample inputs.
public static class Example
{
    public static (string output, string dir) Run(int no)
    {
        string dir = Directory.CreateTempSubdirectory("amg").FullName;
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "samples"))) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out;
        string oldDir = Environment.CurrentDirectory;
        var output = new StringWriter();
        try
        {
            Console.SetIn(new StringReader(no + "\n"));
            Console.SetOut(output);
            Environment.CurrentDirectory = dir;
            // The entry point is found through the assembly of one of its types and called with no
            // arguments.
            typeof(automesh2dtest.MyCallBack).Assembly.EntryPoint.Invoke(null, new object[] { Array.Empty<string>() });
        }
        finally
        {
            Console.SetIn(oldIn);
            Console.SetOut(oldOut);
            Environment.CurrentDirectory = oldDir;
        }
        return (output.ToString(), dir);
    }
}
