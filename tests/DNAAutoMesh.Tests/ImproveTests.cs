using automesh2dcs;
using System.IO;
using System.Linq;

namespace DNAAutoMesh.Tests;

public class ImproveTests
{
    static automesh2dui Mesh(double[] xy, int[] el)
    {
        var a = new automesh2dui();
        a.SetMesh(xy.Length / 2, xy, el.Length / 4, el);
        return a;
    }

    static automesh2dui Poly(params double[] p)
    {
        var a = new automesh2dui();
        int n = p.Length;
        a.AddADomain(n / 2, Enumerable.Range(0, n / 2).Select(i => a.AddAStLine(p[2 * i], p[2 * i + 1], p[(2 * i + 2) % n], p[(2 * i + 3) % n])).ToArray());
        return a;
    }

    static double MinAngle(automesh2dui a) => Enumerable.Range(0, a.GetNumOfElements(1)).Min(e => a.GetElementQuality(1, 1, e));

    [Fact]
    public void ElementQualityOfBothClasses()
    {
        var a = Mesh(new double[] { 0, 0, 2, 0, 2, 1, 0, 1, 3, 0 }, new[] { 0, 1, 2, 3, 1, 4, 2, 2 });
        var q = new[] { (0, 0), (1, 0), (2, 0), (1, 1), (2, 1) }.Select(t => System.Math.Round(a.GetElementQuality(t.Item1, t.Item2), 9));
        Assert.Equal(new double[] { 2, 90, 90, 45, 90 }, q);
        Assert.Equal(60, new automesh2d().GetElementQuality(1, 3, new double[] { 0, 0, 2, 0, 1, System.Math.Sqrt(3) }), 9);
    }

    [Theory]
    [InlineData(true, new[] { 0, 1, 2, 2, 0, 2, 3, 3 })]
    [InlineData(false, new[] { 0, 3, 2, 1 })]
    [InlineData(false, new[] { 0, 1, 2, 2, 0, 1, 3, 3, 1, 0, 4, 4 })]
    public void CheckMeshValid(bool valid, int[] el) => Assert.Equal(valid, Mesh(new double[] { 0, 0, 1, 0, 1, 1, 0, 1, 0.5, -1 }, el).CheckMeshValid());

    [Theory]
    [InlineData(9)]
    [InlineData(10)]
    public void ExampleCleansUpTheSample(int no)
    {
        var (output, dir) = Example.Run(no);
        var lines = File.ReadAllLines(Path.Combine(dir, "AfterCleanup.msh"));
        Assert.Equal(("25", "16"), (lines[0], lines[26]));
        Assert.True(no == 9 || output.Contains("numel=16"));
    }

    // A doublet (node 4, in two quads) and a 3-3 diamond (8 9 10 11 inside a ring of six quads).
    [Theory]
    [InlineData(new double[] { 0, 0, 2, 0, 2, 2, 0, 2, 1.2, 0.8 }, new[] { 4, 0, 1, 2, 4, 2, 3, 0 }, 4, 1)]
    [InlineData(new double[] { 0, 2, 0, 0, 2, -1, 4, 0, 4, 2, 4, 4, 2, 5, 0, 4, 1, 2, 2, 1, 3, 2, 2, 3 },
        new[] { 0, 1, 9, 8, 1, 2, 3, 9, 3, 4, 10, 9, 4, 5, 11, 10, 5, 6, 7, 11, 7, 0, 8, 11, 8, 9, 10, 11 }, 11, 6)]
    public void CleanUp(double[] xy, int[] el, int np, int ne)
    {
        var a = Mesh(xy, el);
        a.MeshTopologyCleanUp();
        Assert.Equal((np, ne, true), (a.GetNumOfNodes(), a.GetNumOfElements(), a.CheckMeshValid()));
    }

    [Fact]
    public void LocalImproveAndSmoothing()
    {
        var a = Poly(0, 0, 60, 0, 45, 20, 15, 20);
        a.GenerateStructuredMesh(1, 10, 1);
        double q = MinAngle(a);
        a.LocalImprove(1, 1);
        Assert.True(MinAngle(a) > q + 15 && a.CheckMeshValid(1));
        q = MinAngle(a);
        a.SmoothMesh(1, 1);
        Assert.True(MinAngle(a) > q + 3);
    }

    [Fact]
    public void StructuredThinWallAndConcrete()
    {
        var a = Poly(0, 0, 100, 0, 100, 50, 0, 50);
        Assert.Equal((0, 50), (a.GenerateStructuredMesh(1, 10, 0), a.GetNumOfElements(1)));
        Assert.Equal((0, 100), (a.GenerateAllStructuredMesh(10, 1), a.GetNumOfElements(1)));
        a = Poly(0, 0, 100, 0, 100, 4, 0, 4);
        Assert.Equal((0, 10, 22), (a.GenerateMeshForThinWall(1, 10), a.GetNumOfElements(1), a.GetNumOfNodes(1)));
        a = Poly(0, 0, 100, 0, 100, 50, 50, 50, 50, 100, 0, 100);
        Assert.Equal((1, 0, true), (a.GenerateAllStructuredMesh(10, 0), a.GenerateMeshForConcrete(1, 10), a.CheckMeshValid(1)));
    }
}
