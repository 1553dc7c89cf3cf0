using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// Element quality, validity and cleanup of a mesh; shared by automesh2dui, automesh2d and quadopt.
public static class MeshOps
{
    // type 0: longest over shortest edge, 1: smallest interior angle, 2: largest interior angle (degrees).
    public static double Quality(IList<V2> el, int type) => throw new NotImplementedException();

    // Every element counter-clockwise with positive area, every edge in one or two elements.
    public static bool Valid(Mesh m) => throw new NotImplementedException();

    // Doublets and 3-3 diamonds removed, then smoothing; nodes and elements renumbered without gaps.
    public static void CleanUp(Mesh m) => throw new NotImplementedException();
}
