using automesh2dcs;
using System.IO;
using System.Linq;

namespace DNAAutoMesh.Tests;

public class ImproveTests
{
    static automesh2dui Mesh(double[] xy, params int[] el)
    {
        var a = new automesh2dui();
        a.SetMesh(xy.Length / 2, xy, el.Length / 4, el);
        return a;
    }

    static automesh2dui Poly(params double[] xy)
    {
        var a = new automesh2dui();
        int n = xy.Length / 2;
        a.AddADomain(n, Enumerable.Range(0, n).Select(i => a.AddAStLine(xy[2 * i], xy[2 * i + 1], xy[(2 * i + 2) % (2 * n)], xy[(2 * i + 3) % (2 * n)])).ToArray());
        return a;
    }

    static double MinAngle(automesh2dui a) => Enumerable.Range(0, a.GetNumOfElements(1)).Min(e => a.GetElementQuality(1, 1, e));

    [Fact]
    public void ElementQualityOfBothClasses()
    {
        var a = Mesh(new double[] { 0, 0, 2, 0, 2, 1, 0, 1, 3, 0 }, 0, 1, 2, 3, 1, 4, 2, 2);
        var q = new[] { (0, 0), (1, 0), (2, 0), (1, 1), (2, 1) }.Select(t => System.Math.Round(a.GetElementQuality(t.Item1, t.Item2), 9));
        Assert.Equal(new double[] { 2, 90, 90, 45, 90 }, q);
        Assert.Equal(60, new automesh2d().GetElementQuality(1, 3, new double[] { 0, 0, 2, 0, 1, System.Math.Sqrt(3) }), 9);
    }

    [Theory]
    [InlineData(true, new[] { 0, 1, 2, 2, 0, 2, 3, 3 })]
    [InlineData(false, new[] { 0, 3, 2, 1 })]
    [InlineData(false, new[] { 0, 1, 2, 2, 0, 1, 3, 3, 1, 0, 4, 4 })]
    public void CheckMeshValidWantsCcwElementsAndEdgesInAtMostTwo(bool valid, int[] el) =>
        Assert.Equal(valid, Mesh(new double[] { 0, 0, 1, 0, 1, 1, 0, 1, 0.5, -1 }, el).CheckMeshValid());

    [Theory]
    [InlineData(9)]
    [InlineData(10)]
    public void ExampleCleansUpTheSampleMesh(int no)
    {
        var (output, dir) = Example.Run(no);
        var lines = File.ReadAllLines(Path.Combine(dir, "AfterCleanup.msh"));
        Assert.Equal(("25", "16"), (lines[0], lines[26]));
        if (no == 10) Assert.Contains("numnp=25\nnumel=16", output.Replace("\r", ""));
    }

    // A doublet (node 4 inside the square, in two quads) and a 3-3 diamond (a 1 2 c 3 2 inside a ring of six quads).
    [Theory]
    [InlineData(new double[] { 0, 0, 2, 0, 2, 2, 0, 2, 1.2, 0.8 }, new[] { 4, 0, 1, 2, 4, 2, 3, 0 }, 4, 1)]
    [InlineData(new double[] { 0, 2, 0, 0, 2, -1, 4, 0, 4, 2, 4, 4, 2, 5, 0, 4, 1, 2, 2, 1, 3, 2, 2, 3 },
        new[] { 0, 1, 9, 8, 1, 2, 3, 9, 3, 4, 10, 9, 4, 5, 11, 10, 5, 6, 7, 11, 7, 0, 8, 11, 8, 9, 10, 11 }, 11, 6)]
    public void CleanUpRemovesDoubletsAndDiamonds(double[] xy, int[] el, int np, int ne)
    {
        var a = Mesh(xy, el);
        a.MeshTopologyCleanUp();
        Assert.Equal((np, ne, true), (a.GetNumOfNodes(), a.GetNumOfElements(), a.CheckMeshValid()));
    }

    [Fact]
    public void QuadoptTakesThreeNumbersANode()
    {
        var q = new quadopt();
        q.SetMesh(5, new double[] { 0, 0, 9, 2, 0, 9, 2, 2, 9, 0, 2, 9, 1.2, 0.8, 9 }, 2, new[] { 4, 0, 1, 2, 4, 2, 3, 0 }, 3);
        q.QuadCleanUp();
        var (n, e) = (new double[12], new int[4]);
        q.GetNdCoords(n, 3);
        q.GetElConnects(e);
        Assert.Equal(new[] { 0, 1, 2, 3 }, e);
        Assert.Equal((4, 1, 2.0, 2.0), (q.GetNP(), q.GetNE(), n[3], n[7]));
    }

    [Fact]
    public void LocalImproveSwapsLongDiagonalsAndSmoothingKeepsTheSmallestAngle()
    {
        var a = Poly(0, 0, 40, 0, 60, 20, 20, 20);
        Assert.Equal(0, a.GenerateStructuredMesh(1, 10, 1));
        double before = MinAngle(a);
        a.LocalImprove(1, 1);
        Assert.True(MinAngle(a) > before + 20 && a.CheckMeshValid(1));
        before = MinAngle(a);
        a.SmoothMesh(1, 1);
        Assert.True(MinAngle(a) >= before && a.GetNumOfElements(1) == 24);
    }

    [Fact]
    public void StructuredMeshesOfARectangle()
    {
        var a = Poly(0, 0, 100, 0, 100, 50, 0, 50);
        Assert.Equal((0, 50), (a.GenerateStructuredMesh(1, 10, 0), a.GetNumOfElements(1)));
        Assert.Equal((0, 100), (a.GenerateAllStructuredMesh(10, 1), a.GetNumOfElements(1)));
    }

    [Fact]
    public void LShapeIsRefusedByTheStructuredMesherAndMeshedAsConcrete()
    {
        var a = Poly(0, 0, 100, 0, 100, 50, 50, 50, 50, 100, 0, 100);
        Assert.NotEqual(0, a.GenerateStructuredMesh(1, 10, 0));
        Assert.Equal(1, a.GenerateAllStructuredMesh(10, 0));
        Assert.Equal(0, a.GenerateMeshForConcrete(1, 10));
        Assert.True(a.GetNumOfElements(1) > 0 && a.CheckMeshValid(1));
    }

    [Fact]
    public void ThinWallGetsOneElementAcross()
    {
        var a = Poly(0, 0, 100, 0, 100, 4, 0, 4);
        Assert.Equal((0, 10, 22), (a.GenerateMeshForThinWall(1, 10), a.GetNumOfElements(1), a.GetNumOfNodes(1)));
    }
}
