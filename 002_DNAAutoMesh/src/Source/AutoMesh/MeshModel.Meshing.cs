using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace automesh2dcs;

// Line and domain meshing, the whole mesh and .msh files.
public partial class MeshModel
{
    public double MeshSize, InnerSize;

    public int ImportMshFile(string mshfile)
    {
        try
        {
            var w = File.ReadAllText(mshfile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            int p = 0;
            List<double[]> Rows(int cols) => Enumerable.Range(0, (int)w[p++]).Select(_ => w[p..(p += cols)][1..]).ToList();
            var m = new Mesh { N = Rows(3).Select(r => new V2(r[0], r[1])).ToList(), E = Rows(5).Select(r => r.Select(x => (int)x).ToArray()).ToList() };
            if (p < w.Length) m.B = Rows((w.Length - p - 1) / (int)w[p]).Select(r => r.Select(x => (int)x).ToArray()).ToList();
            Whole = m;
            return 0;
        }
        catch { return 1; }
    }

    static int SaveMsh(Mesh m, string f)
    {
        static string Block<T>(List<T> l, Func<T, string> s) => l.Count + "\n" + string.Concat(l.Select((x, i) => $"{i + 1} {s(x)}\n"));
        try { File.WriteAllText(f, Block(m.N, p => FormattableString.Invariant($"{p.X} {p.Y}")) + Block(m.E, e => string.Join(" ", e)) + (m.B.Count > 0 ? Block(m.B, b => string.Join(" ", b)) : "")); }
        catch { return 1; }
        return 0;
    }

    public int SaveMshToFile(int dno, string mshfile) => SaveMsh(Dms[dno - 1].Msh, mshfile);
    public int SaveMshToFile(string mshfile) => SaveMsh(Whole, mshfile);

    public void RemoveAll()
    {
        Pts.Clear(); Lns.Clear(); Dms.Clear(); LayerNames.Clear();
        Whole = new Mesh();
    }

    public void RemoveMesh(int dno) => Dms[dno - 1].Msh = new Mesh();
    public void RemoveMesh()
    {
        Whole = new Mesh();
        foreach (var d in Dms) d.Msh = new Mesh();
    }
    public bool GetFixedOption(int no) => Lns[no - 1].Fixed;
    public void SetFixedOption(int no, bool bfixed) => Lns[no - 1].Fixed = bfixed;

    public void MeshALine(int no, int ninterval, double ratio)
    {
        double s = 0, d = 1;
        var r = new List<double> { 0 };
        for (int i = 0; i < ninterval; i++, d *= ratio) r.Add(s += d);
        Lns[no - 1].Nodes = r.Select(x => x / s).ToList();
    }

    public void MeshALine(int no, double size, bool bEven)
    {
        var l = Lns[no - 1];
        int n = Math.Max(1, (int)Math.Round(Len(l) / size));
        if (l.Type != 5) MeshALine(no, bEven ? n + n % 2 : n, 1);
        else if ((l.Nodes = PolylineNodes(l, size)).Count % 2 == 0 && bEven)
        {
            int i = Enumerable.Range(1, l.Nodes.Count - 1).MaxBy(i => l.Nodes[i] - l.Nodes[i - 1]);
            l.Nodes.Insert(i, (l.Nodes[i] + l.Nodes[i - 1]) / 2);
        }
    }

    public void MeshAllLines(double size, bool bEven)
    {
        for (int i = 0; i < Lns.Count; i++) if (!Lns[i].Fixed) MeshALine(i + 1, size, bEven);
    }

    // Nodes spaced by the size function h.
    public void MeshLineBy(int no, Func<V2, double> h)
    {
        const int M = 200;
        var l = Lns[no - 1];
        double len = Len(l);
        var c = new double[M + 1];
        for (int i = 1; i <= M; i++) c[i] = c[i - 1] + len / M / h(Pos(l, (i - 0.5) / M));
        int n = Math.Max(1, (int)Math.Round(c[M]));
        l.Nodes = Enumerable.Range(0, n + 1).Select(k =>
        {
            double s = c[M] * k / n;
            int i = Math.Clamp(Array.FindIndex(c, x => x >= s), 1, M);
            return Math.Min(1, (i - 1 + (s - c[i - 1]) / (c[i] - c[i - 1])) / M);
        }).ToList();
    }

    public void RemoveNodesOnLine(int no) => Lns[no - 1].Nodes.Clear();
    public void RemoveAllNodesOnLines() => Lns.ForEach(l => l.Nodes.Clear());
    public int GetNumNodesOnLine(int no) => Lns[no - 1].Nodes.Count;

    static bool Odd(List<(Line L, bool Rev)> lp) => lp.Sum(e => Math.Max(0, e.L.Nodes.Count - 1)) % 2 == 1;

    // An odd loop gets one more interval, evenly spaced, on its longest free line, one used by no other domain first; returns the loops left odd.
    public int AutoEvenNodesAdjust(int dno)
    {
        foreach (var lp in Dms[dno - 1].Loops.Where(Odd))
        {
            var l = lp.Select(e => e.L).Where(l => !l.Fixed).OrderBy(l => Dms.Count(d => d.Loops.Any(x => x.Any(e => e.L == l)))).ThenByDescending(Len).FirstOrDefault();
            if (l != null) MeshALine(Lns.IndexOf(l) + 1, Math.Max(1, l.Nodes.Count - 1) + 1, 1);
        }
        return Dms[dno - 1].Loops.Count(Odd);
    }

    public int AutoEvenNodesAdjust()
    {
        for (int d = 1; d <= Dms.Count; d++) AutoEvenNodesAdjust(d);
        return Dms.Sum(d => d.Loops.Count(Odd));
    }

    public void SetInternalMeshsize(double size) => InnerSize = size;
    public void SetMeshSize(double size) => MeshSize = size;

    // A line's nodes as points, its end points exact.
    List<V2> LineNodes(Line l, bool rev)
    {
        var p = l.Nodes.Select(r => Pos(l, r)).ToList();
        if (l.Beg != null) { p[0] = l.Beg.V; p[^1] = l.End.V; }
        if (rev) p.Reverse();
        return p;
    }

    public int MeshDomain(int dno, int place, bool quads, Func<V2, double> h, int nx = 0, int ny = 0, Action<int, int> progress = null)
    {
        var d = Dms[dno - 1];
        var own = d.Loops.SelectMany(x => x).Select(e => e.L).ToHashSet();
        foreach (var l in own) if (l.Nodes.Count == 0) MeshLineBy(Lns.IndexOf(l) + 1, h);
        var loops = d.Loops.Select(lp => lp.SelectMany(e => LineNodes(e.L, e.Rev).SkipLast(1)).ToList()).ToList();
        bool In(V2 p) => Geo.Inside(loops[0], p) && !loops.Skip(1).Any(x => Geo.Inside(x, p));
        var pts = Pts.Where(p => !Lns.Any(l => l.P.Contains(p)) && In(p.V)).Select(p => p.V).ToList();
        var chains = Lns.Where(l => !own.Contains(l) && l.Nodes.Count > 1 && In(Pos(l, 0.5))).Select(l => LineNodes(l, false)).ToList();
        var m = Mesher.Run(loops, pts, chains, h, place, quads, true, nx, ny, progress);
        if (m == null || m.E.Count == 0) return 1;
        d.Msh = m;
        return 0;
    }

    // alg 0 paving (advancing front, quads), 1 Delaunay, 2 advancing front; lines without nodes get them at the mesh size, the inside the
    // internal size; unset sizes fall back to each other, then to the boundary spacing (a fortieth of the boundary for lines).
    public int GenMeshInDomain(int dno, int alg)
    {
        var ls = Dms[dno - 1].Loops.SelectMany(x => x).Select(e => e.L).ToList();
        double per = ls.Sum(Len), hs = MeshSize > 0 ? MeshSize : InnerSize > 0 ? InnerSize : per / 40;
        foreach (var l in ls) if (l.Nodes.Count == 0) MeshLineBy(Lns.IndexOf(l) + 1, _ => hs);
        double hi = InnerSize > 0 ? InnerSize : MeshSize > 0 ? MeshSize : per / ls.Sum(l => l.Nodes.Count - 1);
        return MeshDomain(dno, alg == 1 ? 0 : 1, alg == 0, _ => hi);
    }

    public int GenMeshAllDomains(int alg) => Enumerable.Range(1, Dms.Count).Count(d => GenMeshInDomain(d, alg) != 0);

    public int GetNumOfNodes() => Whole.N.Count;
    public int GetNumOfNodes(int dno) => Dms[dno - 1].Msh.N.Count;
    public int GetNumOfElements() => Whole.E.Count;
    public int GetNumOfElements(int dno) => Dms[dno - 1].Msh.E.Count;

    public void MergeMeshes()
    {
        Whole = new Mesh();
        var at = new Dictionary<(long, long), int>();
        int Join(V2 p)
        {
            long x = (long)Math.Floor(p.X / Eps), y = (long)Math.Floor(p.Y / Eps);
            for (long i = x - 1; i <= x + 1; i++)
                for (long j = y - 1; j <= y + 1; j++)
                    if (at.TryGetValue((i, j), out int k) && V2.Dist(Whole.N[k], p) < Eps) return k;
            Whole.N.Add(p);
            return at[(x, y)] = Whole.N.Count - 1;
        }
        for (int d = 0; d < Dms.Count; d++)
        {
            var m = Dms[d].Msh;
            var map = m.N.Select(Join).ToArray();
            Whole.E.AddRange(m.E.Select(e => e.Select(n => map[n]).ToArray()));
            Whole.Dom.AddRange(m.E.Select(_ => d + 1));
        }
    }

    static List<V2> Corners(Mesh m, int eno) => m.E[eno].Distinct().Select(n => m.N[n]).ToList();

    static void Centroid(Mesh m, int eno, out double cx, out double cy)
    {
        var p = Corners(m, eno);
        V2 s = new();
        for (int i = 0; i < p.Count; i++) s += (p[i] + p[(i + 1) % p.Count]) * V2.Cross(p[i], p[(i + 1) % p.Count]);
        s *= 1 / (6 * Geo.Area(p));
        (cx, cy) = (s.X, s.Y);
    }

    public void GetElementCentroid(int dno, int eno, out double cx, out double cy) => Centroid(Dms[dno - 1].Msh, eno, out cx, out cy);
    public void GetElementCentroid(int eno, out double cx, out double cy) => Centroid(Whole, eno, out cx, out cy);
    public double GetElementArea(int dno, int eno) => Geo.Area(Corners(Dms[dno - 1].Msh, eno));
    public double GetElementArea(int eno) => Geo.Area(Corners(Whole, eno));

    // Corners keep their numbers; the mid-side nodes follow, a shared side's once; a triangle's zero side n3n4 has n3 as its mid-side node.
    (List<V2> n, List<int[]> e) Mesh8(Mesh m)
    {
        var n = m.N.ToList();
        var mids = new Dictionary<(int, int), int>();
        var e = m.E.Select(el => el.Concat(Enumerable.Range(0, 4).Select(k =>
        {
            int a = el[k], b = el[(k + 1) % 4];
            if (a == b) return a;
            if (!mids.TryGetValue((Math.Min(a, b), Math.Max(a, b)), out int i)) { mids[(Math.Min(a, b), Math.Max(a, b))] = i = n.Count; n.Add((n[a] + n[b]) * 0.5); }
            return i;
        })).ToArray()).ToList();
        return (n, e);
    }

    public int GetNumOfNodes8() => Mesh8(Whole).n.Count;
    public (double[] nodes, int[] elements) Get8NodeMesh()
    {
        var (n, e) = Mesh8(Whole);
        return (n.SelectMany(p => new[] { p.X, p.Y }).ToArray(), e.SelectMany(x => x).ToArray());
    }

    public double[] GetMeshNodes(int dno) => Dms[dno - 1].Msh.N.SelectMany(p => new[] { p.X, p.Y }).ToArray();
    public double[] GetMeshNodes() => Whole.N.SelectMany(p => new[] { p.X, p.Y }).ToArray();
    public int[] GetMeshElements(int dno) => Dms[dno - 1].Msh.E.SelectMany(e => e).ToArray();
    public (int[] elements, int[] domains) GetMeshElements() => (Whole.E.SelectMany(e => e).ToArray(), Whole.E.Select((e, i) => i < Whole.Dom.Count ? Whole.Dom[i] : 0).ToArray());

    // The first loop is the outer boundary, the others holes; the inner size is the mean boundary spacing.
    public int GenMeshByBoundaryNodes(int nloops, int[] counts, double[] xy, int alg)
    {
        var loops = Enumerable.Range(0, nloops).Select(i => Enumerable.Range(counts.Take(i).Sum(), counts[i]).Select(j => new V2(xy[2 * j], xy[2 * j + 1])).ToList()).ToList();
        double h = loops.Sum(l => l.Select((p, j) => V2.Dist(p, l[(j + 1) % l.Count])).Sum()) / counts.Take(nloops).Sum();
        var m = Mesher.Run(loops, new(), new(), _ => h, alg == 1 ? 0 : 1, alg == 0);
        if (m == null) return 1;
        Whole = m;
        return 0;
    }

    public void SetMesh(int numnp, double[] xy, int numel, int[] elements)
    {
        Whole = new Mesh();
        for (int i = 0; i < numnp; i++) Whole.N.Add(new V2(xy[2 * i], xy[2 * i + 1]));
        for (int i = 0; i < numel; i++) Whole.E.Add(elements[(4 * i)..(4 * i + 4)]);
    }
}
