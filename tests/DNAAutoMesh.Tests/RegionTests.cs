using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        a.SetConstraintLine2(2, new double[] { -1, 50, 101, 50 });
        a.SetConstraintLine2(2, new double[] { 50, -1, 50, 101 });
        return a;
    }

    static V2[] Nodes(automesh2d a) { var xy = new double[2 * a.GetNumOfNodes()]; a.GetMeshNodes(xy); return xy.Chunk(2).Select(p => new V2(p[0], p[1])).ToArray(); }

    // Mean area of the elements whose centre passes the test.
    static double Area(automesh2d a, Func<V2, bool> at)
    {
        var (n, e) = (Nodes(a), new int[4 * a.GetNumOfElements()]);
        a.GetMeshElements(e);
        return e.Chunk(4).Select(q => q.Distinct().Select(i => n[i]).ToList()).Where(p => at(p[0] + (p[2] - p[0]) * 0.5)).Average(p => Geo.Area(p));
    }

    static bool Finer(automesh2d a, Func<V2, bool> fine, Func<V2, bool> coarse) => a.Run() == 0 && Area(a, fine) * 3 < Area(a, coarse);

    [Fact]
    public void CurveHoleConstraintPointAndLine()
    {
        var a = new automesh2d();
        PtDef P(double x, double y, int t = 1) => new() { x = x, y = y, size = 4, type = t };
        a.SetOuterBoundary1(5, new[] { P(0, 0), P(100, 0), P(100, 60, 2), P(50, 80, 2), P(0, 60) });
        a.SetInnerBoundary1(4, new[] { P(40, 20), P(55, 20), P(55, 35), P(40, 35) });
        a.SetConstraintLine1(2, new[] { P(20, -1), P(20, 90) });
        a.SetConstraintPoint(P(75, 30));
        Assert.Equal((0, 2), (a.Run(), a.GetGeometryDnNum()));
        var n = Nodes(a);
        Assert.InRange(n.Max(p => p.Y), 79.9, 80.1);
        Assert.Contains(n, p => V2.Dist(p, new V2(75, 30)) < 1e-9);
    }

    [Fact]
    public void CrossedSquareMakesFourDomainsOfQuadsAndTwentyBeams()
    {
        var a = Square();
        a.dst_GenUniformDen(10);
        Assert.Equal((4, 0), (a.DeDomain(), a.Run()));
        var e = new int[4 * a.GetNumOfElements()];
        a.GetMeshElements(e);
        Assert.All(e.Chunk(4), q => Assert.Equal(4, q.Distinct().Count()));
        Assert.InRange(Area(a, _ => true), 40, 150);
        Assert.Equal(20, a.GetNumOfBeams());
    }

    [Fact]
    public void EachDensitySourceShapesTheMesh()
    {
        var a = Square();
        a.dst_AddADensityWindow(2, 4, new double[] { -20, 110, -20, 50, 40, 50, 40, 110 });
        a.dst_AddADensityWindow(5, 4, new double[] { 50, 30, 50, -10, 110, -10, 110, 30 });
        a.dst_GenDenByWnd(3);
        Assert.True(Finer(a, c => c.X < 40 && c.Y > 50, c => c.X > 50 && c.Y < 30));
        a.dst_GenDenByNum(1000);
        a.Run();
        Assert.InRange(a.GetNumOfElements(), 850, 1150);
        a.dst_SetDensityPoints(2, new double[] { 0, 0, 0, 2, 1, 100, 100, 10 });
        a.dst_GenDenByPts();
        Assert.True(Finer(a, c => c.X + c.Y < 30, c => c.X + c.Y > 150));
        string f = Path.GetTempFileName();
        File.WriteAllText(f, "ncols 4\nnrows 2\nxllcorner 0\nyllcorner 0\ncellsize 34\n0 0 50 100\n0 0 50 100\n");
        Assert.True(a.dst_GenDenByDEM(f, 20, 4, 8, 5) == 0 && Finer(a, c => c.X > 60, c => c.X < 40));
        File.WriteAllText(f, "2 2 0 0 100 100 3 3 12 12");
        Assert.True(a.dst_ReadDenFile(f) == 0 && Finer(a, c => c.Y < 30, c => c.Y > 70));
        Assert.Equal((1, 1), (a.dst_ReadDenFile("none"), a.dst_GenDenByDEM("none", 1, 1, 1, 1)));
    }

    [Fact]
    public void CrossingBoundaryAndOutsidePointAreReportedAndRefused()
    {
        var a = new automesh2d();
        var got = new List<double[]>();
        MyCallBack cb = (t, x1, y1, x2, y2, x3, y3, x4, y4) => got.Add(new double[] { t, x1, y1, x2, y2, x3, y3, x4, y4 });
        a.SetCallback(Marshal.GetFunctionPointerForDelegate(cb));
        a.SetOuterBoundary2(4, new double[] { 0, 0, 10, 0, 0, 10, 10, 10 });
        a.SetConstraintPoint(new PtDef { x = 20, y = 5 });
        Assert.Equal((2, 2), (a.Run(), a.GetGeometryErrorNum()));
        Assert.Equal(new double[] { 1, 10, 0, 0, 10, 10, 10, 0, 0 }, got[0]);
        Assert.Equal(new double[] { 2, 20, 5, 0, 0, 0, 0, 0, 0 }, got[1]);
        GC.KeepAlive(cb);
    }

    [Fact]
    public unsafe void ProgressForEachDomainAndStageAndTermination()
    {
        var a = Square();
        a.dst_GenUniformDen(10);
        var seen = new HashSet<(int, int)>();
        int running = 0, stopAt = 0, t, d, st, nlp, ne, pc;
        MyPrgCallBack cb = (nd, d, st, nlp, numel, pc) => { seen.Add((d, st)); running = a.IsMeshingRunning(); if (d == stopAt) a.TerminateMeshing(); };
        a.SetPrgCallback(Marshal.GetFunctionPointerForDelegate(cb));
        Assert.Equal(0, a.Run());
        a.GetMeshingProgress(&t, &d, &st, &nlp, &ne, &pc);
        Assert.Equal((16, 1, 0, 4, 100), (seen.Count, running, a.IsMeshingRunning(), t, pc));
        stopAt = 2;
        Assert.NotEqual(0, a.Run());
        GC.KeepAlive(cb);
    }

    [Fact]
    public void ExamplesWriteTheirMeshesAndExample0ReportsProgress()
    {
        Assert.NotEqual(0, new automesh2d().Run());
        for (int no = 0; no <= 6; no++)
        {
            var (output, dir) = Example.Run(no);
            Assert.Equal(no == 2, output.Contains("Mesh generation failed!"));
            Assert.Equal(no != 2, File.Exists(Path.Combine(dir, "outmesh.msh")));
            if (no == 0) Assert.True(File.Exists(Path.Combine(dir, "outmesh8.msh")) && output.Contains("a1 = 2; a2 = 2; 3;"));
        }
    }
}
