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
    public static bool Valid(Mesh m) => throw new NotImplementedException();

    // Doublets and 3-3 diamonds removed, then smoothing; nodes and elements renumbered without gaps.
    public static void CleanUp(Mesh m) => throw new NotImplementedException();
}
