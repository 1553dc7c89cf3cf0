/*
 * Tests the automesh2d region mesher. Square makes a 100 square cut into four domains by two
 * constraint lines; Run meshes it under density fields set by a uniform size, windows, an element
 * count, points, a DEM grid or a density file. Other tests check progress and termination
 * callbacks, geometry error reports and the example programs' output files. Finer compares node
 * counts in two 30 x 30 boxes to show where a field makes the mesh finer.
 */
using System.Runtime.InteropServices;
using automesh2dcs;
using automesh2dtest;

namespace DNAAutoMesh.Tests;

public class RegionTests
{
    static automesh2d Square()
    {
        var a = new automesh2d();
        a.SetParameter(8, 3);
        a.SetOuterBoundary2(4, new double[] { 0, 0, 100, 0, 100, 100, 0, 100 });
        // Both constraint lines overshoot the square by 1 on each side, so they split it into the
        // four domains DeDomain reports.
        a.SetConstraintLine2(2, new double[] { -1, 50, 101, 50 });
        a.SetConstraintLine2(2, new double[] { 50, -1, 50, 101 });
        return a;
    }

    // Over twice the nodes in the 30 x 30 box at fine as at coarse.
    static bool Finer(automesh2d a, V2 fine, V2 coarse)
    {
        var xy = new NodeDef[a.GetNumOfNodes()];
        a.GetMeshNodes(xy);
        // The strict comparisons leave out nodes lying on a box's edges.
        int In(V2 c) => xy.Count(p => p.x > c.X && p.x < c.X + 30 && p.y > c.Y && p.y < c.Y + 30);
        return In(fine) > 2 * In(coarse);
    }

    [Fact]
    public unsafe void CrossedSquareMeshesByDomainAndStageUntilTerminated()
    {
        var a = Square();
        a.dst_GenUniformDen(10);
        var seen = new HashSet<(int, int)>();
        int running = 0, stopAt = 0, t, d, st, nlp, ne, pc;
        // The callback records each (domain, stage) pair and samples IsMeshingRunning while
        // meshing. With stopAt 0 the first run completes, and later stopAt 2 ends it at domain 2.
        MyPrgCallBack cb = (nd, d, st, nlp, numel, pc) => { seen.Add((d, st)); running = a.IsMeshingRunning(); if (d == stopAt) a.TerminateMeshing(); };
        a.SetPrgCallback(Marshal.GetFunctionPointerForDelegate(cb));
        Assert.Equal((4, 0), (a.DeDomain(), a.Run()));
        a.GetMeshingProgress(&t, &d, &st, &nlp, &ne, &pc);
        // Sixteen distinct pairs are reported, and meshing shows as running inside the callback
        // but not afterwards. The two 100-long constraint lines give 20 beams.
        Assert.Equal((16, 1, 0, 4, 100, 20), (seen.Count, running, a.IsMeshingRunning(), t, pc, a.GetNumOfBeams()));
        var e = new int[4 * a.GetNumOfElements()];
        a.GetMeshElements(e);
        // Four distinct nodes in every element means the mesh holds only quads.
        Assert.All(e.Chunk(4), q => Assert.Equal(4, q.Distinct().Count()));
        Assert.InRange(e.Length / 4, 67, 250);
        stopAt = 2;
        Assert.NotEqual(0, a.Run());
        // Keeps the delegate alive until here, since native code holds only its function pointer.
        GC.KeepAlive(cb);
    }

    [Fact]
    public void ConstraintLineInsideIsAChainOfBeams()
    {
        var a = Square();
        a.SetConstraintLine2(2, new double[] { 10, 20, 40, 20 });
        a.dst_GenUniformDen(10);
        // A 30-long inner line adds 3 beams to the 20, consistent with a spacing of 10.
        Assert.Equal((0, 23), (a.Run(), a.GetNumOfBeams()));
    }

    [Fact]
    public void EachDensitySourceShapesTheMesh()
    {
        var a = Square();
        // One window covers the top-left part of the square and the other the bottom-right part.
        // The first Finer box lies inside the first window and the second box inside the second.
        a.dst_AddADensityWindow(2, 4, new double[] { -20, 110, -20, 50, 40, 50, 40, 110 });
        a.dst_AddADensityWindow(5, 4, new double[] { 50, 30, 50, -10, 110, -10, 110, 30 });
        a.dst_GenDenByWnd(3);
        Assert.True(a.Run() == 0 && Finer(a, new(0, 60), new(60, 0)));
        a.dst_GenDenByNum(1000);
        // The 1000 requested elements are accepted within 15 percent either way.
        Assert.True(a.Run() == 0 && a.GetNumOfElements() is > 850 and < 1150);
        a.dst_SetDensityPoints(2, new double[] { 0, 0, 0, 2, 1, 100, 100, 10 });
        a.dst_GenDenByPts();
        Assert.True(a.Run() == 0 && Finer(a, new(0, 0), new(70, 70)));
        string f = Path.GetTempFileName();
        // A culture with decimal commas checks that files written with dots still load.
        Thread.CurrentThread.CurrentCulture = new("de");
        // Cell values rise toward larger x, so the box at x 70 is expected to be finer than the
        // one at x 0.
        File.WriteAllText(f, "ncols 4 nrows 2 xllcorner 0 yllcorner 0 cellsize 34.0 0 0 50 100 0 0 50 100");
        Assert.True(a.dst_GenDenByDEM(f, 20, 4, 8, 5) + a.Run() == 0 && Finer(a, new(70, 30), new(0, 30)));
        File.WriteAllText(f, "9 9 0 0 1 1 1");
        Assert.Equal((1, 0), (a.dst_ReadDenFile(f), a.Run())); // refused, the field kept
        // The field changes between the rows, and Finer expects the box at y 0 to be finer than
        // the one at y 70.
        File.WriteAllText(f, "2 2 0 0 100 100 3.0 3 12 12");
        Assert.True(a.dst_ReadDenFile(f) + a.Run() == 0 && Finer(a, new(30, 0), new(30, 70)));
    }

    [Fact]
    public void CrossingBoundaryAndOutsidePointAreReported()
    {
        var a = new automesh2d();
        var got = new List<double>();
        MyCallBack cb = (t, x1, y1, x2, y2, x3, y3, x4, y4) => got.AddRange(new double[] { t, x1, y1, x2, y2, x3, y3, x4, y4 });
        a.SetCallback(Marshal.GetFunctionPointerForDelegate(cb));
        // The corners run (0,0), (10,0), (0,10), (10,10), so two boundary edges cross, and the
        // point (20, 5) lies outside.
        a.SetOuterBoundary2(4, new double[] { 0, 0, 10, 0, 0, 10, 10, 10 });
        a.SetConstraintPoint(new PtDef { x = 20, y = 5 });
        Assert.Equal((2, 2), (a.Run(), a.GetGeometryErrorNum()));
        // Type 1 gives the crossing segments (10,0)-(0,10) and (10,10)-(0,0). Type 2 gives the
        // outside point, with the unused values set to zero.
        Assert.Equal(new double[] { 1, 10, 0, 0, 10, 10, 10, 0, 0, 2, 20, 5, 0, 0, 0, 0, 0, 0 }, got);
        GC.KeepAlive(cb);
    }

    // Example 0 (two domains, progress printed): an arc up to y 80, a hole, a constraint line and a constraint point at 75, 30;
    // example 2 has no outer boundary.
    [Fact]
    public void ExamplesWriteTheirMeshes()
    {
        string output, dir = "";
        // Counting down leaves dir as example 0's folder for the node checks below.
        for (int no = 6; no >= 0; no--)
        {
            (output, dir) = Example.Run(no);
            Assert.Equal(no == 2, output.Contains("Mesh generation failed!"));
            Assert.Equal(no != 2, File.Exists(Path.Combine(dir, "outmesh.msh")));
            Assert.Equal(no == 0, File.Exists(Path.Combine(dir, "outmesh8.msh")) && output.Contains("a1 = 2; a2 = 2; 3;"));
        }
        // After the header, lines with spaces are node records. Fields 1 and 2 are read as x and
        // y, so the arc's top near 80 and the constraint point (75, 30) can be found.
        var n = File.ReadLines(Path.Combine(dir, "outmesh.msh")).Skip(1).TakeWhile(l => l.Contains(' ')).Select(l => l.Split(' ')).ToList();
        Assert.InRange(n.Max(p => double.Parse(p[2])), 79.9, 80.1);
        Assert.Contains(n, p => p[1] == "75" && p[2] == "30");
    }
}
