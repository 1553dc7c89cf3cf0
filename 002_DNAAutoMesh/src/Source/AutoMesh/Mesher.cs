using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// The one mesher of both wrappers.
public static class Mesher
{
    // loops: boundary node loops, the outer first (counter-clockwise), holes (clockwise; either way is taken); their nodes are never moved, split or added to.
    // pts: fixed inner nodes; chains: fixed inner node chains (constraint lines); h: the size wanted at a place.
    // place: 0 Delaunay refinement, 1 advancing front, 2 grid of nx x ny; quads: split into quads, else triangles; smooth: smoothing at the end.
    // progress(stage, numel): stage 2 inner nodes, 3 elements, 4 smoothing.
    // The result's nodes are the loops' nodes in order, then pts, the chains' nodes (one at an earlier node is that node), then the inner nodes.
    // null where a boundary or chain cannot be triangulated (a node on another's side, crossing sides).
    public static Mesh Run(List<List<V2>> loops, List<V2> pts, List<List<V2>> chains, Func<V2, double> h, int place, bool quads, bool smooth = true,
        int nx = 0, int ny = 0, Action<int, int> progress = null)
    {
        quads &= loops.All(l => l.Count >= 5); // a loop of under 5 nodes gives no quad split: triangles then
        var c = new Cdt();
        var mid = new Dictionary<(int, int), int>();
        var cl = loops.Select(l => l.Select(c.Node).ToList()).ToList();
        int P0 = c.P.Count;
        pts.ForEach(p => c.Node(p));
        int P1 = c.P.Count;
        var cc = chains.Select(l => l.Select(c.Node).ToList()).ToList();
        int S = c.P.Count;
        if (quads)
        {
            cl = cl.Select(l => Every2(l, true, mid, Start(c.P, l))).ToList();
            cc = cc.Select(l => Every2(l, false, mid, 0)).ToList();
        }
        double x0 = c.P.Min(p => p.X), x1 = c.P.Max(p => p.X), y0 = c.P.Min(p => p.Y), y1 = c.P.Max(p => p.Y), D = Math.Max(x1 - x0, y1 - y0) * 30 + 1;
        V2 o = new((x0 + x1) / 2, (y0 + y1) / 2);
        c.P.AddRange(new[] { o + new V2(-D, -D), o + new V2(D, -D), o + new V2(0, D) });
        c.Add(S, S + 1, S + 2, false);
        foreach (int i in cl.Concat(cc).SelectMany(l => l).Concat(Enumerable.Range(P0, P1 - P0)).Distinct())
            if (!c.Insert(i, c.Locate(c.P[i]))) return null;
        var bnd = cl.SelectMany(l => l.Select((a, i) => K(a, l[(i + 1) % l.Count]))).ToHashSet();
        if (!bnd.Concat(cc.SelectMany(l => l.Skip(1).Select((b, i) => K(l[i], b)))).ToList().All(s => c.Recover(s.Item1, s.Item2))) return null;
        c.Classify(bnd, S);
        Func<V2, double> hh = quads ? p => 2 * h(p) : h;
        if (place == 1) c.Front(cl.Select((l, i) => (Geo.Area(l.Select(j => c.P[j]).ToList()) > 0) == (i == 0) ? l : Enumerable.Reverse(l).ToList()).ToList(), hh);
        if (place == 2)
        {
            if (nx < 1 || ny < 1) (nx, ny) = ((int)Math.Ceiling((x1 - x0) / hh(o)), (int)Math.Ceiling((y1 - y0) / hh(o)));
            if (quads) (nx, ny) = ((nx + 1) / 2, (ny + 1) / 2);
            double dx = (x1 - x0) / nx, dy = (y1 - y0) / ny;
            for (int i = 0; i <= nx; i++)
                for (int j = 0; j <= ny; j++)
                {
                    V2 q = new(x0 + i * dx, y0 + j * dy);
                    if (bnd.All(s => Geo.SegDist(q, c.P[s.Item1], c.P[s.Item2]) > Math.Max(dx, dy) / 2)) c.Put(q);
                }
        }
        c.Refine(hh);
        var m = new Mesh();
        int Mid(int a, int b)
        {
            if (!mid.TryGetValue(K(a, b), out int r)) { mid[K(a, b)] = r = c.P.Count; c.P.Add((c.P[a] + c.P[b]) * 0.5); }
            return r;
        }
        foreach (var v in c.T.Where(t => !t.Dead && t.In).Select(t => t.V))
        {
            if (!quads) { m.E.Add(new[] { v[0], v[1], v[2], v[2] }); continue; }
            var e = new[] { Mid(v[0], v[1]), Mid(v[1], v[2]), Mid(v[2], v[0]) };
            int g = c.P.Count, r = Array.IndexOf(e, -1);
            c.P.Add((c.P[v[0]] + c.P[v[1]] + c.P[v[2]]) * (1.0 / 3));
            if (r < 0) for (int k = 0; k < 3; k++) m.E.Add(new[] { v[k], e[k], g, e[(k + 2) % 3] });
            else // the side an odd loop leaves unsplit: two quads and a triangle
            {
                int a = v[r], b = v[(r + 1) % 3], d = v[(r + 2) % 3], mb = e[(r + 1) % 3], md = e[(r + 2) % 3];
                m.E.AddRange(new[] { new[] { a, b, g, md }, new[] { b, mb, g, g }, new[] { d, md, g, mb } });
            }
        }
        progress?.Invoke(2, m.E.Count);
        foreach (var el in m.E) for (int k = 0; k < 4; k++) if (el[k] >= S) el[k] -= 3;
        m.N = c.P.Where((p, i) => i < S || i > S + 2).ToList();
        progress?.Invoke(3, m.E.Count);
        var old = m.N.ToList();
        bool Ok(int[] e) => Geo.Area(e.Distinct().Select(i => m.N[i]).ToList()) > 0;
        var ok = m.E.Where(Ok).ToList();
        if (smooth) Smooth(m, 0, 5, Enumerable.Range(0, m.N.Count).Select(i => i < S).ToArray());
        for (bool any = true; any;) // nodes of an element that smoothing turned over go back
        {
            any = false;
            foreach (var e in ok.Where(e => !Ok(e)))
                foreach (int i in e.Where(i => !m.N[i].Equals(old[i]))) { m.N[i] = old[i]; any = true; }
        }
        progress?.Invoke(4, m.E.Count);
        return m;
    }

    static (int, int) K(int a, int b) => a < b ? (a, b) : (b, a);

    // The start of every second node of a loop: the skipped nodes turn least, so corners are kept.
    static int Start(List<V2> P, List<int> l)
    {
        int n = l.Count;
        var turn = Enumerable.Range(0, n).Select(i =>
        {
            V2 a = P[l[i]] - P[l[(i + n - 1) % n]], b = P[l[(i + 1) % n]] - P[l[i]];
            return Math.Abs(Math.Atan2(V2.Cross(a, b), V2.Dot(a, b)));
        }).ToList();
        return Enumerable.Range(0, n).MinBy(s => Enumerable.Range(0, n / 2).Sum(i => turn[(s + 2 * i + 1) % n]) - 1e-9 * turn[s]);
    }

    // Every second node of a loop (from s) or chain; mid holds the skipped node of each coarse side, -1 where an odd count leaves none.
    static List<int> Every2(List<int> l, bool closed, Dictionary<(int, int), int> mid, int s)
    {
        int n = l.Count, m = closed ? n : n - 1;
        var c = new List<int>();
        for (int i = 0; i < m; i += 2)
        {
            c.Add(l[(s + i) % n]);
            mid[K(l[(s + i) % n], l[(s + Math.Min(i + 2, m)) % n])] = i + 1 < m ? l[(s + i + 1) % n] : -1;
        }
        if (!closed) c.Add(l[n - 1]);
        return c;
    }

    class Tri
    {
        public int[] V;
        public Tri[] N = new Tri[3];
        public bool Dead, In;
    }

    // A constrained Delaunay triangulation grown by Bowyer-Watson insertion; the outside is kept (a convex hull for walking), In marks the domain.
    class Cdt
    {
        public List<V2> P = new();
        public List<Tri> T = new();
        List<Tri> VT = new(); // a triangle at each node
        Dictionary<(double, double), int> ids = new();
        HashSet<(int, int)> Con = new();
        Tri last;
        Random rnd = new(1);

        public int Node(V2 p)
        {
            if (!ids.TryGetValue((p.X, p.Y), out int i)) { ids[(p.X, p.Y)] = i = P.Count; P.Add(p); }
            return i;
        }

        double Orient(int a, int b, V2 p) => V2.Cross(P[b] - P[a], p - P[a]);
        int Opp(Tri u, int b) => u.V[(Array.IndexOf(u.V, b) + 2) % 3];

        double InCircle(Tri t, V2 p)
        {
            V2 a = P[t.V[0]] - p, b = P[t.V[1]] - p, c = P[t.V[2]] - p;
            return V2.Dot(a, a) * V2.Cross(b, c) + V2.Dot(b, b) * V2.Cross(c, a) + V2.Dot(c, c) * V2.Cross(a, b);
        }

        public Tri Add(int a, int b, int c, bool inside)
        {
            var t = new Tri { V = new[] { a, b, c }, In = inside };
            T.Add(t);
            while (VT.Count < P.Count) VT.Add(null);
            foreach (int v in t.V) VT[v] = t;
            return last = t;
        }

        static void Link(Tri t, int k, Tri u)
        {
            t.N[k] = u;
            if (u != null) for (int j = 0; j < 3; j++) if (u.V[j] == t.V[(k + 1) % 3] && u.V[(j + 1) % 3] == t.V[k]) u.N[j] = t;
        }

        // The triangle holding p, by a randomized walk.
        public Tri Locate(V2 p)
        {
            var t = last;
            for (int g = 0, k = 0; g < 10000000 && k < 3; g++)
            {
                int r = rnd.Next(3);
                for (k = 0; k < 3; k++)
                {
                    int e = (r + k) % 3;
                    if (t.N[e] != null && Orient(t.V[e], t.V[(e + 1) % 3], p) < 0) { t = t.N[e]; break; }
                }
            }
            return t;
        }

        // Inserts node i into t's cavity, not crossing constrained edges; false (nothing changed) where the cavity is not star-shaped
        // or has a node nearer than r.
        public bool Insert(int i, Tri t, double r = 0)
        {
            V2 p = P[i];
            var cav = new List<Tri> { t };
            var inC = new HashSet<Tri> { t };
            var bd = new List<(int a, int b, Tri o)>();
            for (int q = 0; q < cav.Count; q++)
                for (int k = 0; k < 3; k++)
                {
                    Tri c = cav[q], u = c.N[k];
                    int a = c.V[k], b = c.V[(k + 1) % 3];
                    if (inC.Contains(u)) continue;
                    if (u != null && !Con.Contains(K(a, b)) && InCircle(u, p) > 0) { cav.Add(u); inC.Add(u); }
                    else bd.Add((a, b, u));
                }
            if (bd.Any(e => inC.Contains(e.o) || Orient(e.a, e.b, p) <= 0 || V2.Dist(P[e.a], p) < r)) return false;
            foreach (var c in cav) c.Dead = true;
            var by = new Dictionary<int, Tri>();
            foreach (var (a, b, o) in bd) Link(by[a] = Add(a, b, i, t.In), 0, o);
            foreach (var n in by.Values) Link(n, 1, by[n.V[1]]);
            return true;
        }

        // A new inner node at q (in t) unless outside or nearer than r to a node.
        public bool Put(V2 q, Tri t = null, double r = 0)
        {
            t ??= Locate(q);
            if (!t.In) return false;
            P.Add(q);
            if (Insert(P.Count - 1, t, r)) return true;
            P.RemoveAt(P.Count - 1);
            return false;
        }

        (Tri, int) Edge(int a, int b)
        {
            var t = VT[a];
            for (int g = 0; g < 10000 && t != null; g++)
            {
                int k = Array.IndexOf(t.V, a);
                if (t.V[(k + 1) % 3] == b) return (t, k);
                if ((t = t.N[(k + 2) % 3]) == VT[a]) break;
            }
            return (null, 0);
        }

        void Flip(Tri t, int k)
        {
            var u = t.N[k];
            int a = t.V[k], b = t.V[(k + 1) % 3], c = t.V[(k + 2) % 3], j = Array.IndexOf(u.V, b), d = u.V[(j + 2) % 3];
            Tri ta = t.N[(k + 2) % 3], tb = t.N[(k + 1) % 3], ua = u.N[(j + 1) % 3], ub = u.N[(j + 2) % 3];
            t.V = new[] { c, a, d };
            u.V = new[] { d, b, c };
            Link(t, 0, ta); Link(t, 1, ua); Link(t, 2, u); Link(u, 0, ub); Link(u, 1, tb);
            VT[a] = VT[c] = t;
            VT[b] = VT[d] = u;
        }

        // Makes a-b an edge by flipping the edges that cross it (Sloan); false where a node lies on it.
        public bool Recover(int a, int b)
        {
            Con.Add(K(a, b));
            if (Edge(a, b).Item1 != null || Edge(b, a).Item1 != null) return true;
            double Side(int v) => Orient(a, b, P[v]);
            var cur = VT[a];
            int e = Array.IndexOf(cur.V, a);
            while (!(Orient(a, cur.V[(e + 1) % 3], P[b]) > 0 && Orient(a, cur.V[(e + 2) % 3], P[b]) < 0))
            {
                if ((cur = cur.N[(e + 2) % 3]) == VT[a]) return false;
                e = Array.IndexOf(cur.V, a);
            }
            var q = new Queue<(int, int)>();
            for (e = (e + 1) % 3; ; )
            {
                int x = cur.V[e], y = cur.V[(e + 1) % 3];
                q.Enqueue((x, y));
                cur = cur.N[e];
                int j = Array.IndexOf(cur.V, y), r = cur.V[(j + 2) % 3];
                if (r == b) break;
                if (Side(r) == 0) return false;
                e = Math.Sign(Side(r)) == Math.Sign(Side(x)) ? (j + 2) % 3 : (j + 1) % 3;
            }
            for (int g = 0; q.Count > 0; g++)
            {
                var (x, y) = q.Dequeue();
                var (s, k) = Edge(x, y);
                int c = s.V[(k + 2) % 3], d = Opp(s.N[k], y);
                if (g > 1000000) return false;
                if (Orient(c, d, P[x]) * Orient(c, d, P[y]) >= 0) { q.Enqueue((x, y)); continue; }
                Flip(s, k);
                if (c != a && d != a && c != b && d != b && Side(c) * Side(d) < 0) q.Enqueue((c, d));
            }
            return true;
        }

        // Inside: an odd number of boundary edges crossed from the super triangle.
        public void Classify(HashSet<(int, int)> bnd, int super)
        {
            var seen = new HashSet<Tri>();
            var cur = new List<Tri> { VT[super] };
            for (bool inside = false; cur.Count > 0; inside = !inside)
            {
                var (next, st) = (new List<Tri>(), cur);
                while (st.Count > 0)
                {
                    var t = st[^1];
                    st.RemoveAt(st.Count - 1);
                    if (!seen.Add(t)) continue;
                    t.In = inside;
                    for (int k = 0; k < 3; k++)
                        if (t.N[k] != null && !seen.Contains(t.N[k])) (bnd.Contains(K(t.V[k], t.V[(k + 1) % 3])) ? next : st).Add(t.N[k]);
                }
                cur = next;
            }
        }

        // Rows offset inward from the loops (the domain on their left) k h away, resampled at h, a node kept where none is nearer than 0.7 h.
        public void Front(List<List<int>> loops, Func<V2, double> h)
        {
            static V2 U(V2 v) => v * (1 / Math.Max(v.Len, 1e-300));
            for (int k = 1, added = 1; added > 0 && k < 100000; k++)
            {
                added = 0;
                foreach (var l in loops)
                {
                    int n = l.Count;
                    var row = Enumerable.Range(0, n).Select(i =>
                    {
                        V2 p = P[l[i]], d = U(p - P[l[(i + n - 1) % n]]) + U(P[l[(i + 1) % n]] - p);
                        return p + U(new V2(-d.Y, d.X)) * (k * h(p));
                    }).ToList();
                    for (int i = 0; i < n; i++)
                    {
                        V2 a = row[i], b = row[(i + 1) % n];
                        int m = Math.Max(1, (int)Math.Round(V2.Dist(a, b) / h(a)));
                        for (int s = 0; s < m; s++)
                        {
                            V2 q = a + (b - a) * (s / (double)m);
                            if (Put(q, null, 0.7 * h(q))) added++;
                        }
                    }
                }
            }
        }

        // Delaunay refinement: a node at the centroid of each triangle larger than h (longest side over 1.5 h, centroid 0.2 h from its sides).
        public void Refine(Func<V2, double> h)
        {
            V2 Cen(Tri t) => (P[t.V[0]] + P[t.V[1]] + P[t.V[2]]) * (1.0 / 3);
            bool Big(Tri t)
            {
                double l = Enumerable.Range(0, 3).Max(k => V2.Dist(P[t.V[k]], P[t.V[(k + 1) % 3]])), hc = h(Cen(t));
                return !t.Dead && t.In && l > 1.5 * hc && Orient(t.V[0], t.V[1], P[t.V[2]]) / (3 * l) > 0.2 * hc;
            }
            for (int pass = 0, added = 1; added > 0 && pass < 100; pass++)
            {
                T.RemoveAll(t => t.Dead);
                added = T.Where(Big).ToList().Count(t => Big(t) && Put(Cen(t), t));
            }
        }
    }

    // The nodes on an edge of one element (the mesh's boundary).
    public static bool[] BoundaryNodes(Mesh m)
    {
        var cnt = new Dictionary<(int, int), int>();
        foreach (var e in m.E)
            for (int k = 0; k < 4; k++)
            {
                int a = e[k], b = e[(k + 1) % 4];
                if (a == b) continue;
                var key = (Math.Min(a, b), Math.Max(a, b));
                cnt[key] = cnt.GetValueOrDefault(key) + 1;
            }
        var bd = new bool[m.N.Count];
        foreach (var (k, c) in cnt) if (c == 1) bd[k.Item1] = bd[k.Item2] = true;
        return bd;
    }

    // alg 0: Laplacian smoothing of the interior nodes; 1: the same, undoing a move that lowers an element's smallest angle. fix: nodes kept besides the boundary.
    public static void Smooth(Mesh m, int alg, int iters = 5, bool[] fix = null)
    {
        var bd = BoundaryNodes(m);
        var nb = new List<int>[m.N.Count];
        var els = new List<int[]>[m.N.Count];
        for (int i = 0; i < nb.Length; i++) { nb[i] = new(); els[i] = new(); }
        foreach (var e in m.E)
            for (int k = 0; k < 4; k++)
            {
                int a = e[k], b = e[(k + 1) % 4];
                if (!els[a].Contains(e)) els[a].Add(e);
                if (a != b && !nb[a].Contains(b)) { nb[a].Add(b); nb[b].Add(a); }
            }
        double MinAng(int i) => els[i].Min(e => MeshOps.Quality(e.Distinct().Select(n => m.N[n]).ToList(), 1));
        for (int it = 0; it < iters; it++)
            for (int i = 0; i < m.N.Count; i++)
            {
                if (bd[i] || fix != null && fix[i] || nb[i].Count == 0) continue;
                V2 old = m.N[i], s = new();
                foreach (int j in nb[i]) s += m.N[j];
                double q = alg == 1 ? MinAng(i) : 0;
                m.N[i] = s * (1.0 / nb[i].Count);
                if (alg == 1 && MinAng(i) < q) m.N[i] = old;
            }
    }
}
