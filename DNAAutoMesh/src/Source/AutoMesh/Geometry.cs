namespace automesh2dcs;

// A 2D vector or point.
public struct V2
{
    public double X, Y;
    public V2(double x, double y) { X = x; Y = y; }
    public static V2 operator +(V2 a, V2 b) => new(a.X + b.X, a.Y + b.Y);
    public static V2 operator -(V2 a, V2 b) => new(a.X - b.X, a.Y - b.Y);
    public static V2 operator *(V2 a, double s) => new(a.X * s, a.Y * s);
    public static double Cross(V2 a, V2 b) => a.X * b.Y - a.Y * b.X;
    public static double Dot(V2 a, V2 b) => a.X * b.X + a.Y * b.Y;
    public double Len => Math.Sqrt(X * X + Y * Y);
    public static double Dist(V2 a, V2 b) => (a - b).Len;
}

public class Pnt { public double X, Y, Size; public int Type; public V2 V => new(X, Y); }

// Line types: 1 straight, 2 arc, 3 circle, 4 ellipse, 5 polyline, 6 spline, 7 sptline, 8 composite curve.
public class Line
{
    public int Type, Layer;
    public Pnt[] P;                 // 1: n1 n2; 2: n1 n2 n3; 3: centre; 4: centre (+ start, end points of an open arc); 5, 6, 7, 8: n1 n2
    public double[] D;              // 3: r; 4: r1 r2 ang a1 a2 (degrees); 7: rs re
    public List<V2> V;              // 5: vertices; 6: control points
    public Line Base;               // 7: the line it is a part of
    public List<(Line L, bool Rev)> Parts; // 8: the chain it is made of
    public List<double> Nodes = new(); // mesh node parameters 0 = r0 < ... < rn = 1 (empty: not meshed)
    public bool Fixed;
    /// <summary>
    /// A circle has no ends; an ellipse has them only as an open arc with three points.
    /// </summary>
    public Pnt Beg => Type == 2 ? P[0] : Type == 3 ? null : Type == 4 ? (P.Length > 1 ? P[1] : null) : P[0];
    public Pnt End => Type == 2 ? P[2] : Type == 3 ? null : Type == 4 ? (P.Length > 1 ? P[2] : null) : P[1];
    /// <summary>
    /// Beg == End compares point objects, not coordinates.
    /// </summary>
    public bool Closed => Beg == null || Beg == End;
}

public class Domain
{
    public List<List<(Line L, bool Rev)>> Loops = new(); // outer loop (counter-clockwise) first, then holes
    public string Name = "";
    public int Type;
    public List<List<int>> VType;  // vertex type of the start corner of each loop entry
    public Mesh Msh = new();
}

// Elements are 4 node references from 0, counter-clockwise; a triangle repeats its third node.
public class Mesh
{
    public List<V2> N = new();
    public List<int[]> E = new();
    public List<int[]> B = new();
    public List<int> Dom = new();  // the domain of each element in the whole mesh
}

public static class Geo
{
    /// <summary>
    /// Shoelace sum, positive for counter-clockwise: the unit square (0,0), (1,0), (1,1), (0,1)
    /// gives 1.
    /// </summary>
    public static double Area(IList<V2> p)
    {
        double a = 0;
        for (int i = 0; i < p.Count; i++) a += V2.Cross(p[i], p[(i + 1) % p.Count]);
        return a / 2;
    }

    /// <summary>
    /// Even-odd ray cast towards +x; a point on an edge may fall either way. Horizontal edges fail
    /// the first test, so the division never sees a zero.
    /// </summary>
    public static bool Inside(IList<V2> p, V2 q)
    {
        bool c = false;
        for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
            if ((p[i].Y > q.Y) != (p[j].Y > q.Y) && q.X < (p[j].X - p[i].X) * (q.Y - p[i].Y) / (p[j].Y - p[i].Y) + p[i].X) c = !c;
        return c;
    }

    public static double SegDist(V2 p, V2 a, V2 b)
    {
        V2 d = b - a;
        // A zero-length segment measures to a; t is clamped to the segment's ends.
        double t = d.Len < 1e-300 ? 0 : Math.Clamp(V2.Dot(p - a, d) / V2.Dot(d, d), 0, 1);
        return V2.Dist(p, a + d * t);
    }

    // The parameters (t on ab, u on cd) where two segments cross, or null.
    public static (double t, double u)? Cross(V2 a, V2 b, V2 c, V2 d)
    {
        V2 r = b - a, s = d - c;
        double den = V2.Cross(r, s);
        // Parallel or collinear segments give null, even when they overlap.
        if (Math.Abs(den) < 1e-300) return null;
        double t = V2.Cross(c - a, s) / den, u = V2.Cross(c - a, r) / den;
        // The 1e-12 slack lets segments meeting at their ends count as crossing.
        return t >= -1e-12 && t <= 1 + 1e-12 && u >= -1e-12 && u <= 1 + 1e-12 ? (t, u) : null;
    }
}
