using System.IO;
using System.Linq;
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class MeshingTests
{
    static int[] Square(automesh2dui a, double x, double y, double s) =>
        new[] { a.AddAStLine(x, y, x + s, y), a.AddAStLine(x + s, y, x + s, y + s), a.AddAStLine(x + s, y + s, x, y + s), a.AddAStLine(x, y + s, x, y) };

    static automesh2dui Domain(double s = 100)
    {
        var a = new automesh2dui();
        a.AddADomain(4, Square(a, 0, 0, s));
        return a;
    }

    static int[] Elements(automesh2dui a, int dno)
    {
        var e = new int[4 * a.GetNumOfElements(dno)];
        a.GetMeshElements(dno, e);
        return e;
    }

    [Fact]
    public void LinesMeshByCountRatioAndSizeFixedLinesKeepTheirNodesLoopsAreEvened()
    {
        var a = Domain();
        a.MeshALine(1, 3, 2.0);
        a.SetFixedOption(1, true);
        a.MeshAllLines(30, true);
        Assert.Equal(new[] { 4, 5, 5, 5 }, Enumerable.Range(1, 4).Select(a.GetNumNodesOnLine));
        Assert.Equal(0, a.AutoEvenNodesAdjust(1));
        Assert.Equal(new[] { 4, 6, 5, 5 }, Enumerable.Range(1, 4).Select(a.GetNumNodesOnLine));
        Assert.Equal(0, a.GenMeshInDomain(1, 1));
        var n = new double[2 * a.GetNumOfNodes(1)];
        a.GetMeshNodes(1, n);
        Assert.Equal(new[] { 0, 100 / 7.0, 300 / 7.0, 100 }, Enumerable.Range(0, n.Length / 2).Where(i => n[2 * i + 1] == 0).Select(i => n[2 * i]).Order(), new Tol());
        a.RemoveNodesOnLine(2);
        Assert.Equal(0, a.GetNumNodesOnLine(2));
        a.RemoveAllNodesOnLines();
        Assert.Equal(0, a.GetNumNodesOnLine(1));
    }

    class Tol : System.Collections.Generic.IEqualityComparer<double>
    {
        public bool Equals(double x, double y) => System.Math.Abs(x - y) < 1e-9;
        public int GetHashCode(double x) => 0;
    }

    [Fact]
    public void EvenLoopsGiveQuadsOfTheSizeAnOddLoopOneTriangleAlg1Triangles()
    {
        var a = Domain();
        a.MeshAllLines(10, true);
        Assert.Equal(0, a.GenMeshInDomain(1, 0));
        var e = Elements(a, 1);
        Assert.All(e.Chunk(4), q => Assert.NotEqual(q[2], q[3]));
        Assert.InRange(10000.0 / (e.Length / 4), 50, 150);
        a.MeshALine(1, 9, 1.0);
        Assert.Equal(0, a.GenMeshInDomain(1, 0));
        Assert.Single(Elements(a, 1).Chunk(4), q => q[2] == q[3]);
        Assert.Equal(0, a.GenMeshInDomain(1, 1));
        e = Elements(a, 1);
        Assert.All(e.Chunk(4), q => Assert.Equal(q[2], q[3]));
        Assert.InRange(10000.0 / (e.Length / 4), 25, 75);
    }

    [Fact]
    public void EveryAlgGivesCcwElementsCoveringTheDomainWithItsFreePointAsANode()
    {
        var a = new automesh2dui();
        a.AddADomain(8, Square(a, 0, 0, 100).Concat(Square(a, 40, 40, 20)).ToArray());
        a.AddAPoint(20, 20, 0, 0);
        a.MeshAllLines(10, true);
        for (int alg = 0; alg < 3; alg++)
        {
            Assert.Equal(0, a.GenMeshInDomain(1, alg));
            var area = Enumerable.Range(0, a.GetNumOfElements(1)).Select(i => a.GetElementArea(1, i)).ToList();
            Assert.All(area, x => Assert.True(x > 0));
            Assert.Equal(9600, area.Sum(), 6);
            var n = new double[2 * a.GetNumOfNodes(1)];
            a.GetMeshNodes(1, n);
            Assert.Contains(Enumerable.Range(0, n.Length / 2), i => n[2 * i] == 20 && n[2 * i + 1] == 20);
        }
    }

    [Fact]
    public unsafe void FourSquaresMergeWithSharedNodesOnceAnd80BoundaryEdges()
    {
        var a = new automesh2dui();
        foreach (var (x, y) in new[] { (0, 0), (100, 0), (100, 100), (0, 100) }) a.AddADomain(4, Square(a, x, y, 100));
        a.MeshAllLines(10, true);
        Assert.Equal(0, a.GenMeshAllDomains(0));
        a.MergeMeshes();
        Assert.Equal(Enumerable.Range(1, 4).Sum(a.GetNumOfNodes) - 43, a.GetNumOfNodes());
        var (e, d) = (new int[4 * a.GetNumOfElements()], new int[a.GetNumOfElements()]);
        a.GetMeshElements(e, d);
        Assert.Equal(Enumerable.Range(1, 4).SelectMany(i => Enumerable.Repeat(i, a.GetNumOfElements(i))), d);
        var edges = e.Chunk(4).SelectMany(q => q.Select((n, k) => (System.Math.Min(n, q[(k + 1) % 4]), System.Math.Max(n, q[(k + 1) % 4])))).GroupBy(x => x).ToList();
        Assert.Equal(80, edges.Count(g => g.Count() == 1));
        Assert.Equal(a.GetNumOfNodes() + edges.Count, a.GetNumOfNodes8());
        var (n8, e8) = (new NodeDef[a.GetNumOfNodes8()].Select(_ => new NodeDef()).ToArray(), new Element8Def[d.Length].Select(_ => new Element8Def()).ToArray());
        a.Get8NodeMesh(n8, e8);
        Assert.Equal((n8[e8[0].n1].x + n8[e8[0].n2].x) / 2, n8[e8[0].n5].x, 9);
        double cx, cy;
        a.GetElementCentroid(0, &cx, &cy);
        Assert.True(cx > 0 && cx < 100 && cy > 0 && cy < 100);
        Assert.Equal(40000, Enumerable.Range(0, d.Length).Sum(i => a.GetElementArea(i)), 6);
        a.RemoveAll();
        Assert.Equal(0, a.GetNumOfNodes() + a.GetNumOfPoints() + a.GetNumOfLines());
        Assert.Equal(1, a.AddADomain(4, Square(a, 0, 0, 1)));
    }

    [Fact]
    public void BoundaryNodesAreKeptAsGivenWhateverTheirOrientation()
    {
        var xy = new double[] { 0, 0, 0, 10, 0, 20, 0, 30, 0, 40, 10, 40, 20, 40, 30, 40, 40, 40, 40, 30, 40, 20, 40, 10, 40, 0, 30, 0, 20, 0, 10, 0,
            10, 10, 20, 10, 30, 10, 30, 20, 30, 30, 20, 30, 10, 30, 10, 20 };
        var a = new automesh2dui();
        Assert.Equal(0, a.GenMeshByBoundaryNodes(2, new[] { 16, 8 }, xy, 0));
        var n = new double[2 * a.GetNumOfNodes()];
        a.GetMeshNodes(n);
        Assert.Equal(xy, n.Take(xy.Length));
        Assert.All(Enumerable.Range(0, a.GetNumOfElements()).Select(i => a.GetElementArea(i)), x => Assert.True(x > 0));
        Assert.Equal(1200, Enumerable.Range(0, a.GetNumOfElements()).Sum(i => a.GetElementArea(i)), 6);
    }

    [Fact]
    public void Example8MeshesNodesTxtIntoBoundaryNodesMsh()
    {
        var (_, dir) = Example.Run(8);
        var a = new automesh2dui();
        Assert.Equal(0, a.ImportMshFile(Path.Combine(dir, "BoundaryNodes.msh")));
        Assert.True(a.GetNumOfNodes() > 48);
    }

    [Fact]
    public void MshFilesReadBackWhatTheyWrite()
    {
        var a = Domain();
        a.MeshAllLines(25, false);
        a.GenMeshAllDomains(1);
        a.MergeMeshes();
        string f = Path.GetTempFileName();
        Assert.Equal(0, a.SaveMshToFile(1, f));
        var b = new automesh2dui();
        Assert.Equal(0, b.ImportMshFile(f));
        var (na, nb) = (new double[2 * a.GetNumOfNodes()], new double[2 * b.GetNumOfNodes()]);
        a.GetMeshNodes(na);
        b.GetMeshNodes(nb);
        Assert.Equal(na, nb);
        var eb = new int[4 * b.GetNumOfElements()];
        b.GetMeshElements(eb, new int[eb.Length / 4]);
        Assert.Equal(Elements(a, 1), eb);
        Assert.NotEqual(0, b.ImportMshFile(f + ".none"));
        Assert.NotEqual(0, a.SaveMshToFile(Path.Combine(f + ".none", "x.msh")));
    }
}
