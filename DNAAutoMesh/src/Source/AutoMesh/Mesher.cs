namespace automesh2dcs;

// The one mesher of both wrappers.
public static class Mesher
{
    // loops: boundary node loops (kept), outer first, then holes; pts, chains: fixed inner nodes and chains; place: 0 Delaunay, 1 front, 2 nx x ny grid.
    // Nodes: the loops', pts', chains' (shared ones once), then inner ones; null where a loop or chain cannot be recovered.
    public static Mesh Run(List<List<V2>> loops, List<V2> pts, List<List<V2>> chains, Func<V2, double> h, int place, bool quads,
        int nx = 0, int ny = 0, Action<int, int> progress = null)
    {
        quads &= loops.All(l => l.Count >= 5); // under 5 nodes: no quad split
        var c = new Cdt { Loops = loops };
        var mid = new Dictionary<(int, int), int>();
        // Nodes are shared only on exactly equal coordinates; there is no tolerance.
        var ids = new Dictionary<(double, double), int>();
        int Node(V2 p) => At(c.P, ids, p);
        var cl = loops.Select(l => l.Select(Node).ToList()).ToList();
        var fixd = pts.Select(Node).ToList();
        var cc = chains.Select(l => l.Select(Node).ToList()).ToList();
        // Nodes below S are the given ones and are never smoothed. The super triangle takes S to
        // S+2.
        int S = c.P.Count;
        if (quads)
        {
            // For quads, each loop keeps every second node, and every triangle is later split into
            // quads through its side mid-nodes; hence hh doubles h. The sign factor makes a turn
            // away from the domain negative for the outer loop and for holes.
            cl = cl.Select((l, k) => Every2(l, true, mid, Start(c.P, l), i => Turn(c.P, l, i) * (Geo.Area(loops[k]) > 0 == k < 1 ? 1 : -1) < -Math.PI / 3)).ToList();
            cc = cc.Select(l => Every2(l, false, mid, 0, _ => false)).ToList();
        }
        // 30 times the box plus 1, so the super triangle holds every node even when the box has
        // zero size.
        double x0 = c.P.Min(p => p.X), x1 = c.P.Max(p => p.X), y0 = c.P.Min(p => p.Y), y1 = c.P.Max(p => p.Y), D = Math.Max(x1 - x0, y1 - y0) * 30 + 1;
        V2 o = new((x0 + x1) / 2, (y0 + y1) / 2);
        c.P.AddRange(new[] { o + new V2(-D, -D), o + new V2(D, -D), o + new V2(0, D) });
        c.Add(S, S + 1, S + 2, false);
        foreach (int i in cl.Concat(cc).SelectMany(l => l).Concat(fixd).Distinct())
            if (!c.Insert(i, c.Locate(c.P[i]))) return null;
        var bnd = cl.SelectMany(l => l.Select((a, i) => K(a, l[(i + 1) % l.Count]))).ToHashSet();
        // Boundary sides and each chain's consecutive pairs are forced as edges. One failure gives
        // null.
        if (!bnd.Concat(cc.SelectMany(l => l.Skip(1).Select((b, i) => K(l[i], b)))).ToList().All(s => c.Recover(s.Item1, s.Item2))) return null;
        var polys = cl.Select(l => l.Select(i => c.P[i]).ToList()).ToList();
        // Even-odd count over the loops, so triangles in holes are out.
        foreach (var t in c.T) t.In = polys.Count(l => Geo.Inside(l, c.Cen(t.V))) % 2 == 1;
        Func<V2, double> hh = quads ? p => 2 * h(p) : h;
        // Front expects the domain on the loops' left: outer counter-clockwise, holes clockwise.
        if (place == 1) c.Front(cl.Select((l, i) => (Geo.Area(polys[i]) > 0) == (i == 0) ? l : Enumerable.Reverse(l).ToList()).ToList(), hh);
        if (place == 2)
        {
            // Counts are halved, rounding up, because each triangle is split into quads of half
            // its size.
            if (quads) (nx, ny) = ((nx + 1) / 2, (ny + 1) / 2);
            double dx = (x1 - x0) / nx, dy = (y1 - y0) / ny;
            // Column i / (ny+1), row i % (ny+1). Example: nx = 2, ny = 1 gives 6 points.
            foreach (var q in Enumerable.Range(0, (nx + 1) * (ny + 1)).Select(i => new V2(x0 + i / (ny + 1) * dx, y0 + i % (ny + 1) * dy)))
                if (bnd.All(s => Geo.SegDist(q, c.P[s.Item1], c.P[s.Item2]) > Math.Max(dx, dy) / 2)) c.Put(q);
        }
        c.Refine(hh);
        var m = new Mesh();
        foreach (var v in c.T.Where(t => !t.Dead && t.In).Select(t => t.V))
        {
            if (!quads) { m.E.Add(new[] { v[0], v[1], v[2], v[2] }); continue; }
            var e = v.Select((a, k) => Mid(c.P, mid, a, v[(k + 1) % 3])).ToArray();
            int g = c.P.Count;
            c.P.Add(c.Cen(v));
            // three quads; an odd loop's unsplit side (-1) gives two quads and a triangle
            for (int k = 0; k < 3; k++) m.E.Add(new[] { v[k], e[k] < 0 ? v[(k + 1) % 3] : e[k], g, e[(k + 2) % 3] < 0 ? g : e[(k + 2) % 3] });
        }
        progress?.Invoke(2, m.E.Count);
        // Indices at S and above drop by 3 to close the gap left by the super triangle's nodes.
        foreach (var el in m.E) for (int k = 0; k < 4; k++) if (el[k] >= S) el[k] -= 3;
        m.N = c.P.Where((p, i) => i < S || i > S + 2).ToList();
        progress?.Invoke(3, m.E.Count);
        Smooth(m, 0, 5, Enumerable.Range(0, m.N.Count).Select(i => i < S).ToArray());
        progress?.Invoke(4, m.E.Count);
        return m;
    }

    static (int, int) K(int a, int b) => a < b ? (a, b) : (b, a);

    // p's node in n, added if new.
    public static int At(List<V2> n, Dictionary<(double, double), int> at, V2 p)
    {
        // Keyed on exact coordinates.
        if (!at.TryGetValue((p.X, p.Y), out int i)) { at[(p.X, p.Y)] = i = n.Count; n.Add(p); }
        return i;
    }

    // The mid-node of a-b, added once.
    public static int Mid(List<V2> n, Dictionary<(int, int), int> mid, int a, int b)
    {
        // Coarse sides are pre-filled by Every2 with their skipped node, or -1 for none, and are
        // returned as they are.
        if (!mid.TryGetValue(K(a, b), out int r)) { mid[K(a, b)] = r = n.Count; n.Add((n[a] + n[b]) * 0.5); }
        return r;
    }

    // The loop's turn at its node i, to the left positive.
    static double Turn(List<V2> P, List<int> l, int i)
    {
        int n = l.Count;
        V2 a = P[l[i % n]] - P[l[(i + n - 1) % n]], b = P[l[(i + 1) % n]] - P[l[i % n]];
        return Math.Atan2(V2.Cross(a, b), V2.Dot(a, b));
    }

    // Every second node starts here: the skipped nodes turn least.
    static int Start(List<V2> P, List<int> l)
    {
        double T(int i) => Math.Abs(Turn(P, l, i));
        // The start whose skipped nodes (odd offsets) turn least in total. Ties go to the start
        // with the larger turn.
        return Enumerable.Range(0, l.Count).MinBy(s => Enumerable.Range(0, l.Count / 2).Sum(i => T(s + 2 * i + 1)) - 1e-9 * T(s));
    }

    // Every second node from s, never skipping a sharp one (turning outward by over 60 degrees); mid: each coarse side's skipped node, -1 for none.
    static List<int> Every2(List<int> l, bool closed, Dictionary<(int, int), int> mid, int s, Func<int, bool> sharp)
    {
        int n = l.Count, m = closed ? n : n - 1;
        var c = new List<int>();
        for (int i = 0, j; i < m; i = j)
        {
            // A sharp next node forces a one-step side. The last side is clipped at m, so an odd
            // loop gets one one-step side.
            j = Math.Min(sharp(s + i + 1) ? i + 1 : i + 2, m);
            c.Add(l[(s + i) % n]);
            mid[K(l[(s + i) % n], l[(s + j) % n])] = j > i + 1 ? l[(s + i + 1) % n] : -1;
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

    // Constrained Delaunay by Bowyer-Watson inside a super triangle; In marks the domain.
    class Cdt
    {
        public List<V2> P = new();
        public List<List<V2>> Loops; // the given loops: no inner node outside them or nearer than r to their nodes
        public List<Tri> T = new();
        Dictionary<int, Tri> VT = new(); // a triangle at each node
        HashSet<(int, int)> Con = new();
        Tri last;
        Random rnd = new(1);

        public V2 Cen(int[] v) => (P[v[0]] + P[v[1]] + P[v[2]]) * (1.0 / 3);
        double Orient(int a, int b, V2 p) => V2.Cross(P[b] - P[a], p - P[a]);

        double InCircle(Tri t, V2 p)
        {
            V2 a = P[t.V[0]] - p, b = P[t.V[1]] - p, c = P[t.V[2]] - p;
            return V2.Dot(a, a) * V2.Cross(b, c) + V2.Dot(b, b) * V2.Cross(c, a) + V2.Dot(c, c) * V2.Cross(a, b);
        }

        public Tri Add(int a, int b, int c, bool inside)
        {
            var t = new Tri { V = new[] { a, b, c }, In = inside };
            T.Add(t);
            foreach (int v in t.V) VT[v] = t;
            return last = t;
        }

        static void Link(Tri t, int k, Tri u)
        {
            t.N[k] = u;
            // Also sets u's link back to t on u's matching side, which runs the other way.
            if (u != null) for (int j = 0; j < 3; j++) if (u.V[j] == t.V[(k + 1) % 3] && u.V[(j + 1) % 3] == t.V[k]) u.N[j] = t;
        }

        // The triangle holding p, by a randomized walk that never steps back (it ends in any triangulation).
        public Tri Locate(V2 p)
        {
            Tri t = last, back = null;
            // Stops when p lies on no side's right: p is in or on t. Side e runs V[e] to V[e+1],
            // and N[e] lies across it.
            for (int k = 0; k < 3;)
            {
                int r = rnd.Next(3);
                for (k = 0; k < 3; k++)
                {
                    int e = (r + k) % 3;
                    if (t.N[e] != null && t.N[e] != back && Orient(t.V[e], t.V[(e + 1) % 3], p) < 0) { back = t; t = t.N[e]; break; }
                }
            }
            return t;
        }

        // Node i into t's cavity (not across constraints); false, nothing changed, where not star-shaped or a node is nearer than r.
        public bool Insert(int i, Tri t, double r = 0)
        {
            V2 p = P[i];
            var cav = new List<Tri> { t };
            var bd = new List<(int a, int b, Tri o)>();
            for (int q = 0; q < cav.Count; q++)
                for (int k = 0; k < 3; k++)
                {
                    Tri c = cav[q], u = c.N[k];
                    int a = c.V[k], b = c.V[(k + 1) % 3];
                    if (cav.Contains(u)) continue;
                    // The cavity grows across non-constraint sides into neighbours whose
                    // circumcircle holds p.
                    if (u != null && !Con.Contains(K(a, b)) && InCircle(u, p) > 0) cav.Add(u);
                    else bd.Add((a, b, u));
                }
            // Rejected where the cavity encloses a triangle outside it, p is not strictly left of
            // every boundary side, or a boundary node is nearer than r.
            if (bd.Any(e => cav.Contains(e.o) || Orient(e.a, e.b, p) <= 0 || V2.Dist(P[e.a], p) < r)) return false;
            foreach (var c in cav) c.Dead = true;
            var by = new Dictionary<int, Tri>();
            // Triangle (a, b, i). Side 0 links to the outside neighbour, and the triangle is keyed
            // by a.
            foreach (var (a, b, o) in bd) Link(by[a] = Add(a, b, i, t.In), 0, o);
            // Side 1 runs b to i; across it lies the new triangle that starts at b.
            foreach (var n in by.Values) Link(n, 1, by[n.V[1]]);
            return true;
        }

        // A new inner node at q unless outside or nearer than r to a node.
        public bool Put(V2 q, Tri t = null, double r = 0)
        {
            t ??= Locate(q);
            // Outside means a triangle not In, or even parity over Loops.
            if (!t.In || Loops.Count(l => Geo.Inside(l, q)) % 2 == 0 || Loops.Any(l => l.Any(v => V2.Dist(v, q) < r))) return false;
            P.Add(q);
            if (Insert(P.Count - 1, t, r)) return true;
            // Removed again, so P holds no node that is not in the triangulation.
            P.RemoveAt(P.Count - 1);
            return false;
        }

        // The triangle with the side a-b (directed), by turning around a.
        (Tri, int) Edge(int a, int b)
        {
            for (var t = VT[a]; ;)
            {
                int k = Array.IndexOf(t.V, a);
                if (t.V[(k + 1) % 3] == b) return (t, k);
                // Turns around a through side k+2 (into a). Coming back to the start means no side
                // a-b exists.
                if ((t = t.N[(k + 2) % 3]) == VT[a]) return (null, 0);
            }
        }

        // a-b made an edge by flipping the edges crossing it; false where a node lies on it.
        public bool Recover(int a, int b)
        {
            // Recorded before flipping, so later insertions cannot cross it.
            Con.Add(K(a, b));
            if (Edge(a, b).Item1 != null) return true;
            bool Crosses(int x, int y) => Orient(a, b, P[x]) * Orient(a, b, P[y]) < 0 && Orient(x, y, P[a]) * Orient(x, y, P[b]) < 0;
            var q = new Queue<(int, int)>(T.Where(t => !t.Dead).SelectMany(t => t.V.Select((x, k) => (x, t.V[(k + 1) % 3]))).Where(e => e.Item1 < e.Item2 && Crosses(e.Item1, e.Item2)));
            // The cap stops endless requeueing.
            for (int g = 0; q.Count > 0 && g < 1000000; g++)
            {
                var (x, y) = q.Dequeue();
                var (s, k) = Edge(x, y);
                var u = s.N[k];
                int c = s.V[(k + 2) % 3], j = Array.IndexOf(u.V, y), d = u.V[(j + 2) % 3];
                // A non-convex quad cannot be flipped yet; the edge goes to the back of the queue.
                if (Orient(c, d, P[x]) * Orient(c, d, P[y]) >= 0) { q.Enqueue((x, y)); continue; }
                Tri sa = s.N[(k + 2) % 3], sb = s.N[(k + 1) % 3], ua = u.N[(j + 1) % 3], ub = u.N[(j + 2) % 3];
                // x-y is replaced by c-d, and neighbours and node triangles are relinked.
                s.V = new[] { c, x, d };
                u.V = new[] { d, y, c };
                Link(s, 0, sa); Link(s, 1, ua); Link(s, 2, u); Link(u, 0, ub); Link(u, 1, sb);
                VT[x] = VT[c] = s;
                VT[y] = VT[d] = u;
                // The new diagonal is queued again while it still crosses a-b.
                if (Crosses(c, d)) q.Enqueue((c, d));
            }
            return Edge(a, b).Item1 != null;
        }

        // Rows offset k h inward (domain on the loops' left), a node kept where none is nearer than 0.7 h.
        public void Front(List<List<int>> loops, Func<V2, double> h)
        {
            // A zero vector stays zero.
            static V2 U(V2 v) => v * (1 / Math.Max(v.Len, 1e-300));
            // Rows continue until a row adds no node.
            for (int k = 1, added = 1; added > 0; k++)
                added = loops.Sum(l => l.Select((v, i) =>
                {
                    // The sum of unit in- and out-directions, turned left, points into the domain.
                    V2 p = P[v], d = U(p - P[l[(i + l.Count - 1) % l.Count]]) + U(P[l[(i + 1) % l.Count]] - p);
                    return p + U(new V2(-d.Y, d.X)) * (k * h(p));
                }).Count(q => Put(q, null, 0.7 * h(q))));
        }

        // A node at the centroid of each triangle larger than h.
        public void Refine(Func<V2, double> h)
        {
            bool Big(Tri t)
            {
                double l = Enumerable.Range(0, 3).Max(k => V2.Dist(P[t.V[k]], P[t.V[(k + 1) % 3]])), hc = h(Cen(t.V));
                // Orient / (3 l) is a third of the height over the longest side, so the height
                // must exceed 0.6 h; slivers are skipped.
                return !t.Dead && t.In && l > 1.5 * hc && Orient(t.V[0], t.V[1], P[t.V[2]]) / (3 * l) > 0.2 * hc;
            }
            // Re-checked because an insertion earlier in the pass can kill a listed triangle.
            while (T.Where(Big).ToList().Count(t => Big(t) && Put(Cen(t.V), t, 0.3 * h(Cen(t.V)))) > 0) { }
        }
    }

    static IEnumerable<(int, int)> Sides(Mesh m) => m.E.SelectMany(e => e.Select((a, k) => K(a, e[(k + 1) % 4]))).Where(s => s.Item1 != s.Item2);

    // The nodes on the mesh's boundary.
    public static bool[] BoundaryNodes(Mesh m)
    {
        var bd = new bool[m.N.Count];
        // A side in exactly one element.
        foreach (var g in Sides(m).GroupBy(s => s).Where(g => g.Count() == 1)) bd[g.Key.Item1] = bd[g.Key.Item2] = true;
        return bd;
    }

    // alg 0: Laplacian on inner nodes but fix; 1: also undoing a move that lowers the smallest angle. A move turning an element over is undone.
    public static void Smooth(Mesh m, int alg, int iters = 5, bool[] fix = null)
    {
        var bd = BoundaryNodes(m);
        var nb = m.N.Select(_ => new List<int>()).ToArray();
        var els = m.N.Select(_ => new List<int[]>()).ToArray();
        foreach (var (a, b) in Sides(m).Distinct()) { nb[a].Add(b); nb[b].Add(a); }
        foreach (var e in m.E) foreach (int n in e.Distinct()) els[n].Add(e);
        List<V2> Pts(int[] e) => e.Distinct().Select(n => m.N[n]).ToList();
        double MinAng(int i) => els[i].Min(e => MeshOps.Quality(Pts(e), 1));
        for (int it = 0; it < iters; it++)
            for (int i = 0; i < m.N.Count; i++)
            {
                if (bd[i] || fix?[i] == true || nb[i].Count == 0) continue;
                V2 old = m.N[i];
                double q = alg == 1 ? MinAng(i) : 0;
                m.N[i] = nb[i].Aggregate(new V2(), (s, j) => s + m.N[j]) * (1.0 / nb[i].Count);
                // An undone move is either (alg 1 and the smallest angle lowered) or any element
                // with area not above 0.
                if (alg == 1 && MinAng(i) < q || els[i].Any(e => Geo.Area(Pts(e)) <= 0)) m.N[i] = old;
            }
    }
}
