/*
 * Holds the model's lists and tolerances and adds points and lines, returning 1-based numbers.
 * Gives each line type its geometry: Pos maps a length fraction 0..1 to a point and Len gives the
 * length. ChordParams and Chords approximate a curve within Dtol and Atol, and Crossings
 * intersects chord chains. MakeLoops chains lines into oriented loops for AddADomain. Types: 1
 * straight, 2 three-point arc, 3 circle, 4 ellipse, 5 polyline, 7 a span of a base line, 8
 * composite; types 4 and any other unlisted type are sampled.
 */
namespace automesh2dcs;

// The engine behind automesh2dui: points, lines, layers, domains and their meshes.
// Points, lines, layers and domains are numbered from 1; element numbers (eno, elno) count from 0 like node references.
public partial class MeshModel
{
    public List<Pnt> Pts = new();
    public List<Line> Lns = new();
    public List<Domain> Dms = new();
    public Dictionary<int, string> LayerNames = new();
    public Mesh Whole = new();
    /// <summary>
    /// Eps matches points and crossings; Dtol bounds a chord's distance from its curve, and Atol
    /// its turn in Split.
    /// </summary>
    public double Eps = 1e-6, Dtol = 0.05, Atol = 10 * Deg;

    public Pnt NewPoint(double x, double y, double size = 0, int type = 0)
    {
        var p = new Pnt { X = x, Y = y, Size = size, Type = type };
        Pts.Add(p);
        return p;
    }

    public Pnt PointAt(double x, double y) => Pts.FirstOrDefault(p => V2.Dist(p.V, new V2(x, y)) < Eps) ?? NewPoint(x, y);

    public int AddLine(Line l)
    {
        Lns.Add(l);
        return Lns.Count;
    }

    public int AddAPoint(double x, double y, double size, int type)
    {
        int n = Pts.Count;
        var p = PointAt(x, y);
        // Only a newly created point takes the size and type; an existing one keeps its own.
        if (Pts.Count > n) { p.Size = size; p.Type = type; }
        return Pts.IndexOf(p) + 1;
    }

    public int AddAPointNoCheck(double x, double y, double size, int type)
    {
        NewPoint(x, y, size, type);
        return Pts.Count;
    }

    public int AddAStLine(int n1, int n2, int type)
    {
        Pnt a = Pts[n1 - 1], b = Pts[n2 - 1];
        // An existing straight line on the same points in either direction is reused; the last
        // argument becomes the layer.
        int i = Lns.FindIndex(l => l.Type == 1 && (l.P[0] == a && l.P[1] == b || l.P[0] == b && l.P[1] == a));
        return i >= 0 ? i + 1 : AddLine(new Line { Type = 1, Layer = type, P = new[] { a, b } });
    }

    public int AddAStLine(double x1, double y1, double x2, double y2) => AddAStLine(AddAPoint(x1, y1, 0, 0), AddAPoint(x2, y2, 0, 0), 1);

    public int AddAnArc(int n1, int n2, int n3, int type) => AddLine(new Line { Type = 2, Layer = type, P = new[] { Pts[n1 - 1], Pts[n2 - 1], Pts[n3 - 1] } });

    public int AddAnArc(double x1, double y1, double x2, double y2, double x3, double y3) =>
        AddAnArc(AddAPoint(x1, y1, 0, 0), AddAPoint(x2, y2, 0, 0), AddAPoint(x3, y3, 0, 0), 1);

    public int AddACircle(int no, double radius, int type) => AddLine(new Line { Type = 3, Layer = type, P = new[] { Pts[no - 1] }, D = new[] { radius } });

    public int AddACircle(double x, double y, double r) => AddACircle(AddAPoint(x, y, 0, 0), r, 1);

    public int AddAnEllipse(int no, double r1, double r2, double ang, double a1, double a2, int type)
    {
        var l = new Line { Type = 4, Layer = type, P = new[] { Pts[no - 1] }, D = new[] { r1, r2, ang, a1, a2 } };
        // A partial ellipse gets start and end points so it can chain into loops.
        if (Math.Abs(Math.Abs(a2 - a1) - 360) > 1e-9)
        {
            V2 s = Pos(l, 0), e = Pos(l, 1);
            l.P = new[] { Pts[no - 1], PointAt(s.X, s.Y), PointAt(e.X, e.Y) };
        }
        return AddLine(l);
    }

    public int AddAnEllipse(double x, double y, double r1, double r2, double ang, double a1, double a2) =>
        AddAnEllipse(AddAPoint(x, y, 0, 0), r1, r2, ang, a1, a2, 1);

    public int AddASptline(int n1, int n2, int lineno, double rs, double re) =>
        AddLine(new Line { Type = 7, Layer = Lns[lineno - 1].Layer, P = new[] { Pts[n1 - 1], Pts[n2 - 1] }, Base = Lns[lineno - 1], D = new[] { rs, re } });

    // Arc through three points: centre, radius, start angle and signed sweep.
    static (V2 c, double r, double a0, double sw) ArcData(V2 p1, V2 p2, V2 p3)
    {
        // d is twice the signed triangle area; collinear points give radius 0, so callers fall
        // back to a straight line.
        double d = 2 * V2.Cross(p2 - p1, p3 - p1);
        if (Math.Abs(d) < 1e-300) return (p1, 0, 0, 0);
        V2 b = p2 - p1, c = p3 - p1;
        // Circumcentre relative to p1. Example: (1,0), (0,1), (-1,0) give d = 4, centre (0,0), a0
        // = 0 and sweep π.
        V2 o = p1 + new V2(c.Y * V2.Dot(b, b) - b.Y * V2.Dot(c, c), b.X * V2.Dot(c, c) - c.X * V2.Dot(b, b)) * (1 / d);
        double a0 = Math.Atan2(p1.Y - o.Y, p1.X - o.X), a3 = Math.Atan2(p3.Y - o.Y, p3.X - o.X), sw = a3 - a0;
        // The sweep takes the sign of d and lies in (0, 2π] in magnitude.
        if (d > 0) { while (sw <= 0) sw += 2 * Math.PI; } else { while (sw >= 0) sw -= 2 * Math.PI; }
        return (o, V2.Dist(o, p1), a0, sw);
    }

    static V2 Ell(Line l, double u)
    {
        // D[0], D[1] are the semi-axes, D[2] the rotation and D[3], D[4] the angle range, all
        // angles in degrees.
        double t = (l.D[3] + u * (l.D[4] - l.D[3])) * Math.PI / 180, a = l.D[2] * Math.PI / 180;
        double x = l.D[0] * Math.Cos(t), y = l.D[1] * Math.Sin(t);
        return l.P[0].V + new V2(x * Math.Cos(a) - y * Math.Sin(a), x * Math.Sin(a) + y * Math.Cos(a));
    }

    // Clamped uniform cubic B-spline on the control points.
    static V2 Spl(List<V2> c, double u)
    {
        // Degree up to 3, lower with fewer points; a single point returns itself.
        int n = c.Count, k = Math.Min(3, n - 1);
        if (k < 1) return c[0];
        int m = n - k;
        double[] kn = new double[n + k + 1];
        // Example: n 5 and k 3 give m 2 and knots 0,0,0,0,0.5,1,1,1,1.
        for (int i = 0; i < kn.Length; i++) kn[i] = Math.Clamp(i - k, 0, m) / (double)m;
        // Span index from u; the cap keeps u = 1 in the last span.
        int s = Math.Min(Math.Max(k, k + (int)(u * m)), n - 1);
        var d = new V2[k + 1];
        for (int j = 0; j <= k; j++) d[j] = c[j + s - k];
        // de Boor's recursion; a zero knot span gives weight 0.
        for (int r = 1; r <= k; r++)
            for (int j = k; j >= r; j--)
            {
                double den = kn[j + 1 + s - r] - kn[j + s - k], a = den == 0 ? 0 : (u - kn[j + s - k]) / den;
                d[j] = d[j - 1] * (1 - a) + d[j] * a;
            }
        return d[k];
    }

    /// <summary>
    /// NS segments sample the length and position of sampled curves.
    /// </summary>
    const int NS = 256;

    // Natural parameter u (0..1) of the curve types whose length is sampled.
    static V2 Raw(Line l, double u) => l.Type == 4 ? Ell(l, u) : Spl(l.V, u);

    // Point at the length parameter r (0..1) of a line.
    public V2 Pos(Line l, double r)
    {
        switch (l.Type)
        {
            case 1: return l.P[0].V + (l.P[1].V - l.P[0].V) * r;
            case 2:
                var (c, rad, a0, sw) = ArcData(l.P[0].V, l.P[1].V, l.P[2].V);
                if (rad == 0) return l.P[0].V + (l.P[2].V - l.P[0].V) * r;
                return c + new V2(Math.Cos(a0 + sw * r), Math.Sin(a0 + sw * r)) * rad;
            case 3: return l.P[0].V + new V2(Math.Cos(2 * Math.PI * r), Math.Sin(2 * Math.PI * r)) * l.D[0];
            case 5: return Along(l.V, r);
            // The span maps linearly into the base's length parameter between D[0] and D[1].
            case 7: return Pos(l.Base, l.D[0] + r * (l.D[1] - l.D[0]));
            case 8:
                double tot = Len(l), s = r * tot;
                foreach (var (p, rev) in l.Parts)
                {
                    double pl = Len(p);
                    // Finds the part holding arc length s; the last part takes any rounding
                    // excess, and reversed parts are read from 1.
                    if (s <= pl || p == l.Parts[^1].L) return Pos(p, rev ? 1 - Math.Min(s / pl, 1) : Math.Min(s / pl, 1));
                    s -= pl;
                }
                return l.P[0].V;
            default:
                var pts = new List<V2>();
                // Resampling by chord length makes r a length fraction rather than the curve's own
                // parameter.
                for (int i = 0; i <= NS; i++) pts.Add(Raw(l, i / (double)NS));
                return Along(pts, r);
        }
    }

    // Point at the fraction r of the length of a chain of points.
    static V2 Along(List<V2> p, double r)
    {
        double tot = 0;
        for (int i = 1; i < p.Count; i++) tot += V2.Dist(p[i - 1], p[i]);
        double s = r * tot;
        for (int i = 1; i < p.Count; i++)
        {
            double d = V2.Dist(p[i - 1], p[i]);
            // Zero-length segments are skipped; anything past the end returns the last point.
            if (s <= d && d > 0) return p[i - 1] + (p[i] - p[i - 1]) * (s / d);
            s -= d;
        }
        return p[^1];
    }

    public double Len(Line l)
    {
        switch (l.Type)
        {
            case 1: return V2.Dist(l.P[0].V, l.P[1].V);
            case 2:
                var (c, rad, a0, sw) = ArcData(l.P[0].V, l.P[1].V, l.P[2].V);
                return rad == 0 ? V2.Dist(l.P[0].V, l.P[2].V) : rad * Math.Abs(sw);
            case 3: return 2 * Math.PI * l.D[0];
            case 5: return Enumerable.Range(1, l.V.Count - 1).Sum(i => V2.Dist(l.V[i - 1], l.V[i]));
            // The base's Pos is by length, so the span's length is the fraction difference times
            // the base length.
            case 7: return Math.Abs(l.D[1] - l.D[0]) * Len(l.Base);
            case 8: return l.Parts.Sum(p => Len(p.L));
            default:
                double s = 0;
                for (int i = 1; i <= NS; i++) s += V2.Dist(Raw(l, (i - 1) / (double)NS), Raw(l, i / (double)NS));
                return s;
        }
    }

    // The curve replaced by chords that leave it by at most Dtol and turn by at most Atol: the parameters of their ends.
    public List<double> ChordParams(Line l)
    {
        if (l.Type == 1) return new List<double> { 0, 1 };
        var res = new List<double> { 0 };
        if (l.Type == 5)
        {
            double tot = Len(l), s = 0;
            // A polyline's chords are its own segments; zero total length maps every vertex to 1.
            for (int i = 1; i < l.V.Count; i++) res.Add(tot == 0 ? 1 : (s += V2.Dist(l.V[i - 1], l.V[i])) / tot);
        }
        else if (l.Type == 8)
        {
            double tot = Len(l), off = 0;
            foreach (var (p, rev) in l.Parts)
            {
                double pl = Len(p);
                var c = ChordParams(p);
                // A reversed part's parameters are mirrored so they still increase along the
                // composite.
                if (rev) { c.Reverse(); c = c.Select(r => 1 - r).ToList(); }
                res.AddRange(c.Skip(1).Select(r => (off + r * pl) / tot));
                off += pl;
            }
        }
        else for (int i = 0; i < 8; i++) Split(l, i / 8.0, (i + 1) / 8.0, res, 0);
        // Forced to 1 against rounding so the chain ends exactly at the line's end.
        res[^1] = 1;
        return res;
    }

    public List<V2> Chords(Line l) => ChordParams(l).Select(r => Pos(l, r)).ToList();

    void Split(Line l, double r0, double r1, List<double> res, int depth)
    {
        V2 a = Pos(l, r0), m = Pos(l, (r0 + r1) / 2), b = Pos(l, r1);
        double turn = Math.Abs(Math.Atan2(V2.Cross(m - a, b - m), V2.Dot(m - a, b - m)));
        // Halves a piece while its midpoint is farther than Dtol from the chord or the two halves
        // turn more than Atol, to depth 14.
        if (depth < 14 && (Geo.SegDist(m, a, b) > Dtol || turn > Atol))
        {
            Split(l, r0, (r0 + r1) / 2, res, depth + 1);
            Split(l, (r0 + r1) / 2, r1, res, depth + 1);
        }
        else res.Add(r1);
    }

    // Where two lines cross, through their chords: the parameters on each, each crossing once.
    public List<(double ra, double rb)> Crossings(Line a, Line b)
    {
        List<double> pa = ChordParams(a), pb = ChordParams(b);
        List<V2> ca = pa.Select(r => Pos(a, r)).ToList(), cb = pb.Select(r => Pos(b, r)).ToList();
        var res = new List<(double ra, double rb)>();
        for (int i = 1; i < ca.Count; i++)
            for (int j = 1; j < cb.Count; j++)
                if (Geo.Cross(ca[i - 1], ca[i], cb[j - 1], cb[j]) is var (t, u))
                {
                    V2 x = ca[i - 1] + (ca[i] - ca[i - 1]) * t;
                    // t and u are used as fractions along the two chords; a crossing within Eps of
                    // one already found, such as at a shared chord vertex, is kept once.
                    if (!res.Any(c => V2.Dist(Pos(a, c.ra), x) < Eps)) res.Add((pa[i - 1] + t * (pa[i] - pa[i - 1]), pb[j - 1] + u * (pb[j] - pb[j - 1])));
                }
        return res;
    }

    // A loop as a closed polygon of chords (the last point not repeated).
    public List<V2> LoopPoly(List<(Line L, bool Rev)> loop)
    {
        var res = new List<V2>();
        foreach (var (l, rev) in loop)
        {
            var c = Chords(l);
            if (rev) c.Reverse();
            // Each line's last point is the next line's first, so it is left out.
            res.AddRange(c.Take(c.Count - 1));
        }
        return res;
    }

    // Chains the given lines into closed loops; the largest is the outer loop, turned counter-clockwise, the others clockwise.
    public List<List<(Line L, bool Rev)>> MakeLoops(IEnumerable<Line> lines)
    {
        var left = lines.Distinct().ToList();
        var loops = new List<List<(Line L, bool Rev)>>();
        while (left.Count > 0)
        {
            var loop = new List<(Line L, bool Rev)> { (left[0], false) };
            left.RemoveAt(0);
            // A closed line is a loop by itself.
            if (!loop[0].L.Closed)
            {
                Pnt start = loop[0].L.Beg, cur = loop[0].L.End;
                while (cur != start)
                {
                    // The first open line touching the current end is taken, so at a branching
                    // point the choice follows list order.
                    int i = left.FindIndex(x => !x.Closed && (x.Beg == cur || x.End == cur));
                    // A broken chain makes the whole call fail, and AddADomain then returns 0.
                    if (i < 0) return null;
                    var l = left[i];
                    left.RemoveAt(i);
                    bool rev = l.Beg != cur;
                    loop.Add((l, rev));
                    cur = rev ? l.Beg : l.End;
                }
            }
            loops.Add(loop);
        }
        var areas = loops.Select(lp => Geo.Area(LoopPoly(lp))).ToList();
        // The outer loop is the one with the largest absolute signed area.
        int outer = areas.Select(Math.Abs).ToList().IndexOf(areas.Max(Math.Abs));
        for (int i = 0; i < loops.Count; i++)
            if (i == outer ? areas[i] < 0 : areas[i] > 0) loops[i] = Reverse(loops[i]);
        var o = loops[outer];
        loops.RemoveAt(outer);
        // The outer loop goes first, where Structured's Loops[0] expects it.
        loops.Insert(0, o);
        return loops;
    }

    /// <summary>
    /// Reversing a loop reverses entry order and flips each flag.
    /// </summary>
    public static List<(Line L, bool Rev)> Reverse(List<(Line L, bool Rev)> loop) => loop.Select(e => (e.L, !e.Rev)).Reverse().ToList();

    public int AddADomain(int n, int[] lines)
    {
        // Only the first n numbers in lines are used.
        var loops = MakeLoops(lines.Take(n).Select(i => Lns[i - 1]));
        if (loops == null) return 0;
        Dms.Add(new Domain { Loops = loops });
        return Dms.Count;
    }
}
