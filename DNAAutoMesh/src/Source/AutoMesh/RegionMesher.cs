/*
 * Turns a region given through the setters (outer boundary, holes, constraint lines and points)
 * into geometry of the inherited model and meshes it. Every Mesh run rebuilds that geometry from
 * the stored arrays (Build), checks it for crossings and outside points (Check), splits it into
 * domains and keeps those inside the region (DeDomain), meshes the lines and then each domain,
 * merges the results into Whole, adds beams along constraint lines and can smooth once more.
 * Errors and progress leave through unmanaged callback pointers set beforehand; TerminateMeshing
 * raises a flag that the next progress report turns into cancellation. Mesh returns 0 done, 1 no
 * outer boundary, 2 geometry errors, 3 cancelled, 4 a domain failed.
 */
namespace automesh2dcs;

// automesh2d's engine: a MeshModel built from the input region, meshed by the one Mesher.
// Input points: x, y, size, type (1 straight to the next point, 2 an arc through it and the next two).
public unsafe partial class RegionMesher : MeshModel
{
    /// <summary>
    /// outer, holes, clines and cpts keep the input as x, y, size, type groups; the setters add to
    /// them and Build reads them again on every run.
    /// </summary>
    double[] outer;
    List<double[]> holes = new(), clines = new(), cpts = new();
    /// <summary>
    /// In treats the first loop polygon as the outer one and the rest as holes.
    /// </summary>
    List<List<(Line L, bool Rev)>> loops;
    /// <summary>
    /// Samples read by Idw: each chain point with its size (or, when that is not positive, its mean
    /// neighbour distance) and each constraint point with a positive size.
    /// </summary>
    List<(V2 P, double S)> sizes;
    /// <summary>
    /// Indexed by SetParameter; here [0] picks Run's algorithm, [5] == 4 asks for quads, [7] == 1
    /// adds a final smoothing and [8] picks the size functions.
    /// </summary>
    int[] P = { 1, 40, 40, 10, 10, 4, 0, 1, 1, 100, 0, 1, 0, 0, 175 }; // example 0's defaults
    (int, int, int, int, int, int) prog;
    int imode = 1, errs;
    /// <summary>
    /// Unmanaged function pointers for error and progress reports; 0 means none is called.
    /// </summary>
    nint err, prg;
    /// <summary>
    /// running is true only inside Mesh; stop is set by TerminateMeshing and checked at each
    /// progress report.
    /// </summary>
    bool running, stop;

    public void SetCallback(nint callback) => err = callback;
    public void SetPrgCallback(nint callback) => prg = callback;
    public void SetFitTol(double dtol, double atol) => (Dtol, Atol) = (dtol, atol);
    public int GetGeometryPntNum() => GetNumOfPoints();
    public int GetGeometryLnNum() => GetNumOfLines();
    public int GetGeometryLnSize(int lno) => GetNumNodesOnLine(lno);
    public int GetGeometryDnNum() => GetNumOfDomains();
    public int GetGeometryDnSize(int dno) => GetDomainLnsArraySize(dno);
    public int GetGeometryErrorNum() => errs;
    public int GetBoundaryNodeNum() => Mesher.BoundaryNodes(Whole).Count(b => b);
    public double GetElementQuality(int Qtype, int nnode, double[] xy) => MeshOps.Quality(Points(xy, 2), Qtype);
    public void SetInodgen(int imode, double meshsize) => (this.imode, MeshSize) = (imode, meshsize);
    public void SetParameter(int no, int val) => P[no] = val;

    /// <summary>
    /// A point inside a hole counts as outside the region.
    /// </summary>
    static bool In(List<List<V2>> p, V2 q) => Geo.Inside(p[0], q) && !p.Skip(1).Any(h => Geo.Inside(h, q));
    /// <summary>
    /// Takes the first two of every k numbers as a point: k is 4 for x, y, size, type input and 2
    /// for plain pairs.
    /// </summary>
    static List<V2> Points(double[] a, int k) => a.Chunk(k).Select(c => new V2(c[0], c[1])).ToList();
    /// <summary>
    /// Widens x, y pairs to the four-number layout with size 0 and type 1 (straight), so Chain
    /// takes sizes from neighbour distances; {0,0, 3,0} becomes {0,0,0,1, 3,0,0,1}.
    /// </summary>
    static double[] Xy4(double[] xy) => xy.Chunk(2).SelectMany(c => new[] { c[0], c[1], 0, 1 }).ToArray();

    public void SetOuterBoundary1(int n, double[] pts) => outer = pts;
    public void SetInnerBoundary1(int n, double[] pts) => holes.Add(pts);
    public void SetConstraintLine1(int n, double[] pts) => clines.Add(pts);
    public void SetConstraintPoint(double x, double y, double size, int type) => cpts.Add(new[] { x, y, size, type });
    public void SetOuterBoundary2(int n, double[] xy) => outer = Xy4(xy);
    public void SetConstraintLine2(int n, double[] xy) => clines.Add(Xy4(xy));

    // Outer loop ccw, holes cw, constraint lines on layer 1, constraint points as free points.
    void Build()
    {
        RemoveAll();
        // Recreated so that repeated builds do not pile up samples.
        sizes = new();
        // Only outer and hole chains go into the loops; constraint lines are added as lines but
        // stay out of them.
        loops = MakeLoops(new[] { outer }.Concat(holes).SelectMany(a => Chain(a, true)));
        foreach (var a in clines) Chain(a, false);
        foreach (var c in cpts)
        {
            NewPoint(c[0], c[1], c[2], (int)c[3]);
            if (c[2] > 0) sizes.Add((new V2(c[0], c[1]), c[2]));
        }
    }

    // imode 0: the given points are the boundary nodes (no arcs).
    List<Line> Chain(double[] a, bool closed)
    {
        var p = Points(a, 4);
        // m is the segment count (n closed, n - 1 open); a closed chain starts one past the first
        // point not typed 2, so the walk begins at a segment's start. Types {1,2,...} give s = 1;
        // when every point is typed 2, FirstOrDefault yields -1 and s = 0.
        int n = p.Count, m = closed ? n : n - 1, s = closed ? (Enumerable.Range(0, n).FirstOrDefault(i => a[4 * i + 3] != 2, -1) + 1) % n : 0;
        for (int i = 0; i < n; i++)
            sizes.Add((p[i], a[4 * i + 2] > 0 ? a[4 * i + 2] : new[] { i - 1, i + 1 }.Where(j => closed || j >= 0 && j < n).Average(j => V2.Dist(p[i], p[(j + n) % n]))));
        Pnt Q(int k) => PointAt(p[(s + k) % n].X, p[(s + k) % n].Y);
        var res = new List<Line>();
        for (int k = 0; k < m;)
        {
            bool arc = imode != 0 && k + 2 <= m && a[4 * ((s + k) % n) + 3] == 2;
            var l = new Line { Type = arc ? 2 : 1, Layer = closed ? 0 : 1, P = arc ? new[] { Q(k), Q(k + 1), Q(k + 2) } : new[] { Q(k), Q(k + 1) } };
            k += arc ? 2 : 1;
            // A segment whose ends coincide is not added.
            if (l.Beg != l.End)
            {
                AddLine(l);
                res.Add(l);
            }
        }
        return res;
    }

    // Errors: 1 boundary segments crossing, 2 a constraint point outside.
    int Check()
    {
        errs = 0;
        var p = loops.Select(LoopPoly).ToList();
        // Every edge of every loop polygon with its loop index i, position k and loop size n.
        var sg = p.SelectMany((q, i) => q.Select((a, k) => (i, k, a, b: q[(k + 1) % q.Count], n: q.Count))).ToList();
        foreach (var s in sg)
            foreach (var t in sg.Where(t => t.i > s.i || t.i == s.i && t.k > s.k + 1 && t.k < s.k + s.n - 1))
                if (Geo.Cross(s.a, s.b, t.a, t.b) != null) Err(1, s.a, s.b, t.a, t.b);
        foreach (var c in cpts)
            if (new V2(c[0], c[1]) is var q && !In(p, q)) Err(2, q);
        return errs;
    }

    void Err(int t, V2 a, V2 b = default, V2 c = default, V2 d = default)
    {
        errs++;
        // The error type goes with up to four points; points not given are passed as zero.
        if (err != 0) ((delegate* unmanaged<int, double, double, double, double, double, double, double, double, void>)err)(t, a.X, a.Y, b.X, b.Y, c.X, c.Y, d.X, d.Y);
    }

    void Prg(int nd, int d, int st, int nlp, int numel)
    {
        // Each domain has four stages: nd = 2, d = 2, st = 2 gives 100 * 1.5 / 2 = 75 percent.
        prog = (nd, d, st, nlp, numel, (int)(100 * (d - 1 + st / 4.0) / nd));
        if (prg != 0) ((delegate* unmanaged<int, int, int, int, int, int, void>)prg)(nd, d, st, nlp, numel, prog.Item6);
        // Thrown from inside the meshing, also from MeshDomain's callback, and caught in Mesh,
        // which returns 3.
        if (stop) throw new OperationCanceledException();
    }

    // The faces in a hole or outside the outer boundary are dropped.
    public int DeDomain()
    {
        Build();
        AutoDefineDomains(true);
        var p = loops.Select(LoopPoly).ToList();
        // A domain is kept only when a point inside it lies inside the outer loop and outside
        // every hole.
        Dms.RemoveAll(d => !In(p, Inner(d)));
        return Dms.Count;
    }

    // The middle of the widest piece of a horizontal line through the middle of the domain's box.
    V2 Inner(Domain d)
    {
        var p = d.Loops.Select(LoopPoly).ToList();
        double y = (p[0].Min(v => v.Y) + p[0].Max(v => v.Y)) / 2;
        // The half-open test (one end above y, the other not) never divides by zero on horizontal
        // edges and counts a vertex on the line once.
        var xs = p.SelectMany(q => q.Select((a, i) => (a, b: q[(i + 1) % q.Count]))).Where(e => e.a.Y > y != e.b.Y > y)
            .Select(e => e.a.X + (y - e.a.Y) * (e.b.X - e.a.X) / (e.b.Y - e.a.Y)).Order().ToList();
        // Sorted crossings pair up into inside spans. A 0..10 square with a 4..6 hole at y = 5
        // gives {0,4,6,10}, spans (0,4) and (6,10) of equal width; MaxBy keeps the first, so
        // (2,5).
        var w = xs.Chunk(2).MaxBy(c => c[1] - c[0]);
        return new V2((w[0] + w[1]) / 2, y);
    }

    double Idw(V2 p)
    {
        // Inverse squared distance weighting: sizes 1 at distance 1 and 3 at distance 2 give (1 +
        // 0.75) / (1 + 0.25) = 1.4.
        double w = 0, s = 0;
        foreach (var (q, h) in sizes)
        {
            double d2 = Math.Pow(V2.Dist(p, q), 2);
            // A sample closer than Eps returns its own size, so there is no division by zero.
            if (d2 < Eps * Eps) return h;
            (w, s) = (w + 1 / d2, s + h / d2);
        }
        return s / w;
    }

    /// <summary>
    /// Without a density field every point gets MeshSize.
    /// </summary>
    double Dh(V2 p) => Field == null ? MeshSize : H(p);
    // [8] 1: the given sizes by inverse squared distance, 2: the mesh sizes, 3: the density field.
    Func<V2, double> Hb => P[8] == 1 ? Idw : P[8] == 2 ? _ => MeshSize : Bnd > 0 ? _ => Bnd : Dh;
    /// <summary>
    /// Interior sizes: the same choices, except that for 2 a positive InnerSize wins and there is
    /// no Bnd case.
    /// </summary>
    Func<V2, double> Hi => P[8] == 1 ? Idw : P[8] == 2 ? _ => InnerSize > 0 ? InnerSize : MeshSize : Dh;

    // The domains' lines and the constraint lines inside the region (those that cut no domain are chains in one).
    IEnumerable<Line> Lines() => Dms.SelectMany(d => d.Loops.SelectMany(lp => lp)).Select(e => e.L).Concat(Lns.Where(l => l.Layer == 1 && In(loops.Select(LoopPoly).ToList(), Pos(l, 0.5)))).Distinct();
    /// <summary>
    /// Linear search for the Whole node nearest p.
    /// </summary>
    int Near(V2 p) => Enumerable.Range(0, Whole.N.Count).MinBy(i => V2.Dist(Whole.N[i], p));

    int Mesh(int place, bool quads, int nx = 0, int ny = 0)
    {
        // Returns before running is set, so progress and flags are untouched.
        if (outer == null) return 1;
        (running, stop) = (true, false);
        try
        {
            Build();
            if (Check() > 0) return 2;
            int nd = DeDomain(), numel = 0;
            foreach (var l in Lines())
                if (imode == 0) l.Nodes = new() { 0, 1 }; else MeshLineBy(Lns.IndexOf(l) + 1, Hb);
            for (int d = 1; d <= nd; d++)
            {
                int nlp = Dms[d - 1].Loops.Count;
                Prg(nd, d, 1, nlp, numel);
                // The domain's own progress adds its element count k to those of earlier domains.
                if (MeshDomain(d, place, quads, Hi, nx, ny, (s, k) => Prg(nd, d, s, nlp, numel + k)) != 0) return 4;
                numel += Dms[d - 1].Msh.E.Count;
            }
            MergeMeshes();
            // Beams along the constraint lines.
            Whole.B = Lines().Where(l => l.Layer == 1).Select(l => l.Nodes.Select(r => Near(Pos(l, r))).ToList())
                .SelectMany(n => n.Skip(1).Select((b, i) => new[] { n[i], b })).ToList();
            if (P[7] == 1) // once more over all, constraint nodes fixed
            {
                var fix = new bool[Whole.N.Count];
                // Fixed are the beam nodes and the node nearest each constraint point.
                foreach (int i in Whole.B.SelectMany(b => b).Concat(cpts.Select(c => Near(new V2(c[0], c[1]))))) fix[i] = true;
                Mesher.Smooth(Whole, 1, 5, fix);
            }
            return 0;
        }
        catch (OperationCanceledException) { return 3; }
        finally { running = false; }
    }

    /// <summary>
    /// P[0] 2 picks Delaunay (place 0), 3 AFM (place 1), anything else paving (place 1, always
    /// quads); Grid uses place 2 with its counts.
    /// </summary>
    public int Run() => P[0] == 2 ? Delaunay() : P[0] == 3 ? AFM2D() : Paving();
    public int Paving() => Mesh(1, true);
    public int Delaunay() => Mesh(0, P[5] == 4);
    public int AFM2D() => Mesh(1, P[5] == 4);
    public int Grid(int nx, int ny) => Mesh(2, P[5] == 4, nx, ny);
    public int GetNumOfBeams() => Whole.B.Count;
    public int OutputMeshToTxt(string mshFileName) => SaveMshToFile(mshFileName);
    public int IsMeshingRunning() => running ? 1 : 0;
    public void TerminateMeshing() => stop = true;
    public void GetMeshingProgress(out int total_domains, out int cur_domain, out int istage, out int nlp, out int numel, out int percent) =>
        (total_domains, cur_domain, istage, nlp, numel, percent) = prog;
    /// <summary>
    /// Hides the base method and hands out only its element array.
    /// </summary>
    public new int[] GetMeshElements() => base.GetMeshElements().elements;
    /// <summary>
    /// Two node numbers per beam, flattened.
    /// </summary>
    public int[] GetMeshBeams() => Whole.B.SelectMany(b => b).ToArray();
}
