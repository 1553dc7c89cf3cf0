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

    // alg 0: Laplacian smoothing of the interior nodes (not on an edge of one element); 1: the same, undoing a move that lowers an element's smallest angle.
    public static void Smooth(Mesh m, int alg, int iters = 5) => throw new NotImplementedException();
}
