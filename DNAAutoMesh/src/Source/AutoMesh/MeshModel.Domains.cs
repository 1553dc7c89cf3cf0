/*
 * Builds and manages the model's domains. Lines can first be cut at their crossings into sptlines;
 * dangling lines are pruned, and each remaining line is walked in both directions into loops. The
 * sign of a loop's area separates bounded faces from the outlines of groups of lines, and each
 * outline becomes a hole of the smallest face around it. Domain numbers are 1-based positions in
 * Dms, so adding or removing domains renumbers later ones. Other members use these loops to move
 * domains between models, give corners vertex types that must sum to 4 on the outer loop and -4 on
 * each hole, and compute areas, centroids and point containment.
 */
namespace automesh2dcs;

// Domains: finding, adding, copying, moving, removing and measuring them.
public partial class MeshModel
{
    /// <summary>
    /// Domain numbers start at 1; a dno of 0 or beyond Dms.Count throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    Domain D(int dno) => Dms[dno - 1];
    static HashSet<Line> LinesOf(Domain d) => d.Loops.SelectMany(lp => lp.Select(e => e.L)).ToHashSet();
    /// <summary>
    /// Each line is widened by All before its points are gathered, so the set also holds the points
    /// of whatever All reaches from the given lines.
    /// </summary>
    static HashSet<Pnt> PointsOf(IEnumerable<Line> ls) => ls.SelectMany(All).SelectMany(l => l.P).ToHashSet();

    public void MoveToCentroid()
    {
        GetCentroid(out double cx, out double cy);
        // Points are shifted in place, so every line that refers to a point moves with it; only
        // the vertex lists in V need their own pass.
        foreach (var p in Pts) { p.X -= cx; p.Y -= cy; }
        // Distinct keeps a line reached through several entries from being shifted twice; V2 is a
        // struct, so each list entry is rewritten rather than changed in place.
        foreach (var l in Lns.SelectMany(All).Distinct().Where(l => l.V != null)) for (int i = 0; i < l.V.Count; i++) l.V[i] -= new V2(cx, cy);
    }

    int SetDms(IEnumerable<Domain> f)
    {
        Dms.Clear();
        Dms.AddRange(f);
        return Dms.Count;
    }

    /// <summary>
    /// With split, lines are first cut where they cross, so faces can close at intersection points;
    /// without it lines join only at their existing end points.
    /// </summary>
    public int AutoDefineDomains(bool split) => SetDms(Faces(split ? Cut(l => true) : Lns.ToList()));
    /// <summary>
    /// The layer numbers are put in a list first because each Cut inserts and removes lines in Lns,
    /// which would break an enumeration still running over it; lines are cut only against lines of
    /// the same layer.
    /// </summary>
    public void AutoDefineDomainsByLayer() => SetDms(Lns.Select(l => l.Layer).Distinct().ToList().SelectMany(k => Faces(Cut(l => l.Layer == k))));

    Pnt At(V2 x) => PointAt(x.X, x.Y);

    // Cuts the lines f picks where they cross, into sptlines in their place.
    List<Line> Cut(Func<Line, bool> f)
    {
        var ls = Lns.Where(f).ToList();
        var cuts = ls.ToDictionary(l => l, l => new List<(double r, Pnt p)>());
        // Each pair is tested once; a crossing is recorded on both lines, with each line's own
        // parameter, unless it is one of that line's end points (compared by reference).
        for (int i = 0; i < ls.Count; i++)
            for (int j = i + 1; j < ls.Count; j++)
                foreach (var (ra, rb) in Crossings(ls[i], ls[j]))
                {
                    var p = At(Pos(ls[i], ra));
                    if (p != ls[i].Beg && p != ls[i].End) cuts[ls[i]].Add((ra, p));
                    if (p != ls[j].Beg && p != ls[j].End) cuts[ls[j]].Add((rb, p));
                }
        foreach (var l in ls.Where(l => cuts[l].Count > 0))
        {
            // A closed line has no Beg, so its point at parameter 0 serves as both its first and
            // last breakpoint.
            Pnt p0 = l.Beg ?? At(Pos(l, 0));
            var b = cuts[l].OrderBy(c => c.r).Prepend((0, p0)).Append((1, l.End ?? p0)).ToList();
            // Example: cuts at r 0.3 and 0.7 give breakpoints 0, 0.3, 0.7, 1 and three sptlines
            // over [0, 0.3], [0.3, 0.7] and [0.7, 1]; spans shorter than Eps, such as from a
            // crossing found twice, are dropped. The pieces go in at the original's index before
            // it is removed, keeping line order.
            Lns.InsertRange(Lns.IndexOf(l), Enumerable.Range(1, b.Count - 1).Where(k => (b[k].r - b[k - 1].r) * Len(l) > Eps)
                .Select(k => new Line { Type = 7, Base = l, Layer = l.Layer, D = new[] { b[k - 1].r, b[k].r }, P = new[] { b[k - 1].p, b[k].p } }));
            Lns.Remove(l);
        }
        return Lns.Where(f).ToList();
    }

    /// <summary>
    /// Direction leaving the entry's start corner: the first chord, or for a reversed entry the
    /// last chord pointing back.
    /// </summary>
    V2 Out((Line L, bool Rev) e) { var c = Chords(e.L); return e.Rev ? c[^2] - c[^1] : c[1] - c[0]; }

    // Bounded faces (free-ended lines left out), with the components inside them as holes.
    List<Domain> Faces(List<Line> ls)
    {
        // Dangling lines are removed repeatedly until the count stops changing, since dropping one
        // can leave a neighbour with a free end; n starts at -1 so at least one pass runs. An end
        // counts as joined when more than one open line ends there, the line itself included.
        for (int n = -1; n != ls.Count;)
        {
            n = ls.Count;
            var ends = ls.Where(l => !l.Closed).SelectMany(l => new[] { l.Beg, l.End }).ToLookup(p => p);
            ls = ls.Where(l => l.Closed || ends[l.Beg].Count() > 1 && ends[l.End].Count() > 1).ToList();
        }
        var hs = ls.SelectMany(l => new[] { (L: l, Rev: false), (L: l, Rev: true) }).ToList();
        var outs = hs.Where(h => !h.L.Closed).GroupBy(h => h.Rev ? h.L.End : h.L.Beg)
            .ToDictionary(g => g.Key, g => g.OrderBy(h => Math.Atan2(Out(h).Y, Out(h).X)).ToList());
        var seen = new HashSet<(Line, bool)>();
        var fs = new List<List<(Line L, bool Rev)>>();
        // The Where runs lazily, so directed lines already used by an earlier walk are skipped as
        // starting points.
        foreach (var h0 in hs.Where(h => !seen.Contains(h)))
        {
            var f = new List<(Line L, bool Rev)>();
            // On arriving at a point the walk finds the way back along the same line in that
            // point's sorted list and takes the entry just before it, wrapping round; it stops
            // when a directed line repeats. A closed line forms a loop by itself.
            for (var h = h0; seen.Add(h);)
            {
                f.Add(h);
                if (h.L.Closed) break;
                var o = outs[h.Rev ? h.L.Beg : h.L.End];
                h = o[(o.IndexOf((h.L, !h.Rev)) + o.Count - 1) % o.Count];
            }
            fs.Add(f);
        }
        var ps = fs.Select(LoopPoly).ToList();
        var a = ps.Select(Geo.Area).ToList();
        var ds = fs.Select(f => new Domain { Loops = { f } }).ToList();
        // Each negative loop becomes a hole of the smallest positive loop that contains its first
        // vertex and whose area is larger; the 1e-9 margin keeps a face whose area only equals the
        // outline's from taking it. Negative loops with no such face are dropped.
        for (int j = 0; j < fs.Count; j++)
            foreach (int o in Enumerable.Range(0, fs.Count).Where(i => a[j] < 0 && a[i] > -a[j] * (1 + 1e-9) && Geo.Inside(ps[i], ps[j][0])).OrderBy(i => a[i]).Take(1))
                ds[o].Loops.Add(fs[j]);
        return ds.Where((d, i) => a[i] > 0).ToList();
    }

    // A point just inside the outer loop.
    V2 InPt(Domain d) { var p = LoopPoly(d.Loops[0]); V2 e = p[1] - p[0]; return p[0] + e * 0.5 + new V2(-e.Y, e.X) * 1e-6; }

    int Drop(Func<Domain, int, bool> f)
    {
        // Matches are collected before removal so the predicate, which looks at other domains and
        // at indices, sees the full list.
        var x = Dms.Where(f).ToList();
        Dms.RemoveAll(x.Contains);
        return x.Count;
    }

    /// <summary>
    /// A domain is dropped when its inside point lies in a hole of another domain.
    /// </summary>
    public void RemoveInnerDomains() => Drop((d, _) => Dms.Any(e => e != d && e.Loops.Skip(1).Any(h => Geo.Inside(LoopPoly(h), InPt(d)))));
    /// <summary>
    /// Only later copies are dropped; the first domain with a given line set stays.
    /// </summary>
    public int CheckCoincidentDomains() => Drop((d, i) => Dms.Take(i).Any(e => LinesOf(e).SetEquals(LinesOf(d))));

    public int AddADomain()
    {
        var f = Enumerable.Range(1, Lns.Count).Where(i => !Used(Lns[i - 1])).ToArray();
        return f.Length == 0 ? 0 : AddADomain(f.Length, f);
    }

    public int AddADomain(string pntfile)
    {
        try
        {
            // The file holds a count, then three numbers per point, the second and third being x
            // and y. Repeated point numbers are dropped and the points joined in order by straight
            // lines on layer 1, the last back to the first; any failure returns 0.
            var w = File.ReadAllText(pntfile).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(D).ToList();
            var p = Enumerable.Range(0, (int)w[0]).Select(i => AddAPoint(w[3 * i + 2], w[3 * i + 3], 0, 0)).Distinct().ToList();
            var ls = p.Select((q, i) => AddAStLine(q, p[(i + 1) % p.Count], 1)).ToArray();
            return AddADomain(ls.Length, ls);
        }
        catch { return 0; }
    }

    // Takes over src's lines ls, their points and the domains ds (the wrappers dispose src afterwards).
    void Take(MeshModel src, List<Line> ls, IEnumerable<Domain> ds)
    {
        // Only lines listed in src.Lns join Lns; lines reached through All stay referenced by the
        // lines that use them.
        Lns.AddRange(ls.Where(src.Lns.Contains));
        Pts.AddRange(src.Pts.Where(PointsOf(ls).Contains));
        // A line whose layer has a name in src is renumbered to this model's number for that name;
        // unnamed layers keep their number.
        foreach (var l in ls) if (src.LayerNames.TryGetValue(l.Layer, out var s)) l.Layer = LayerNo(s);
        foreach (var d in ds) d.Msh = new Mesh();
        Dms.AddRange(ds);
    }

    public void AddDomainsFrom(MeshModel amg) => Take(amg, amg.Dms.SelectMany(LinesOf).SelectMany(All).Distinct().ToList(), amg.Dms);

    /// <summary>
    /// Layer numbers are listed first because each move removes lines from Lns.
    /// </summary>
    public void MoveLayerTo(string layer, MeshModel amg) =>
        Lns.Select(l => l.Layer).Distinct().Where(k => GetLayerName(k) == layer).ToList().ForEach(k => MoveLayerTo(k, amg));

    // Domains using a moved line leave; those made only of moved lines go to amg.
    public void MoveLayerTo(int ilayer, MeshModel amg)
    {
        var ls = Lns.Where(l => l.Layer == ilayer).ToList();
        // Take must run before the removals below, since it reads this model's Lns and Pts; ls is
        // kept as a list because Take may renumber the lines' layers.
        amg.Take(this, ls, Dms.Where(d => LinesOf(d).IsSubsetOf(ls)).ToList());
        Dms.RemoveAll(d => LinesOf(d).Overlaps(ls));
        Lns.RemoveAll(ls.Contains);
        var used = PointsOf(Lns);
        // A point stays unless amg took it and no remaining line uses it.
        Pts.RemoveAll(p => amg.Pts.Contains(p) && !used.Contains(p));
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
    /// <summary>
    /// Closed lines have no corner, so they add no vertex.
    /// </summary>
    public int GetVertexNum(int dno) => D(dno).Loops.Sum(lp => lp.Count(e => !e.L.Closed));

    V2 Tan(Line l, bool rev) => rev ? Pos(l, 1 - 1e-7) - Pos(l, 1) : Pos(l, 1e-7) - Pos(l, 0);

    // Interior angles (degrees) at the start corners of a loop's entries.
    List<double> Angles(List<(Line L, bool Rev)> lp) => lp.Select((e, i) =>
    {
        // Example: entering eastward and leaving northward on a counter-clockwise loop, u points
        // west and v north, atan2 gives 90 degrees and the interior angle is 90; going straight on
        // gives 180. Results lie in [0, 360).
        var (l, rev) = lp[(i + lp.Count - 1) % lp.Count];
        V2 u = Tan(l, !rev), v = Tan(e.L, e.Rev);
        return 180 - Math.Atan2(V2.Cross(v, u), -V2.Dot(v, u)) * 180 / Math.PI;
    }).ToList();

    // Type t holds angles from 135 - 90t to 225 - 90t.
    static int VT(double a) => Math.Clamp((int)Math.Ceiling((135 - a) / 90), -2, 1);

    public void AutoCalVertexType(int dno) => D(dno).VType = D(dno).Loops.Select(lp => Angles(lp).Select(VT).ToList()).ToList();

    public int CheckVertexType(int dno)
    {
        if (D(dno).VType == null) AutoCalVertexType(dno);
        // Example: a rectangle's four 90 degree corners are type 1 and sum to 4; a rectangular
        // hole has four 270 degree corners of type -1, summing to -4. The result adds each loop's
        // distance from its target, so 0 means all balance.
        return D(dno).VType.Select((t, i) => Math.Abs(t.Sum() - (i == 0 ? 4 : -4))).Sum();
    }

    // As many corners as the sum is off move one step, those nearest their type's bound first.
    public int AutoAdjustVertexType(int dno)
    {
        AutoCalVertexType(dno);
        var d = D(dno);
        for (int k = 0; k < d.Loops.Count; k++)
        {
            var an = Angles(d.Loops[k]);
            var t = d.VType[k];
            int off = (k == 0 ? 4 : -4) - t.Sum(), s = Math.Sign(off);
            // Within its type's range an[j] + 90t[j] - 180 runs from -45 to 45, so sorting it by s
            // puts first the corners closest to the bound they would cross. Corners that would
            // leave -2..1 are left out; if too few remain, the returned check stays above 0.
            var near = Enumerable.Range(0, t.Count).Where(j => t[j] + s is >= -2 and <= 1).OrderBy(j => s * (an[j] + 90 * t[j] - 180));
            // ToList fixes the choice before t changes, as the ordering reads t.
            foreach (int j in near.Take(Math.Abs(off)).ToList()) t[j] += s;
        }
        return CheckVertexType(dno);
    }

    public int DomainIsOutmost(int dno) => Dms.Any(e => e != D(dno) && Geo.Inside(LoopPoly(e.Loops[0]), InPt(D(dno)))) ? 0 : 1;
    public int DomainHasLine(int dno, int lno) => LinesOf(D(dno)).Contains(Lns[lno - 1]) ? 1 : 0;
    public int GetDomainLnsArraySize(int dno) => D(dno).Loops.Sum(lp => lp.Count);

    // Signed area and centroid of loops (holes count negative).
    double Cen(IEnumerable<List<(Line L, bool Rev)>> loops, out double cx, out double cy)
    {
        // Each edge adds its cross product over 2 to the area and its endpoint sum weighted by
        // cross over 6 to the moment; clockwise holes subtract. Example: the unit square gives
        // area 1 and centroid (0.5, 0.5); a zero total gives (0, 0).
        double a = 0;
        var m = new V2();
        foreach (var p in loops.Select(LoopPoly))
            for (int i = 0; i < p.Count; i++)
            {
                V2 u = p[i], v = p[(i + 1) % p.Count];
                a += V2.Cross(u, v) / 2;
                m += (u + v) * (V2.Cross(u, v) / 6);
            }
        (cx, cy) = a == 0 ? (0, 0) : (m.X / a, m.Y / a);
        return a;
    }

    public double GetDomainArea(int dno) => Cen(D(dno).Loops, out _, out _);
    public double GetDomainPerimeter(int dno) => D(dno).Loops.Sum(lp => lp.Sum(e => Len(e.L)));
    public double GetDomainOutPerimeter(int dno) => D(dno).Loops[0].Sum(e => Len(e.L));
    /// <summary>
    /// For a strip of length L and width t this is 2Lt / (2L + 2t), close to t when L is large.
    /// </summary>
    public double GetDomainApprThickness(int dno) => 2 * GetDomainArea(dno) / GetDomainPerimeter(dno);

    public void GetDomainCentroid(int dno, out double cx, out double cy) => Cen(D(dno).Loops, out cx, out cy);
    public void GetCentroid(out double cx, out double cy) => Cen(Loops(), out cx, out cy);

    int Near(int dno, double ang, double tol) => D(dno).Loops.Sum(lp => Angles(lp).Where((a, i) => !lp[i].L.Closed).Count(a => Math.Abs(a - ang) <= tol));
    public int NumOfRightAngleInDomain(int dno, double tol) => Near(dno, 90, tol);
    public int NumOfFlatAngleInDomain(int dno, double tol) => Near(dno, 180, tol);
    public int NumOfLinesInDomain(int dno) => LinesOf(D(dno)).Count;

    public int IsPointInDomain(double x, double y, int dno)
    {
        var q = new V2(x, y);
        var ps = D(dno).Loops.Select(LoopPoly).ToList();
        // A point within Eps of any loop edge counts as inside.
        bool on = ps.Any(p => p.Where((a, i) => Geo.SegDist(q, a, p[(i + 1) % p.Count]) < Eps).Any());
        // holes lie in the outer loop
        return on || ps.Count(p => Geo.Inside(p, q)) == 1 ? 1 : 0;
    }
}
