using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// The engine behind automesh2d: builds its region in a MeshModel and meshes it with the one Mesher.
// Input points are x, y, size, type; type 2 starts an arc through it and the next two points (the plainest smooth curve), 1 a straight segment.
public unsafe class RegionMesher
{
    public MeshModel M = new();
    public Density Den = new();
    double[] outer;
    List<double[]> holes = new(), clines = new(), cpts = new();
    List<List<(Line L, bool Rev)>> loops;
    List<Line> cl;
    List<(V2 P, double S)> sizes;
    int[] P = { 1, 40, 40, 10, 10, 4, 0, 1, 1, 100, 0, 1, 0, 0, 175 }; // example 0's defaults
    int[] prog = new int[6];
    double eps = 1e-6, dtol = 0.05, atol = 10 * Math.PI / 180, size, inner;
    int imode = 1, errs;
    nint err, prg;
    bool running, stop;

    public void SetCallback(nint callback) => err = callback;
    public void SetPrgCallback(nint callback) => prg = callback;
    public void SetFitTol(double dtol, double atol) => (this.dtol, this.atol) = (dtol, atol);
    public void SetTolerance(double eps) => this.eps = eps;
    public int GetGeometryPntNum() => M.Pts.Count;
    public int GetGeometryLnNum() => M.Lns.Count;
    public int GetGeometryLnSize(int lno) => M.Lns[lno - 1].Nodes.Count;
    public int GetGeometryDnNum() => M.Dms.Count;
    public int GetGeometryDnSize(int dno) => M.Dms[dno - 1].Loops.Sum(l => l.Count);
    public int GetGeometryErrorNum() => errs;
    public int GetBoundaryNodeNum() => Mesher.BoundaryNodes(M.Whole).Count(b => b);
    public double GetElementQuality(int Qtype, int nnode, double[] xy) => MeshOps.Quality(Pts(nnode, xy), Qtype);
    public void SetMeshSize(double meshSize) => size = meshSize;
    public void SetInodgen(int imode, double meshsize) => (this.imode, size) = (imode, meshsize);
    public void SetInternalMeshsize(double meshsize) => inner = meshsize;
    public void SetParameter(int no, int val) => P[no] = val;

    public void dst_SetGridNumber(int nGridX, int nGridY) => (Den.Nx, Den.Ny) = (Math.Max(2, nGridX), Math.Max(2, nGridY));
    public void dst_SetParameters(int numel, double ratio, double bnd_mshSize) => (Den.Numel, Den.Ratio, Den.Bnd) = (numel, ratio, bnd_mshSize);
    public void dst_GenDenByPts() { Box(); Den.Fill(Den.Pnt); }
    public void dst_GenDenByWnd(double outwinsize) { Box(); Den.Fill(p => Den.Wnd(p, outwinsize)); }
    // Elements per h * h of area, measured on this mesher: 1.6 for advancing-front quads, more for triangles and Delaunay.
    public void dst_GenDenByNum(int numel) { Box(); Den.ByNum(numel > 0 ? numel : Den.Numel, InRegion, 1.6 * (P[0] != 1 && P[5] == 3 ? 1.25 : 1) * (P[0] == 2 ? 1.4 : 1)); }
    public void dst_GenUniformDen(double mshSize) { Box(); Den.Fill(_ => mshSize); }
    public int dst_GenDenByDEM(string demFile, double maxsize, double minsize, double meansize, int nGrad) => Den.Dem(demFile, maxsize, minsize, meansize, nGrad);
    public int dst_ReadDenFile(string dstFile) => Den.Read(dstFile);
    public void dst_AddADensityWindow(double size, int n, double[] xy) => Den.Wnds.Add((size, Pts(n, xy)));
    public void dst_SetDensityPoints(int n, double[] v) => Den.Pts = Enumerable.Range(0, n).Select(i => (new V2(v[4 * i + 1], v[4 * i + 2]), v[4 * i + 3])).ToList();

    void Box()
    {
        var p = Pts4(outer ?? new double[4]);
        (Den.X0, Den.Y0, Den.X1, Den.Y1) = (p.Min(v => v.X), p.Min(v => v.Y), p.Max(v => v.X), p.Max(v => v.Y));
    }

    bool InRegion(V2 q) => outer != null && Geo.Inside(Pts4(outer), q) && !holes.Any(h => Geo.Inside(Pts4(h), q));
    static List<V2> Pts(int n, double[] xy) => Enumerable.Range(0, n).Select(i => new V2(xy[2 * i], xy[2 * i + 1])).ToList();
    static List<V2> Pts4(double[] a) => Enumerable.Range(0, a.Length / 4).Select(i => new V2(a[4 * i], a[4 * i + 1])).ToList();
    static double[] Xy4(int n, double[] xy) => Enumerable.Range(0, n).SelectMany(i => new[] { xy[2 * i], xy[2 * i + 1], 0, 1 }).ToArray();

    public void SetOuterBoundary1(int n, double[] pts) => outer = pts;
    public void SetInnerBoundary1(int n, double[] pts) => holes.Add(pts);
    public void SetConstraintLine1(int n, double[] pts) => clines.Add(pts);
    public void SetConstraintPoint(double x, double y, double size, int type) => cpts.Add(new[] { x, y, size, type });
    public void SetOuterBoundary2(int n, double[] xy) => outer = Xy4(n, xy);
    public void SetConstraintLine2(int n, double[] xy) => clines.Add(Xy4(n, xy));

    // The region in a new model: the outer loop ccw, holes cw, constraint lines, constraint points as free points.
    void Build()
    {
        M = new MeshModel { Eps = eps, Dtol = dtol, Atol = atol };
        sizes = new();
        loops = new[] { outer }.Concat(holes).Select((a, i) =>
        {
            var lp = Chain(a, true).Select(l => (l, false)).ToList();
            return Geo.Area(M.LoopPoly(lp)) * (i == 0 ? 1 : -1) < 0 ? MeshModel.Reverse(lp) : lp;
        }).ToList();
        cl = clines.SelectMany(a => Chain(a, false)).ToList();
        foreach (var c in cpts)
        {
            M.NewPoint(c[0], c[1], c[2], (int)c[3]);
            if (c[2] > 0) sizes.Add((new V2(c[0], c[1]), c[2]));
        }
    }

    // imode 0 keeps the given points as the boundary nodes: straight segments only.
    List<Line> Chain(double[] a, bool closed)
    {
        var p = Pts4(a);
        int n = p.Count, m = closed ? n : n - 1, s = closed ? (Enumerable.Range(0, n).FirstOrDefault(i => a[4 * i + 3] != 2, -1) + 1) % n : 0;
        for (int i = 0; i < n; i++)
            sizes.Add((p[i], a[4 * i + 2] > 0 ? a[4 * i + 2] : new[] { i - 1, i + 1 }.Where(j => closed || j >= 0 && j < n).Average(j => V2.Dist(p[i], p[(j + n) % n]))));
        Pnt Q(int k) => M.PointAt(p[(s + k) % n].X, p[(s + k) % n].Y);
        var res = new List<Line>();
        for (int k = 0; k < m;)
        {
            bool arc = imode != 0 && k + 2 <= m && a[4 * ((s + k) % n) + 3] == 2;
            var l = arc ? new Line { Type = 2, P = new[] { Q(k), Q(k + 1), Q(k + 2) } } : new Line { Type = 1, P = new[] { Q(k), Q(k + 1) } };
            k += arc ? 2 : 1;
            if (l.Beg != l.End) { M.AddLine(l); res.Add(l); }
        }
        return res;
    }

    // Segments of the boundaries crossing each other (type 1), constraint points outside the region (type 2).
    int Check()
    {
        errs = 0;
        var p = loops.Select(M.LoopPoly).ToList();
        var sg = p.SelectMany((q, i) => q.Select((a, k) => (i, k, a, b: q[(k + 1) % q.Count], n: q.Count))).ToList();
        for (int x = 0; x < sg.Count; x++)
            for (int y = x + 1; y < sg.Count; y++)
            {
                var (s, t) = (sg[x], sg[y]);
                if (!(s.i == t.i && (t.k == s.k + 1 || s.k == 0 && t.k == s.n - 1)) && Geo.Cross(s.a, s.b, t.a, t.b) != null) Err(1, s.a, s.b, t.a, t.b);
            }
        foreach (var c in cpts)
            if (new V2(c[0], c[1]) is var q && (!Geo.Inside(p[0], q) || p.Skip(1).Any(h => Geo.Inside(h, q)))) Err(2, q, default, default, default);
        return errs;
    }

    void Err(int t, V2 a, V2 b, V2 c, V2 d)
    {
        errs++;
        if (err != 0) ((delegate* unmanaged<int, double, double, double, double, double, double, double, double, void>)err)(t, a.X, a.Y, b.X, b.Y, c.X, c.Y, d.X, d.Y);
    }

    void Prg(int nd, int d, int st, int nlp, int numel)
    {
        prog = new[] { nd, d, st, nlp, numel, (int)(100 * (d - 1 + st / 4.0) / nd) };
        if (prg != 0) ((delegate* unmanaged<int, int, int, int, int, int, void>)prg)(nd, d, st, nlp, numel, prog[5]);
        if (stop) throw new OperationCanceledException();
    }

    // Cuts the region along the constraint lines; the faces in a hole or outside the outer boundary are dropped.
    public int DeDomain()
    {
        Build();
        M.AutoDefineDomains(true);
        var p = loops.Select(M.LoopPoly).ToList();
        M.Dms.RemoveAll(d => Inner(d) is var q && (!Geo.Inside(p[0], q) || p.Skip(1).Any(h => Geo.Inside(h, q))));
        return M.Dms.Count;
    }

    // A point inside the domain: the middle of the widest piece of a horizontal line through the middle of its box.
    V2 Inner(Domain d)
    {
        var p = d.Loops.Select(M.LoopPoly).ToList();
        double y = (p[0].Min(v => v.Y) + p[0].Max(v => v.Y)) / 2;
        var xs = p.SelectMany(q => q.Select((a, i) => (a, b: q[(i + 1) % q.Count]))).Where(e => e.a.Y > y != e.b.Y > y)
            .Select(e => e.a.X + (y - e.a.Y) * (e.b.X - e.a.X) / (e.b.Y - e.a.Y)).Order().ToList();
        int k = Enumerable.Range(0, xs.Count / 2).MaxBy(k => xs[2 * k + 1] - xs[2 * k]);
        return new V2((xs[2 * k] + xs[2 * k + 1]) / 2, y);
    }

    double Idw(V2 p)
    {
        double w = 0, s = 0;
        foreach (var (q, h) in sizes)
        {
            double d2 = Math.Pow(V2.Dist(p, q), 2);
            if (d2 < eps * eps) return h;
            (w, s) = (w + 1 / d2, s + h / d2);
        }
        return s / w;
    }

    double Dh(V2 p) => Den.V == null ? size : Den.H(p);
    // [8] 1: the given points' sizes, interpolated by inverse squared distance; 2: the mesh sizes; 3: the density field.
    Func<V2, double> Hb => P[8] == 1 ? Idw : P[8] == 2 ? _ => size : Den.Bnd > 0 ? _ => Den.Bnd : Dh;
    Func<V2, double> Hi => P[8] == 1 ? Idw : P[8] == 2 ? _ => inner > 0 ? inner : size : Dh;

    int Mesh(int place, bool quads, int nx = 0, int ny = 0)
    {
        if (outer == null) return 1;
        (running, stop) = (true, false);
        try
        {
            Build();
            if (Check() > 0) return 2;
            int nd = DeDomain(), numel = 0;
            foreach (var l in M.Dms.SelectMany(d => d.Loops.SelectMany(lp => lp.Select(e => e.L))).Distinct())
                if (imode == 0) l.Nodes = new() { 0, 1 }; else M.MeshLineBy(M.Lns.IndexOf(l) + 1, Hb);
            for (int d = 1; d <= nd; d++)
            {
                int nlp = M.Dms[d - 1].Loops.Count, before = numel;
                Prg(nd, d, 1, nlp, numel);
                if (M.MeshDomain(d, place, quads, Hi, nx, ny, (s, k) => Prg(nd, d, s, nlp, before + k)) != 0) return 4;
                numel += M.Dms[d - 1].Msh.E.Count;
            }
            M.MergeMeshes();
            Beams();
            if (P[7] == 1) // once more over the whole mesh, the constraint nodes kept (MeshDomain always smooths each domain)
            {
                var fix = new bool[M.Whole.N.Count];
                foreach (int i in M.Whole.B.SelectMany(b => b).Concat(cpts.Select(c => Near(new V2(c[0], c[1]))))) fix[i] = true;
                Mesher.Smooth(M.Whole, 1, 5, fix);
            }
            return 0;
        }
        catch (OperationCanceledException) { return 3; }
        finally { running = false; }
    }

    int Near(V2 p) => Enumerable.Range(0, M.Whole.N.Count).MinBy(i => V2.Dist(M.Whole.N[i], p));
    static Line Root(Line l) => l.Base == null ? l : Root(l.Base);

    // The whole mesh's edges along the pieces of the constraint lines that bound kept domains.
    void Beams() => M.Whole.B = M.Dms.SelectMany(d => d.Loops.SelectMany(lp => lp.Select(e => e.L))).Distinct().Where(l => cl.Contains(Root(l)))
        .SelectMany(l => l.Nodes.Select(r => Near(M.Pos(l, r))).ToList() is var n ? n.Skip(1).Select((b, i) => new[] { n[i], b }) : null).ToList();

    public int Run() => P[0] == 2 ? Delaunay() : P[0] == 3 ? AFM2D() : Paving();
    public int Paving() => Mesh(1, true);
    public int Delaunay() => Mesh(0, P[5] == 4);
    public int AFM2D() => Mesh(1, P[5] == 4);
    public int Grid(int nx, int ny) => Mesh(2, P[5] == 4, nx, ny);
    public int GetNumOfNodes() => M.Whole.N.Count;
    public int GetNumOfElements() => M.Whole.E.Count;
    public int GetNumOfBeams() => M.Whole.B.Count;
    public int OutputMeshToTxt(string mshFileName) => M.SaveMshToFile(mshFileName);
    public int IsMeshingRunning() => running ? 1 : 0;
    public void TerminateMeshing() => stop = true;
    public void GetMeshingProgress(out int total_domains, out int cur_domain, out int istage, out int nlp, out int numel, out int percent) =>
        (total_domains, cur_domain, istage, nlp, numel, percent) = (prog[0], prog[1], prog[2], prog[3], prog[4], prog[5]);
    public double[] GetMeshNodes() => M.GetMeshNodes();
    public int[] GetMeshElements() => M.GetMeshElements().elements;
    public int[] GetMeshBeams() => M.Whole.B.SelectMany(b => b).ToArray();
}
