using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace automesh2dcs;

// Domains: finding, adding, copying, moving, removing and measuring them.
public partial class MeshModel
{
    Domain D(int dno) => Dms[dno - 1];
    static HashSet<Line> LinesOf(Domain d) => d.Loops.SelectMany(lp => lp.Select(e => e.L)).ToHashSet();

    // Every line reachable from Lns, with the lines sptlines and composite curves are made of.
    HashSet<Line> All()
    {
        var s = new HashSet<Line>();
        void Add(Line l) { if (l != null && s.Add(l)) { Add(l.Base); l.Parts?.ForEach(e => Add(e.L)); } }
        Lns.ForEach(Add);
        return s;
    }

    public void MoveToCentroid()
    {
        GetCentroid(out double cx, out double cy);
        foreach (var p in Pts) { p.X -= cx; p.Y -= cy; }
        foreach (var l in All().Where(l => l.V != null)) for (int i = 0; i < l.V.Count; i++) l.V[i] -= new V2(cx, cy);
    }

    int SetDms(IEnumerable<Domain> f) { var l = f.ToList(); Dms.Clear(); Dms.AddRange(l); return l.Count; }

    public int AutoDefineDomains(bool split) => SetDms(Faces(split ? Cut(Lns.ToList()) : Lns.ToList()));
    public void AutoDefineDomainsByLayer() => SetDms(Lns.Select(l => l.Layer).Distinct().ToList().SelectMany(k => Faces(Cut(Lns.Where(l => l.Layer == k).ToList()))));

    Pnt EndAt(Line l, double r) => l.Closed ? null : r * Len(l) < Eps ? l.Beg : (1 - r) * Len(l) < Eps ? l.End : null;

    // Cuts the lines at their crossings into sptlines (in Lns in place of the line); returns the lines so made.
    List<Line> Cut(List<Line> ls)
    {
        var cuts = ls.ToDictionary(l => l, l => new List<(double r, Pnt p)>());
        for (int i = 0; i < ls.Count; i++)
            for (int j = i + 1; j < ls.Count; j++)
                foreach (var (ra, rb) in Crossings(ls[i], ls[j]))
                {
                    Pnt ea = EndAt(ls[i], ra), eb = EndAt(ls[j], rb);
                    if (ea != null && eb != null) continue;
                    V2 x = Pos(ls[i], ra);
                    var p = ea ?? eb ?? PointAt(x.X, x.Y);
                    if (ea == null) cuts[ls[i]].Add((ra, p));
                    if (eb == null) cuts[ls[j]].Add((rb, p));
                }
        var res = new List<Line>();
        foreach (var l in ls)
        {
            if (cuts[l].Count == 0) { res.Add(l); continue; }
            V2 s = Pos(l, 0);
            Pnt p0 = l.Closed ? PointAt(s.X, s.Y) : l.Beg, p1 = l.Closed ? p0 : l.End;
            var b = cuts[l].OrderBy(c => c.r).Prepend((0, p0)).Append((1, p1)).ToList();
            double len = Len(l);
            var pcs = new List<Line>();
            for (int k = 1; k < b.Count; k++)
                if ((b[k].r - b[k - 1].r) * len > Eps)
                    pcs.Add(new Line { Type = 7, Base = l, Layer = l.Layer, D = new[] { b[k - 1].r, b[k].r }, P = new[] { b[k - 1].p, b[k].p } });
            int at = Lns.IndexOf(l);
            Lns.RemoveAt(at);
            Lns.InsertRange(at, pcs);
            res.AddRange(pcs);
        }
        return res;
    }

    List<V2> Ch((Line L, bool Rev) e) { var c = Chords(e.L); if (e.Rev) c.Reverse(); return c; }

    // Bounded faces of the line graph (lines with a free end left out) with the outer sides of the components inside them as holes.
    List<Domain> Faces(List<Line> ls)
    {
        for (int n = -1; n != ls.Count;)
        {
            n = ls.Count;
            var deg = ls.Where(l => !l.Closed).SelectMany(l => new[] { l.Beg, l.End }).GroupBy(p => p).ToDictionary(g => g.Key, g => g.Count());
            ls = ls.Where(l => l.Closed || deg[l.Beg] > 1 && deg[l.End] > 1).ToList();
        }
        var hs = ls.SelectMany(l => new[] { (L: l, Rev: false), (L: l, Rev: true) }).ToList();
        var outs = hs.Where(h => !h.L.Closed).GroupBy(h => h.Rev ? h.L.End : h.L.Beg)
            .ToDictionary(g => g.Key, g => g.OrderBy(h => { var c = Ch(h); return Math.Atan2(c[1].Y - c[0].Y, c[1].X - c[0].X); }).ToList());
        var seen = new HashSet<(Line, bool)>();
        var fs = new List<List<(Line L, bool Rev)>>();
        foreach (var h0 in hs)
        {
            var f = new List<(Line L, bool Rev)>();
            for (var h = h0; seen.Add(h);)
            {
                f.Add(h);
                if (h.L.Closed) break;
                var o = outs[h.Rev ? h.L.Beg : h.L.End];
                h = o[(o.IndexOf((h.L, !h.Rev)) + o.Count - 1) % o.Count];
            }
            if (f.Count > 0) fs.Add(f);
        }
        var ps = fs.Select(LoopPoly).ToList();
        var a = ps.Select(p => Geo.Area(p)).ToList();
        var ds = fs.Select(f => new Domain { Loops = { f } }).ToList();
        for (int j = 0; j < fs.Count; j++)
        {
            if (a[j] >= 0) continue;
            int o = Enumerable.Range(0, fs.Count).Where(i => a[i] > -a[j] * (1 + 1e-9) && Geo.Inside(ps[i], ps[j][0])).OrderBy(i => a[i]).DefaultIfEmpty(-1).First();
            if (o >= 0) ds[o].Loops.Add(fs[j]);
        }
        return ds.Where((d, i) => a[i] > 0).ToList();
    }

    // A point just inside the domain, beside the first chord of its outer loop.
    V2 InPt(Domain d) { var p = LoopPoly(d.Loops[0]); V2 e = p[1] - p[0]; return p[0] + e * 0.5 + new V2(-e.Y, e.X) * 1e-6; }

    public void RemoveInnerDomains()
    {
        var inner = Dms.Where(d => Dms.Any(e => e != d && e.Loops.Skip(1).Any(h => Geo.Inside(LoopPoly(h), InPt(d))))).ToList();
        Dms.RemoveAll(inner.Contains);
    }

    public int CheckCoincidentDomains()
    {
        int n = Dms.Count;
        for (int i = Dms.Count - 1; i > 0; i--)
            if (Dms.Take(i).Any(d => LinesOf(d).SetEquals(LinesOf(Dms[i])))) Dms.RemoveAt(i);
        return n - Dms.Count;
    }

    public int AddADomain()
    {
        var used = Dms.SelectMany(LinesOf).ToHashSet();
        var f = Enumerable.Range(1, Lns.Count).Where(i => !used.Contains(Lns[i - 1])).ToArray();
        return f.Length == 0 ? 0 : AddADomain(f.Length, f);
    }

    public int AddADomain(string pntfile)
    {
        try
        {
            double N(string s) => double.Parse(s, CultureInfo.InvariantCulture);
            var r = File.ReadAllLines(pntfile).Where(s => s.Trim() != "").ToList();
            var p = r.Skip(1).Take(int.Parse(r[0])).Select(s => s.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Select(t => AddAPoint(N(t[1]), N(t[2]), 0, 0)).ToList();
            if (p[0] == p[^1]) p.RemoveAt(p.Count - 1);
            var ls = p.Select((q, i) => AddAStLine(q, p[(i + 1) % p.Count], 1)).ToArray();
            return AddADomain(ls.Length, ls);
        }
        catch (Exception) { return 0; }
    }

    // Copies of src's points and lines (m maps each original to its copy); a line of src.Lns joins Lns, with its layer's name.
    Pnt CP(Pnt p, Dictionary<object, object> m) => p == null ? null : (Pnt)(m.TryGetValue(p, out var q) ? q : m[p] = NewPoint(p.X, p.Y, p.Size, p.Type));

    Line CL(Line l, Dictionary<object, object> m, MeshModel src)
    {
        if (l == null) return null;
        if (m.TryGetValue(l, out var q)) return (Line)q;
        var c = new Line { Type = l.Type, Layer = l.Layer, P = l.P.Select(p => CP(p, m)).ToArray(), D = l.D?.ToArray(), V = l.V?.ToList(), Nodes = l.Nodes.ToList(), Fixed = l.Fixed };
        m[l] = c;
        c.Base = CL(l.Base, m, src);
        c.Parts = l.Parts?.Select(e => (CL(e.L, m, src), e.Rev)).ToList();
        if (src.Lns.Contains(l)) Lns.Add(c);
        if (src.LayerNames.TryGetValue(l.Layer, out var s)) LayerNames.TryAdd(l.Layer, s);
        return c;
    }

    Domain CD(Domain d, Dictionary<object, object> m, MeshModel src) => new Domain
    {
        Loops = d.Loops.Select(lp => lp.Select(e => (CL(e.L, m, src), e.Rev)).ToList()).ToList(),
        Name = d.Name, Type = d.Type, VType = d.VType?.Select(v => v.ToList()).ToList()
    };

    public void AddDomainsFrom(MeshModel amg) { var m = new Dictionary<object, object>(); Dms.AddRange(amg.Dms.Select(d => CD(d, m, amg)).ToList()); }

    public void MoveLayerTo(string layer, MeshModel amg) =>
        Lns.Select(l => l.Layer).Distinct().Where(k => LayerNames.GetValueOrDefault(k, k.ToString()) == layer).ToList().ForEach(k => MoveLayerTo(k, amg));

    // Domains using a moved line leave this object; those made only of moved lines go to amg.
    public void MoveLayerTo(int ilayer, MeshModel amg)
    {
        var ls = Lns.Where(l => l.Layer == ilayer).ToHashSet();
        var m = new Dictionary<object, object>();
        foreach (var l in Lns.Where(ls.Contains)) amg.CL(l, m, this);
        amg.Dms.AddRange(Dms.Where(d => LinesOf(d).IsSubsetOf(ls)).Select(d => amg.CD(d, m, this)).ToList());
        Dms.RemoveAll(d => LinesOf(d).Overlaps(ls));
        Lns.RemoveAll(ls.Contains);
        var used = All().SelectMany(l => l.P).ToHashSet();
        Pts.RemoveAll(p => m.ContainsKey(p) && !used.Contains(p));
    }

    public int GetNumOfLoopInDomain(int dno) => D(dno).Loops.Count;
    public void RemoveADomain(int dno) => Dms.RemoveAt(dno - 1);
    public int GetNumOfDomains() => Dms.Count;
    public void RemoveAllDomains() => Dms.Clear();
    public void SetDomainType(int dno, int type) => D(dno).Type = type;
    public int GetDomainType(int dno) => D(dno).Type;
    public void SetDomainName(int dno, string name) => D(dno).Name = name;
    public string GetDomainName(int dno) => D(dno).Name;
    public bool isSimplyPolygon(int dno) => D(dno).Loops.Count == 1 && D(dno).Loops[0].All(e => e.L.Type == 1);
    // Corners where two lines meet (a closed line alone has none).
    public int GetVertexNum(int dno) => D(dno).Loops.Sum(lp => lp.Count(e => !e.L.Closed));

    // Interior angles (degrees) at the start corners of a loop's entries; the domain lies left of each of its loops.
    List<double> Angles(List<(Line L, bool Rev)> lp) => lp.Select((e, i) =>
    {
        List<V2> a = Ch(lp[(i + lp.Count - 1) % lp.Count]), b = Ch(e);
        V2 u = a[^1] - a[^2], v = b[1] - b[0];
        return 180 - Math.Atan2(V2.Cross(u, v), V2.Dot(u, v)) * 180 / Math.PI;
    }).ToList();

    // Type t holds angles from 135 - 90t to 225 - 90t.
    static int VT(double a) => Math.Clamp((int)Math.Ceiling((135 - a) / 90), -2, 1);

    public void AutoCalVertexType(int dno) => D(dno).VType = D(dno).Loops.Select(lp => Angles(lp).Select(VT).ToList()).ToList();

    public int CheckVertexType(int dno)
    {
        if (D(dno).VType == null) AutoCalVertexType(dno);
        return D(dno).VType.Select((t, i) => Math.Abs(t.Sum() - (i == 0 ? 4 : -4))).Sum();
    }

    public int AutoAdjustVertexType(int dno)
    {
        AutoCalVertexType(dno);
        var d = D(dno);
        for (int k = 0; k < d.Loops.Count; k++)
        {
            var an = Angles(d.Loops[k]);
            var t = d.VType[k];
            var moved = new HashSet<int>();
            for (int s; (s = Math.Sign((k == 0 ? 4 : -4) - t.Sum())) != 0;)
            {
                int i = Enumerable.Range(0, t.Count).Where(j => !moved.Contains(j) && t[j] + s is >= -2 and <= 1)
                    .OrderBy(j => s > 0 ? an[j] - 135 + 90 * t[j] : 225 - 90 * t[j] - an[j]).DefaultIfEmpty(-1).First();
                if (i < 0) break;
                t[i] += s;
                moved.Add(i);
            }
        }
        return CheckVertexType(dno);
    }

    public int DomainIsOutmost(int dno) => Dms.Any(e => e != D(dno) && Geo.Inside(LoopPoly(e.Loops[0]), InPt(D(dno)))) ? 0 : 1;
    public int DomainHasLine(int dno, int lno) => LinesOf(D(dno)).Contains(Lns[lno - 1]) ? 1 : 0;
    public int GetDomainLnsArraySize(int dno) => D(dno).Loops.Sum(lp => lp.Count);

    // Signed area and centroid of loops (holes, clockwise, count negative).
    double Cen(IEnumerable<List<(Line L, bool Rev)>> loops, out double cx, out double cy)
    {
        double a = 0, x = 0, y = 0;
        foreach (var p in loops.Select(LoopPoly))
            for (int i = 0; i < p.Count; i++)
            {
                V2 u = p[i], v = p[(i + 1) % p.Count];
                double c = V2.Cross(u, v);
                a += c / 2; x += (u.X + v.X) * c / 6; y += (u.Y + v.Y) * c / 6;
            }
        cx = a == 0 ? 0 : x / a; cy = a == 0 ? 0 : y / a;
        return a;
    }

    public double GetDomainArea(int dno) => Cen(D(dno).Loops, out _, out _);
    public double GetDomainPerimeter(int dno) => D(dno).Loops.Sum(lp => lp.Sum(e => Len(e.L)));
    public double GetDomainOutPerimeter(int dno) => D(dno).Loops[0].Sum(e => Len(e.L));
    public double GetDomainApprThickness(int dno) => 2 * GetDomainArea(dno) / GetDomainPerimeter(dno);

    public void GetDomainCentroid(int dno, out double cx, out double cy) => Cen(D(dno).Loops, out cx, out cy);
    public void GetCentroid(out double cx, out double cy) => Cen(Dms.SelectMany(d => d.Loops), out cx, out cy);

    public int NumOfRightAngleInDomain(int dno, double tol) => D(dno).Loops.Sum(lp => Angles(lp).Count(a => Math.Abs(a - 90) <= tol));
    public int NumOfFlatAngleInDomain(int dno, double tol) => D(dno).Loops.Sum(lp => Angles(lp).Count(a => Math.Abs(a - 180) <= tol));
    // Distinct lines (GetDomainLnsArraySize counts the entries).
    public int NumOfLinesInDomain(int dno) => LinesOf(D(dno)).Count;

    public int IsPointInDomain(double x, double y, int dno)
    {
        var q = new V2(x, y);
        var ps = D(dno).Loops.Select(LoopPoly).ToList();
        bool on = ps.Any(p => p.Where((a, i) => Geo.SegDist(q, a, p[(i + 1) % p.Count]) < Eps).Any());
        return on || Geo.Inside(ps[0], q) && !ps.Skip(1).Any(p => Geo.Inside(p, q)) ? 1 : 0;
    }
}
