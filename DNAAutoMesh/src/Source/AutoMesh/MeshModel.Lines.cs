/*
 * Reads and edits points and lines by 1-based number while keeping domain loops consistent.
 * Removing a point removes the lines that use it, and removing a line removes every domain
 * containing it. Merging points rewires every reachable line, including parts and bases. Merging
 * and joining lines rewrite loop entries and flip their direction flags. Geometry comes from Pos,
 * Len and Crossings.
 */
namespace automesh2dcs;

// Points and lines: reading, removing, merging, simplifying, composite curves.
public partial class MeshModel
{
    // A line with the lines it is made of (a sptline's base, a composite curve's parts); All(): every line reachable from Lns.
    static IEnumerable<Line> All(Line l) => new[] { l }.Concat(l.Parts?.SelectMany(q => All(q.L)) ?? []).Concat(l.Base != null ? All(l.Base) : []);
    HashSet<Line> All() => Lns.SelectMany(All).ToHashSet();

    public void SetTolerance(double eps) => Eps = eps;
    static (double, double) XY(V2 v) => (v.X, v.Y);
    public void GetPoint(int no, out double x, out double y) => (x, y) = XY(Pts[no - 1].V);
    /// <summary>
    /// Gives 0 for a point not in Pts.
    /// </summary>
    int No(Pnt p) => Pts.IndexOf(p) + 1;

    // A line uses a point when it defines it, or when one of its parts (composite curve) does.
    static bool Uses(Line l, Pnt p) => l.P.Contains(p) || l.Parts != null && l.Parts.Any(q => Uses(q.L, p));
    /// <summary>
    /// Only top-level lines are checked, and Uses follows parts but not Base.
    /// </summary>
    public int IsAPointUsed(int no) => Lns.Any(l => Uses(l, Pts[no - 1])) ? 1 : 0;

    public void RemoveAPoint(int no)
    {
        var p = Pts[no - 1];
        // The matches are copied first because Remove changes Lns.
        Lns.Where(l => Uses(l, p)).ToList().ForEach(Remove);
        Pts.Remove(p);
    }

    public int GetNumOfPoints() => Pts.Count;
    public void RemoveFreePoints() => Pts.RemoveAll(p => !Lns.Any(l => Uses(l, p)));

    public void MergePoints()
    {
        var map = new Dictionary<Pnt, Pnt>();
        // Greedy in list order: a point joins the first kept point within Eps. Example: A, B
        // 0.8·Eps away, C 0.8·Eps beyond B gives B→A, but C stays, being 1.6·Eps from A.
        foreach (var p in Pts) map[p] = map.Values.FirstOrDefault(k => V2.Dist(k.V, p.V) < Eps) ?? p;
        // All() is used so parts and bases of composite curves and sptlines are rewired too.
        foreach (var l in All())
            for (int i = 0; i < l.P.Length; i++) l.P[i] = map.GetValueOrDefault(l.P[i], l.P[i]);
        // Only points mapped to another point are dropped.
        Pts.RemoveAll(p => map[p] != p);
    }

    // Same type and points, and the same shape in either direction (sampled along the length).
    bool Same(Line a, Line b, bool rev) => a.Type == b.Type && a.P.ToHashSet().SetEquals(b.P) &&
        Enumerable.Range(0, 9).All(i => V2.Dist(Pos(a, i / 8.0), Pos(b, rev ? 1 - i / 8.0 : i / 8.0)) < Eps);

    public void MergeLines()
    {
        // Walks backwards so RemoveAt(j) leaves unvisited indices unchanged; each later duplicate
        // folds into its first earlier match.
        for (int j = Lns.Count - 1; j > 0; j--)
        {
            Line b = Lns[j], a = Lns.Take(j).FirstOrDefault(x => Same(x, b, false) || Same(x, b, true));
            if (a == null) continue;
            // When a matches b only reversed, loop entries that used b take a with their flag
            // flipped.
            bool rev = !Same(a, b, false);
            foreach (var lp in Loops()) for (int i = 0; i < lp.Count; i++) if (lp[i].L == b) lp[i] = (a, lp[i].Rev ^ rev);
            Lns.RemoveAt(j);
        }
    }

    IEnumerable<List<(Line L, bool Rev)>> Loops() => Dms.SelectMany(d => d.Loops);
    bool Used(Line l) => Loops().Any(lp => lp.Any(e => e.L == l));
    public int IsALineUsed(int no) => Used(Lns[no - 1]) ? 1 : 0;
    public void RemoveALine(int no) => Remove(Lns[no - 1]);

    void Remove(Line l)
    {
        // Domains go first, since a domain loses a boundary line otherwise.
        Dms.RemoveAll(d => LinesOf(d).Contains(l));
        Lns.Remove(l);
    }

    public int GetNumOfLines() => Lns.Count;
    public void RemoveFreeLines() => Lns.RemoveAll(l => !Used(l));
    public int GetLineLayer(int no) => Lns[no - 1].Layer;
    /// <summary>
    /// Layers without a name show their number.
    /// </summary>
    public string GetLayerName(int no) => LayerNames.GetValueOrDefault(no, no.ToString());
    public int GetLineType(int no) => Lns[no - 1].Type;

    public void GetStLine(int no, out double x1, out double y1, out double x2, out double y2) =>
        ((x1, y1), (x2, y2)) = (XY(Lns[no - 1].Beg.V), XY(Lns[no - 1].End.V));

    public void GetStLine(int no, out int n1, out int n2) => (n1, n2) = (No(Lns[no - 1].Beg), No(Lns[no - 1].End));

    // The first line of the type on those points, in either direction.
    int Find(int type, params int[] ns)
    {
        var p = ns.Select(n => Pts[n - 1]).ToList();
        // Returns 0 when none matches.
        return Lns.FindIndex(l => l.Type == type && (l.P.SequenceEqual(p) || l.P.Reverse().SequenceEqual(p))) + 1;
    }

    public int GetStLineNo(int n1, int n2) => Find(1, n1, n2);
    public int GetArcNo(int n1, int n2, int n3) => Find(2, n1, n2, n3);
    /// <summary>
    /// A circle matches by its centre point and a radius within Eps.
    /// </summary>
    public int GetCircleNo(int n, double r) => Lns.FindIndex(l => l.Type == 3 && l.P[0] == Pts[n - 1] && Math.Abs(l.D[0] - r) < Eps) + 1;
    public void GetCurvePos(int no, double r, out double x, out double y) => (x, y) = XY(Pos(Lns[no - 1], r));

    public void GetArc(int no, out double x1, out double y1, out double x2, out double y2, out double x3, out double y3)
    {
        var p = Lns[no - 1].P;
        ((x1, y1), (x2, y2), (x3, y3)) = (XY(p[0].V), XY(p[1].V), XY(p[2].V));
    }

    public void GetArc(int no, out int n1, out int n2, out int n3)
    {
        var p = Lns[no - 1].P;
        (n1, n2, n3) = (No(p[0]), No(p[1]), No(p[2]));
    }

    public void GetCircle(int no, out double x, out double y, out double r) => ((x, y), r) = (XY(Lns[no - 1].P[0].V), Lns[no - 1].D[0]);
    public void GetCircle(int no, out int n, out double r) => (n, r) = (No(Lns[no - 1].P[0]), Lns[no - 1].D[0]);

    public void GetEllipse(int no, out double x, out double y, out double r1, out double r2, out double ang, out double a1, out double a2)
    {
        GetEllipse(no, out int n, out r1, out r2, out ang, out a1, out a2);
        GetPoint(n, out x, out y);
    }

    public void GetEllipse(int no, out int n, out double r1, out double r2, out double ang, out double a1, out double a2)
    {
        var l = Lns[no - 1];
        (n, r1, r2, ang, a1, a2) = (No(l.P[0]), l.D[0], l.D[1], l.D[2], l.D[3], l.D[4]);
    }

    public int GetNumlnOnVtpline(int no) => Lns[no - 1].Parts?.Count ?? 0;

    public void GetSptline(int no, out int n1, out int n2, out int lineno, out double rs, out double re)
    {
        var l = Lns[no - 1];
        (n1, n2, lineno, rs, re) = (No(l.P[0]), No(l.P[1]), Lns.IndexOf(l.Base) + 1, l.D[0], l.D[1]);
    }

    public string LineProperty(int no)
    {
        var l = Lns[no - 1];
        // Lines with no begin point are reported as closed.
        return $"type {l.Type}, layer {l.Layer}, {(l.Beg == null ? "closed" : $"points {No(l.Beg)} to {No(l.End)}")}, length {Len(l):G6}";
    }

    // Crossings of the two lines, touching at an end point they share not counted.
    public int IsLineInterSection(int l1, int l2)
    {
        Line a = Lns[l1 - 1], b = Lns[l2 - 1];
        // Closed lines have null ends, so they are filtered out.
        var ends = new[] { a.Beg, a.End }.Intersect(new[] { b.Beg, b.End }).Where(p => p != null);
        // A crossing within Eps of a shared end point is touching, not crossing.
        return Crossings(a, b).Count(c => !ends.Any(p => V2.Dist(Pos(a, c.ra), p.V) < Eps));
    }

    // Direction from the end point p into the line.
    V2 Out(Line l, Pnt p) => l.End == p ? Pos(l, 1 - 1e-4) - Pos(l, 1) : Pos(l, 1e-4) - Pos(l, 0);

    // Joins two lines (straight ones for type 1) meeting at a point only they use, turning by less than ang degrees, into a line of the type.
    void Join(double ang, int type)
    {
        foreach (var p in Pts)
        {
            var u = Lns.Where(l => Uses(l, p)).ToList();
            // Needs exactly two open lines, both ending at p; for type 1 both must be straight.
            if (u.Count != 2 || !u.All(l => (type == 8 || l.Type == 1) && !l.Closed && (l.Beg == p || l.End == p))) continue;
            Line a = u[0], b = u[1];
            V2 d1 = Out(a, p), d2 = Out(b, p);
            // The Atan2 gives the angle between the two outgoing directions; 180 minus it is the
            // turn. Example: collinear lines meet at 180°, so the turn is 0; a right corner turns
            // 90° and joins only if ang exceeds 90.
            if (180 - Math.Abs(Math.Atan2(V2.Cross(d1, d2), V2.Dot(d1, d2))) * 180 / Math.PI >= ang) continue;
            // ra and rb mark which line must be reversed so that c runs from a's far end through p
            // to b's far end.
            bool ra = a.Beg == p, rb = b.End == p;
            var c = new Line { Type = type, Layer = a.Layer, P = new[] { ra ? a.End : a.Beg, rb ? b.Beg : b.End } };
            // Flattening keeps the composite's parts one level deep.
            if (type == 8) c.Parts = Flat(a, ra).Concat(Flat(b, rb)).ToList();
            foreach (var lp in Loops())
            {
                int i = lp.FindIndex(e => e.L == a || e.L == b);
                if (i < 0) continue;
                // XOR with ra or rb makes the entry travel c in the sense the loop travelled the
                // line it replaces; any remaining a or b entry is then dropped.
                lp[i] = (c, lp[i].Rev ^ (lp[i].L == a ? ra : rb));
                lp.RemoveAll(e => e.L == a || e.L == b);
            }
            // c takes a's slot in Lns.
            Lns[Lns.IndexOf(a)] = c;
            Lns.Remove(b);
        }
    }

    public void SimplifyLines(double ang) => Join(ang, 1);
    public void CompositeCurves(double ang) => Join(ang, 8);

    // The parts of a line (a composite curve's own parts) in the order of travel.
    static IEnumerable<(Line L, bool Rev)> Flat(Line l, bool rev) => l.Type != 8 ? new[] { (l, rev) } : (rev ? Reverse(l.Parts) : l.Parts).SelectMany(q => Flat(q.L, q.Rev));

    public void DelCompCurves()
    {
        foreach (var c in Lns.Where(l => l.Type == 8).ToList())
        {
            // The parts go where the composite was in Lns.
            Lns.InsertRange(Lns.IndexOf(c), c.Parts.Select(q => q.L));
            Lns.Remove(c);
            foreach (var lp in Loops())
                for (int i = lp.Count - 1; i >= 0; i--)
                    if (lp[i].L == c) { lp.InsertRange(i + 1, lp[i].Rev ? Reverse(c.Parts) : c.Parts); lp.RemoveAt(i); }
        }
    }

    public double GetLineLen(int no) => Len(Lns[no - 1]);

    public void GetMaxMinLineLen(out double max, out double min)
    {
        // DefaultIfEmpty makes both 0 when there are no lines.
        var ls = Lns.Select(Len).DefaultIfEmpty().ToList();
        (max, min) = (ls.Max(), ls.Min());
    }
}
