/*
 * Meshes lines as node parameters (0..1 along the length, kept in Nodes). Meshes domains by
 * passing their loop nodes, plus free points and meshed lines inside, to Mesher.Run. Each domain's
 * mesh goes in its Msh; MergeMeshes joins them into Whole, which .msh files and the getters use. A
 * domain's lines need nodes first; MeshDomain and GenMeshInDomain fill empty ones with MeshLineBy.
 */
namespace automesh2dcs;

// Line and domain meshing, the whole mesh and .msh files.
public partial class MeshModel
{
    public double MeshSize, InnerSize;

    /// <summary>
    /// Domain 0 stands for the whole mesh.
    /// </summary>
    Mesh M(int dno) => dno > 0 ? D(dno).Msh : Whole; // 0: the whole mesh

    public int ImportMshFile(string mshfile) => Try(() =>
    {
        // Tokens are mapped through D into w and read as count-prefixed blocks.
        var w = File.ReadAllText(mshfile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(D).ToArray();
        int p = 0;
        // Reads a count, then that many rows of cols numbers, dropping each row's leading number;
        // p is read before the slice advances it. Example: "2 1 0 0 2 1 0" with cols 3 gives nodes
        // (0,0) and (1,0).
        List<double[]> Rows(int cols) => Enumerable.Range(0, (int)w[p++]).Select(_ => w[p..(p += cols)][1..]).ToList();
        List<int[]> Refs(int cols) => Rows(cols).Select(r => r.Select(x => (int)x).ToArray()).ToList();
        // Node rows have 3 columns, element rows 5 (number plus four node ids).
        var m = new Mesh { N = Rows(3).Select(r => new V2(r[0], r[1])).ToList(), E = Refs(5) };
        // The optional boundary block's width is taken from what remains. Example: a count of 3
        // followed by 12 tokens gives 4 columns.
        if (p < w.Length && w[p] > 0) m.B = Refs((w.Length - p - 1) / (int)w[p]);
        Whole = m;
    });

    public int SaveMshToFile(int dno, string mshfile) => SaveMsh(M(dno), mshfile);

    int SaveMsh(Mesh m, string mshfile)
    {
        // Writes the count, then rows numbered from 1, the layout ImportMshFile reads; coordinates
        // use the invariant culture.
        static string Block<T>(List<T> l, Func<T, string> s) => l.Count + "\n" + string.Concat(l.Select((x, i) => $"{i + 1} {s(x)}\n"));
        return Try(() => File.WriteAllText(mshfile, Block(m.N, p => FormattableString.Invariant($"{p.X} {p.Y}")) + Block(m.E, e => string.Join(" ", e)) + (m.B.Count > 0 ? Block(m.B, b => string.Join(" ", b)) : "")));
    }

    public int SaveMshToFile(string mshfile) => SaveMshToFile(0, mshfile);

    public void RemoveAll()
    {
        Pts.Clear(); Lns.Clear(); Dms.Clear(); LayerNames.Clear();
        Whole = new Mesh();
    }

    public void RemoveMesh(int dno) => D(dno).Msh = new Mesh();
    public void RemoveMesh()
    {
        Whole = new Mesh();
        Dms.ForEach(d => d.Msh = new Mesh());
    }
    public bool GetFixedOption(int no) => Lns[no - 1].Fixed;
    public void SetFixedOption(int no, bool bfixed) => Lns[no - 1].Fixed = bfixed;

    public void MeshALine(int no, int ninterval, double ratio)
    {
        double s = 0, d = 1;
        var r = new List<double> { 0 };
        // Interval i has length ratio^i before normalising. Example: 3 intervals with ratio 2 give
        // 0, 1/7, 3/7, 1.
        for (int i = 0; i < ninterval; i++, d *= ratio) r.Add(s += d);
        Lns[no - 1].Nodes = r.Select(x => x / s).ToList();
    }

    public void MeshALine(int no, double size, bool bEven)
    {
        var l = Lns[no - 1];
        // Length over size, rounded, at least 1.
        int n = Math.Max(1, (int)Math.Round(Len(l) / size));
        // bEven raises an odd count by one.
        if (l.Type != 5) MeshALine(no, bEven ? n + n % 2 : n, 1);
        else if ((l.Nodes = PolylineNodes(l, size)).Count % 2 == 0 && bEven)
        {
            // Polylines keep their corners, so an odd interval count is made even by halving the
            // widest interval.
            int i = Enumerable.Range(1, l.Nodes.Count - 1).MaxBy(i => l.Nodes[i] - l.Nodes[i - 1]);
            l.Nodes.Insert(i, (l.Nodes[i] + l.Nodes[i - 1]) / 2);
        }
    }

    public void MeshAllLines(double size, bool bEven)
    {
        // Fixed lines keep their nodes.
        for (int i = 0; i < Lns.Count; i++) if (!Lns[i].Fixed) MeshALine(i + 1, size, bEven);
    }

    // Nodes spaced by h.
    public void MeshLineBy(int no, Func<V2, double> h)
    {
        // c[i] sums len/M/h at cell midpoints, so c[M] approximates the ideal interval count.
        const int M = 200;
        var l = Lns[no - 1];
        if (l.Type == 5) { l.Nodes = PolylineNodes(l, h(Pos(l, 0.5))); return; } // its corners kept
        double len = Len(l);
        var c = new double[M + 1];
        for (int i = 1; i <= M; i++) c[i] = c[i - 1] + len / M / h(Pos(l, (i - 0.5) / M));
        int n = Math.Max(1, (int)Math.Round(c[M]));
        l.Nodes = Enumerable.Range(0, n + 1).Select(k =>
        {
            // Node k sits where c reaches k/n of the total, found by linear interpolation inside
            // the first cell with c ≥ s. With constant h, c is linear and the nodes are even; Min
            // keeps the last at 1.
            double s = c[M] * k / n;
            int i = Math.Clamp(Array.FindIndex(c, x => x >= s), 1, M);
            return Math.Min(1, (i - 1 + (s - c[i - 1]) / (c[i] - c[i - 1])) / M);
        }).ToList();
    }

    public void RemoveNodesOnLine(int no) => Lns[no - 1].Nodes.Clear();
    public void RemoveAllNodesOnLines() => Lns.ForEach(l => l.Nodes.Clear());
    public int GetNumNodesOnLine(int no) => Lns[no - 1].Nodes.Count;

    /// <summary>
    /// Lines with no nodes add nothing to the interval total.
    /// </summary>
    static bool Odd(List<(Line L, bool Rev)> lp) => lp.Sum(e => Math.Max(0, e.L.Nodes.Count - 1)) % 2 == 1;

    // Odd loops get an interval more on their longest free line, unshared first; returns the loops left odd.
    public int AutoEvenNodesAdjust(int dno)
    {
        foreach (var lp in D(dno).Loops.Where(Odd))
        {
            // Prefers lines in the fewest domains, then the longest, so a change reaches as few
            // other loops as possible.
            var l = lp.Select(e => e.L).Where(l => !l.Fixed).OrderBy(l => Dms.Count(d => LinesOf(d).Contains(l))).ThenByDescending(Len).FirstOrDefault();
            // Re-meshes evenly with one more interval, dropping any grading the line had.
            if (l != null) MeshALine(Lns.IndexOf(l) + 1, Math.Max(1, l.Nodes.Count - 1) + 1, 1);
        }
        return D(dno).Loops.Count(Odd);
    }

    public int AutoEvenNodesAdjust()
    {
        for (int d = 1; d <= Dms.Count; d++) AutoEvenNodesAdjust(d);
        // Counts the loops still odd in all domains after each domain is adjusted.
        return Dms.Sum(d => d.Loops.Count(Odd));
    }

    public void SetInternalMeshsize(double size) => InnerSize = size;
    public void SetMeshSize(double size) => MeshSize = size;

    // A line's nodes, its ends exact.
    List<V2> LineNodes(Line l, bool rev)
    {
        var p = l.Nodes.Select(r => Pos(l, r)).ToList();
        // Open lines take their end points' exact coordinates, so neighbouring lines share
        // identical end nodes.
        if (l.Beg != null) { p[0] = l.Beg.V; p[^1] = l.End.V; }
        if (rev) p.Reverse();
        return p;
    }

    // Points and lines inside that the domain doesn't use become fixed nodes and chains.
    public int MeshDomain(int dno, int place, bool quads, Func<V2, double> h, int nx = 0, int ny = 0, Action<int, int> progress = null)
    {
        var d = D(dno);
        var own = LinesOf(d);
        foreach (var l in own) if (l.Nodes.Count == 0) MeshLineBy(Lns.IndexOf(l) + 1, h);
        // Each line's last node is dropped because the next line starts there.
        var loops = d.Loops.Select(lp => lp.SelectMany(e => LineNodes(e.L, e.Rev).SkipLast(1)).ToList()).ToList();
        // Even-odd rule over all loops: inside the outer loop and outside the holes.
        bool In(V2 p) => loops.Count(x => Geo.Inside(x, p)) % 2 == 1;
        // Points that define no line become fixed nodes.
        var pts = Pts.Where(p => !Lns.Any(l => l.P.Contains(p)) && In(p.V)).Select(p => p.V).ToList();
        // Other meshed lines whose midpoint lies inside become fixed chains.
        var chains = Lns.Where(l => !own.Contains(l) && l.Nodes.Count > 1 && In(Pos(l, 0.5))).Select(l => LineNodes(l, false)).ToList();
        // Returns 1 when Run gives null or no elements.
        d.Msh = Mesher.Run(loops, pts, chains, h, place, quads, nx, ny, progress) ?? new Mesh();
        return d.Msh.E.Count > 0 ? 0 : 1;
    }

    // alg 0 paving, 1 Delaunay, 2 front; unset sizes fall back to each other, then to the boundary (lines: a fortieth).
    public int GenMeshInDomain(int dno, int alg)
    {
        var ls = LinesOf(D(dno));
        // With no sizes set, the boundary size is a fortieth of the perimeter. Example: a
        // perimeter of 80 gives 2.
        double per = ls.Sum(Len), hs = MeshSize > 0 ? MeshSize : InnerSize > 0 ? InnerSize : per / 40;
        foreach (var l in ls) if (l.Nodes.Count == 0) MeshLineBy(Lns.IndexOf(l) + 1, _ => hs);
        // The last fallback is the mean boundary interval. Example: perimeter 80 over 40 intervals
        // gives 2.
        double hi = InnerSize > 0 ? InnerSize : MeshSize > 0 ? MeshSize : per / ls.Sum(l => l.Nodes.Count - 1);
        // alg 1 uses place 0, the others place 1; only alg 0 asks for quads.
        return MeshDomain(dno, alg == 1 ? 0 : 1, alg == 0, _ => hi);
    }

    public int GenMeshAllDomains(int alg) => Enumerable.Range(1, Dms.Count).Count(d => GenMeshInDomain(d, alg) != 0);

    public int GetNumOfNodes(int dno = 0) => M(dno).N.Count;
    public int GetNumOfElements(int dno = 0) => M(dno).E.Count;

    // Shared lines' nodes are equal in both meshes.
    public void MergeMeshes()
    {
        Whole = new Mesh();
        var at = new Dictionary<(double, double), int>();
        for (int d = 0; d < Dms.Count; d++)
        {
            var m = Dms[d].Msh;
            // Mesher.At maps each node into Whole through at, so equal nodes on shared lines
            // become one node.
            var map = m.N.Select(p => Mesher.At(Whole.N, at, p)).ToArray();
            Whole.E.AddRange(m.E.Select(e => e.Select(n => map[n]).ToArray()));
            // Dom records each element's 1-based domain, parallel to E.
            Whole.Dom.AddRange(m.E.Select(_ => d + 1));
        }
    }

    List<V2> Corners(int dno, int eno) => MeshOps.Corners(M(dno), M(dno).E[eno]);

    public void GetElementCentroid(int dno, int eno, out double cx, out double cy)
    {
        var p = Corners(dno, eno);
        V2 s = new();
        // Polygon centroid: the sum of (p_i + p_{i+1})·cross(p_i, p_{i+1}) over 6·area. A repeated
        // corner adds a zero term.
        for (int i = 0; i < p.Count; i++) s += (p[i] + p[(i + 1) % p.Count]) * V2.Cross(p[i], p[(i + 1) % p.Count]);
        s *= 1 / (6 * Geo.Area(p));
        (cx, cy) = (s.X, s.Y);
    }

    public void GetElementCentroid(int eno, out double cx, out double cy) => GetElementCentroid(0, eno, out cx, out cy);
    public double GetElementArea(int dno, int eno) => Geo.Area(Corners(dno, eno));
    public double GetElementArea(int eno) => GetElementArea(0, eno);

    // Corners keep their numbers, mid-side nodes follow; a triangle's n3n4 mid-node is n3.
    (List<V2> n, List<int[]> e) Mesh8(Mesh m)
    {
        var n = m.N.ToList();
        var mids = new Dictionary<(int, int), int>();
        // Side k joins corners k and k+1; mids shares a side's mid-node between elements, and a
        // collapsed side reuses the corner. Each element gets 4 corners, then 4 mid ids.
        var e = m.E.Select(el => el.Concat(el.Select((a, k) => a == el[(k + 1) % 4] ? a : Mesher.Mid(n, mids, a, el[(k + 1) % 4]))).ToArray()).ToList();
        return (n, e);
    }

    static double[] Xy(List<V2> n) => n.SelectMany(p => new[] { p.X, p.Y }).ToArray();
    public int GetNumOfNodes8() => Mesh8(Whole).n.Count;
    public (double[] nodes, int[] elements) Get8NodeMesh() => (Xy(Mesh8(Whole).n), Mesh8(Whole).e.SelectMany(x => x).ToArray());
    public double[] GetMeshNodes(int dno = 0) => Xy(M(dno).N);
    public int[] GetMeshElements(int dno) => M(dno).E.SelectMany(e => e).ToArray();
    /// <summary>
    /// Elements beyond Dom, as after ImportMshFile or SetMesh, get domain 0.
    /// </summary>
    public (int[] elements, int[] domains) GetMeshElements() => (GetMeshElements(0), Whole.E.Select((e, i) => i < Whole.Dom.Count ? Whole.Dom[i] : 0).ToArray());

    // Inner size: the mean boundary spacing.
    public int GenMeshByBoundaryNodes(int nloops, int[] counts, double[] xy, int alg)
    {
        var p = xy.Chunk(2).Select(c => new V2(c[0], c[1])).ToList();
        // Loop i takes the next counts[i] points after the earlier loops.
        var loops = counts.Select((n, i) => p.Skip(counts.Take(i).Sum()).Take(n).ToList()).ToList();
        // Includes each loop's closing edge in the perimeter.
        double h = loops.Sum(l => l.Select((q, j) => V2.Dist(q, l[(j + 1) % l.Count])).Sum()) / p.Count;
        var m = Mesher.Run(loops, new(), new(), _ => h, alg == 1 ? 0 : 1, alg == 0);
        // On failure the previous Whole stays.
        Whole = m ?? Whole;
        return m == null ? 1 : 0;
    }

    public void SetMesh(int numnp, double[] xy, int numel, int[] elements) =>
        Whole = new Mesh { N = xy.Chunk(2).Take(numnp).Select(p => new V2(p[0], p[1])).ToList(), E = elements.Chunk(4).Take(numel).ToList() };
}
