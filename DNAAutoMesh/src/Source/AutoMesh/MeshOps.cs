namespace automesh2dcs;

// Element quality, validity and cleanup of a mesh; shared by automesh2dui, automesh2d and quadopt.
public static class MeshOps
{
    // The corners of an element (3 or 4), type 0: longest over shortest edge, 1: smallest interior angle, 2: largest interior angle (degrees).
    public static double Quality(IList<V2> p, int type)
    {
        int n = p.Count;
        var len = Enumerable.Range(0, n).Select(i => V2.Dist(p[i], p[(i + 1) % n]));
        var ang = Enumerable.Range(0, n).Select(i =>
        {
            V2 a = p[(i + n - 1) % n] - p[i], b = p[(i + 1) % n] - p[i];
            // The angle from b to a, taken into [0, 360). A reflex corner of a counter-clockwise
            // element therefore reads over 180. For the unit square's corner (0,0): a = (0,1), b =
            // (1,0), giving 90.
            return (Math.Atan2(V2.Cross(b, a), V2.Dot(a, b)) * 180 / Math.PI + 360) % 360;
        });
        // A zero-length edge makes type 0 infinite.
        return type == 0 ? len.Max() / len.Min() : type == 1 ? ang.Min() : ang.Max();
    }

    /// <summary>
    /// A triangle is stored with its last node repeated; Distinct leaves its 3 corners.
    /// </summary>
    public static List<V2> Corners(Mesh m, int[] e) => e.Distinct().Select(n => m.N[n]).ToList();

    // Every element counter-clockwise with positive area, every edge in one or two elements.
    public static bool Valid(Mesh m)
    {
        // Sides between repeated nodes are dropped. Each side is keyed smaller node first, so both
        // directions match.
        var edges = m.E.SelectMany(e => e.Select((a, k) => (a, b: e[(k + 1) % 4])).Where(t => t.a != t.b).Select(t => t.a < t.b ? t : (t.b, t.a)));
        return m.E.All(e => Geo.Area(Corners(m, e)) > 0) && edges.GroupBy(t => t).All(g => g.Count() < 3);
    }

    // Doublets and 3-3 diamonds removed, then smoothing; nodes and elements renumbered without gaps. Beam nodes are kept where they are.
    public static void CleanUp(Mesh m)
    {
        while (Step(m)) { }
        // Nodes used by neither an element nor a beam are dropped. The sorted list lets
        // BinarySearch give each old node its new index.
        var used = m.E.SelectMany(e => e).Union(m.B.SelectMany(b => b)).Order().ToList();
        m.N = used.Select(n => m.N[n]).ToList();
        m.E = m.E.Select(e => e.Select(used.BinarySearch).ToArray()).ToList();
        m.B = m.B.Select(b => b.Select(used.BinarySearch).ToArray()).ToList();
        // Runs after renumbering because Fixed marks nodes by index.
        Mesher.Smooth(m, 1, 5, Fixed(m));
    }

    // The boundary and beam nodes.
    static bool[] Fixed(Mesh m)
    {
        var fix = Mesher.BoundaryNodes(m);
        foreach (var b in m.B) foreach (int n in b) fix[n] = true;
        return fix;
    }

    static void Remove(Mesh m, int i)
    {
        m.E.RemoveAt(i);
        // Dom may be shorter than E.
        if (i < m.Dom.Count) m.Dom.RemoveAt(i);
    }

    // One doublet joined or one diamond collapsed; false when there is none.
    static bool Step(Mesh m)
    {
        var fix = Fixed(m);
        var els = m.N.Select(_ => new List<int>()).ToArray();
        for (int i = 0; i < m.E.Count; i++) foreach (int n in m.E[i].Distinct()) els[n].Add(i);
        for (int v = 0; v < m.N.Count; v++)
        {
            // A doublet is a free node in exactly two quads. Elements that are triangles (last two
            // nodes equal) are left alone.
            if (fix[v] || els[v].Count != 2 || els[v].Any(i => m.E[i][2] == m.E[i][3])) continue;
            int[] a = m.E[els[v][0]], b = m.E[els[v][1]];
            // v is replaced in a by the node opposite v in b, then b is removed.
            a[Array.IndexOf(a, v)] = b[(Array.IndexOf(b, v) + 2) % 4];
            Remove(m, els[v][1]);
            // One change per step, because els is stale after it.
            return true;
        }
        for (int i = 0; i < m.E.Count; i++)
            for (int k = 0; k < 2; k++)
            {
                int a = m.E[i][k], c = m.E[i][k + 2];
                // A diamond is a quad whose opposite corners a and c each lie in exactly three
                // elements. c is merged into a at their midpoint.
                if (m.E[i][2] == m.E[i][3] || m.E[i].Any(n => fix[n]) || els[a].Count != 3 || els[c].Count != 3) continue;
                m.N[a] = (m.N[a] + m.N[c]) * 0.5;
                Remove(m, i);
                // c is left unused here and is dropped by CleanUp's renumbering.
                foreach (var e in m.E) for (int j = 0; j < 4; j++) if (e[j] == c) e[j] = a;
                return true;
            }
        return false;
    }
}
