using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// The one mesher of both wrappers.
public static class Mesher
{
    // loops: boundary node loops, the outer counter-clockwise first, holes clockwise; their nodes are never moved, split or added to.
    // pts: fixed inner nodes; chains: fixed inner node chains (constraint lines); h: the size wanted at a place.
    // place: 0 Delaunay refinement, 1 advancing front, 2 grid of nx x ny; quads: split into quads, else triangles; smooth: smoothing at the end.
    // progress(stage, numel): stage 2 inner nodes, 3 elements, 4 smoothing.
    // The result's nodes are the loops' nodes in order, then pts, the chains' nodes, then the inner nodes.
    public static Mesh Run(List<List<V2>> loops, List<V2> pts, List<List<V2>> chains, Func<V2, double> h, int place, bool quads, bool smooth = true,
        int nx = 0, int ny = 0, Action<int, int> progress = null) => throw new NotImplementedException();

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
