using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// Element quality, validity and cleanup of a mesh; shared by automesh2dui, automesh2d and quadopt.
public static class MeshOps
{
    // The corners of an element (3 or 4), type 0: longest over shortest edge, 1: smallest interior angle, 2: largest interior angle (degrees).
    public static double Quality(IList<V2> p, int type)
    {
        int n = p.Count;
        var len = Enumerable.Range(0, n).Select(i => V2.Dist(p[i], p[(i + 1) % n])).ToList();
        if (type == 0) return len.Max() / len.Min();
        var ang = Enumerable.Range(0, n).Select(i =>
        {
            V2 a = p[(i + n - 1) % n] - p[i], b = p[(i + 1) % n] - p[i];
            double t = Math.Atan2(V2.Cross(b, a), V2.Dot(a, b)) * 180 / Math.PI;
            return t < 0 ? t + 360 : t;
        }).ToList();
        return type == 1 ? ang.Min() : ang.Max();
    }

    // Every element counter-clockwise with positive area, every edge in one or two elements.
    public static bool Valid(Mesh m)
    {
        var cnt = new Dictionary<(int, int), int>();
        foreach (var e in m.E)
        {
            var c = e.Distinct().ToList();
            if (c.Count < 3 || Geo.Area(c.Select(n => m.N[n]).ToList()) <= 0) return false;
            for (int k = 0; k < c.Count; k++)
            {
                var key = (Math.Min(c[k], c[(k + 1) % c.Count]), Math.Max(c[k], c[(k + 1) % c.Count]));
                if ((cnt[key] = cnt.GetValueOrDefault(key) + 1) > 2) return false;
            }
        }
        return true;
    }

    // Doublets and 3-3 diamonds removed, then smoothing; nodes and elements renumbered without gaps. Beam nodes are kept where they are.
    public static void CleanUp(Mesh m)
    {
        var fix = new bool[m.N.Count];
        foreach (var b in m.B) foreach (int n in b) fix[n] = true;
        while (Step(m, fix)) { }
        var used = m.E.SelectMany(e => e).Concat(m.B.SelectMany(b => b)).Distinct().OrderBy(n => n).ToList();
        var map = new int[m.N.Count];
        for (int i = 0; i < used.Count; i++) map[used[i]] = i;
        m.N = used.Select(n => m.N[n]).ToList();
        m.E = m.E.Select(e => e.Select(n => map[n]).ToArray()).ToList();
        m.B = m.B.Select(b => b.Select(n => map[n]).ToArray()).ToList();
        Mesher.Smooth(m, 1, 5, used.Select(n => fix[n]).ToArray());
    }

    static bool Quad(int[] e) => e.Distinct().Count() == 4;

    static int[] From(int[] e, int v) => Enumerable.Range(0, 4).Select(k => e[(Array.IndexOf(e, v) + k) % 4]).ToArray();

    static void Remove(Mesh m, int i)
    {
        m.E.RemoveAt(i);
        if (i < m.Dom.Count) m.Dom.RemoveAt(i);
    }

    // One doublet joined or one diamond collapsed; false when there is none.
    static bool Step(Mesh m, bool[] fix)
    {
        var bd = Mesher.BoundaryNodes(m);
        var els = m.N.Select(_ => new List<int>()).ToArray();
        for (int i = 0; i < m.E.Count; i++) foreach (int n in m.E[i].Distinct()) els[n].Add(i);
        bool Free(int n) => !bd[n] && !fix[n];
        for (int v = 0; v < m.N.Count; v++)
        {
            if (!Free(v) || els[v].Count != 2 || !els[v].All(i => Quad(m.E[i]))) continue;
            int[] a = From(m.E[els[v][0]], v), b = From(m.E[els[v][1]], v), q = { a[1], a[2], a[3], b[2] };
            if (a[1] != b[3] || a[3] != b[1] || Geo.Area(q.Select(n => m.N[n]).ToList()) <= 0) continue;
            m.E[els[v][0]] = q;
            Remove(m, els[v][1]);
            return true;
        }
        for (int i = 0; i < m.E.Count; i++)
            for (int k = 0; k < 2; k++)
            {
                int a = m.E[i][k], c = m.E[i][k + 2];
                if (!Quad(m.E[i]) || m.E[i].Any(n => bd[n]) || !Free(a) || !Free(c) || els[a].Count != 3 || els[c].Count != 3) continue;
                m.N[a] = (m.N[a] + m.N[c]) * 0.5;
                Remove(m, i);
                foreach (var e in m.E) for (int j = 0; j < 4; j++) if (e[j] == c) e[j] = a;
                return true;
            }
        return false;
    }
}
