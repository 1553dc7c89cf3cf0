/*
 * Tests boundary seeding, meshing domains with three algorithms, merging meshes, reading elements
 * and nodes, msh file round trips and randomly shaped domains with holes. Square adds four lines
 * counter-clockwise and returns their numbers for AddADomain. Elements and Nodes copy the flat
 * output arrays, and Area sums element areas. Each test builds its own instance, and every mesh
 * read back must be generated (and merged, where asked) first.
 */
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class MeshingTests
{
    static int[] Square(automesh2dui a, double x, double y, double s = 100) =>
        new[] { a.AddAStLine(x, y, x + s, y), a.AddAStLine(x + s, y, x + s, y + s), a.AddAStLine(x + s, y + s, x, y + s), a.AddAStLine(x, y + s, x, y) };

    static automesh2dui Domain()
    {
        var a = new automesh2dui();
        a.AddADomain(4, Square(a, 0, 0));
        return a;
    }

    static int[][] Elements(automesh2dui a)
    {
        // Elements always take four slots. The triangle algorithms repeat the last node, which the
        // test checks via q[2] == q[3].
        var e = new int[4 * a.GetNumOfElements(1)];
        a.GetMeshElements(1, e);
        return e.Chunk(4).ToArray();
    }

    static double[] Nodes(automesh2dui a)
    {
        var n = new double[2 * a.GetNumOfNodes()];
        a.GetMeshNodes(n);
        return n;
    }

    static double Area(automesh2dui a) => Enumerable.Range(0, a.GetNumOfElements()).Sum(a.GetElementArea);

    [Fact]
    public void LinesMeshByCountRatioOrSizeLoopsEvened()
    {
        var a = Domain();
        a.MeshALine(1, 3, 2.0);
        a.SetFixedOption(1, true);
        a.MeshAllLines(30, true);
        Assert.Equal(0, a.AutoEvenNodesAdjust());
        Assert.Equal(new[] { 4, 6, 5, 5 }, Enumerable.Range(1, 4).Select(a.GetNumNodesOnLine));
        a.GenMeshAllDomains(1);
        a.MergeMeshes();
        // The ratio 2 splits 100 as 1 : 2 : 4 sevenths, so the edge nodes fall at 0, 100/7 and
        // 300/7.
        Assert.Equal(new[] { 0, 14.286, 42.857, 100 }, Nodes(a).Chunk(2).Where(p => p[1] == 0).Select(p => System.Math.Round(p[0], 3)).Order());
    }

    [Fact]
    public void EveryAlgMeshesTheDomainValidlyAtTheSizeAFreePointANode()
    {
        var a = new automesh2dui();
        // The hole square spans 40 to 60, so the area to mesh is 10000 - 400 = 9600.
        a.AddADomain(8, Square(a, 0, 0).Concat(Square(a, 40, 40, 20)).ToArray());
        // A free point inside the domain must come out as a mesh node, which the loop checks.
        a.AddAPoint(20, 20, 0, 0);
        a.SetMeshSize(10);
        for (int alg = 0; alg < 3; alg++)
        {
            a.GenMeshAllDomains(alg);
            a.MergeMeshes();
            Assert.True(a.CheckMeshValid());
            Assert.Equal(9600, Area(a), 6);
            Assert.Contains(Nodes(a).Chunk(2), p => p[0] == 20 && p[1] == 20);
            Assert.All(Elements(a), q => Assert.Equal(alg > 0, q[2] == q[3]));
            // At size 10 the domain holds about 96 cells; triangle counts are halved to share the
            // 90 to 160 range.
            Assert.InRange(a.GetNumOfElements() / (alg > 0 ? 2 : 1), 90, 160);
        }
        a.MeshALine(1, 9, 1.0);
        a.GenMeshInDomain(1, 0);
        Assert.Single(Elements(a), q => q[2] == q[3]);
    }

    [Fact]
    public unsafe void FourSquaresMergeWithSharedNodesOnceAnd80BoundaryEdges()
    {
        var a = new automesh2dui();
        foreach (var (i, j) in new[] { (0, 0), (100, 0), (100, 100), (0, 100) }) a.AddADomain(4, Square(a, i, j));
        a.MeshAllLines(10, true);
        a.GenMeshAllDomains(0);
        a.MergeMeshes();
        // Each 100 square at size 10 has 11 x 11 = 121 nodes, 484 in all, while the merged 21 x 21
        // grid has 441, so 43 shared nodes count once.
        Assert.Equal(Enumerable.Range(1, 4).Sum(a.GetNumOfNodes) - 43, a.GetNumOfNodes());
        var (e, d) = (new int[4 * a.GetNumOfElements()], new int[a.GetNumOfElements()]);
        a.GetMeshElements(e, d);
        Assert.Equal(4, d.Max());
        // The set holds directed edges. A boundary edge is one whose reverse is absent, and the
        // 200 x 200 outline has 80 such edges.
        var s = e.Chunk(4).SelectMany(q => q.Select((n, k) => (n, q[(k + 1) % 4]))).ToHashSet();
        Assert.Equal(80, s.Count(x => !s.Contains((x.Item2, x.Item1))));
        // Quadratic nodes are the corners plus one per distinct edge: interior edges appear twice
        // and boundary edges once, giving (s.Count - 80) / 2 + 80. Here that is (1600 + 80) / 2 =
        // 840 edges, so 441 + 840 nodes.
        Assert.Equal(a.GetNumOfNodes() + (s.Count + 80) / 2, a.GetNumOfNodes8());
        double x, y;
        a.GetElementCentroid(0, &x, &y);
        Assert.True(x < 100 && y < 100);
    }

    [Fact]
    public void Example8MeshesNodesTxtKeepingItsNodes()
    {
        var dir = Example.Run(8).dir;
        var a = new automesh2dui();
        a.ImportMshFile(Path.Combine(dir, "BoundaryNodes.msh"));
        // Only three-field lines are read, and the first field is dropped, leaving x, y pairs. The
        // 96 values are 48 nodes.
        var n = File.ReadLines(Path.Combine(dir, "Nodes.txt")).Select(l => l.Split(' ')).Where(s => s.Length == 3).SelectMany(s => s[1..].Select(double.Parse));
        Assert.Equal(n, Nodes(a).Take(96));
        Assert.Equal(9200, Area(a), 6);
        // The first 80 values (40 points) are followed by five more points, matching the counts 40
        // and 5.
        Assert.True(a.GenMeshByBoundaryNodes(2, new[] { 40, 5 }, n.Take(80).Concat(new double[] { 20, 50, 20, 30, 20, 20, 40, 30, 40, 40 }).ToArray(), 0) == 0 && a.CheckMeshValid());
    }

    [Fact]
    public void MshFilesReadBackWhatTheyWrite()
    {
        var a = Domain();
        a.MeshAllLines(25, false);
        a.GenMeshAllDomains(1);
        string f = Path.GetTempFileName(), g = f + "2";
        // Saving domain 1, importing it and saving everything must reproduce the file byte for
        // byte.
        a.SaveMshToFile(1, f);
        Assert.Equal(0, a.ImportMshFile(f));
        a.SaveMshToFile(g);
        Assert.Equal(File.ReadAllText(f), File.ReadAllText(g));
        File.AppendAllText(g, "0\n"); // no beams
        Assert.Equal(0, a.ImportMshFile(g));
    }

    [Fact]
    public void RandomPolygonsWithHolesMeshValidly()
    {
        // The fixed seed makes all 48 shapes the same on every run.
        var rnd = new Random(5);
        for (int t = 0; t < 48; t++)
        {
            var a = new automesh2dui();
            int n = rnd.Next(5, 12);
            var r = Enumerable.Range(0, n).Select(i => 50 + rnd.NextDouble() * 50).ToArray();
            // i % n lets vertex n wrap back to vertex 0 and close the polygon.
            double X(int i) => r[i % n] * Math.Cos(2 * Math.PI * i / n);
            double Y(int i) => r[i % n] * Math.Sin(2 * Math.PI * i / n);
            for (int i = 0; i < n; i++) a.AddAStLine(X(i), Y(i), X(i + 1), Y(i + 1));
            // The hole stays inside: its centre is within about 14 of the origin and its radius is
            // at most 25, while polygon vertices lie at least 50 out.
            if (t % 2 == 0) a.AddACircle(rnd.NextDouble() * 10, rnd.NextDouble() * 10, 15 + rnd.NextDouble() * 10);
            else { a.AddAStLine(-20, -10, 20, -10); a.AddAStLine(20, -10, 0, 20); a.AddAStLine(0, 20, -20, -10); } // sharp hole corners
            a.AutoDefineDomains();
            // t % 4 < 2 alternates the flag in pairs, and t % 3 in the next lines cycles through
            // all three algorithms.
            a.MeshAllLines(4 + rnd.NextDouble() * 8, t % 4 < 2);
            a.SetMeshSize(6);
            Assert.Equal(0, a.GenMeshInDomain(1, t % 3));
            Assert.True(a.CheckMeshValid(1));
        }
    }
}
