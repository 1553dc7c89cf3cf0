/*
 * Builds structured (transfinite) meshes on four-sided, single-loop domains, swaps triangle
 * diagonals to raise element quality, and passes cleanup, smoothing, validity and quality queries
 * on to MeshOps and Mesher. Structured gives each side a node count and fills the interior by
 * interpolation. It writes quads or triangle pairs into the domain's Msh. The thin-wall and
 * concrete variants fall back to paving through MeshDomain when Structured returns nonzero.
 */
namespace automesh2dcs;

// Element quality, mesh validity, cleanup, smoothing and structured meshes.
public partial class MeshModel
{
    public int GenerateStructuredMesh(int dno, double size, int iopt) => Structured(dno, size, iopt, false);
    /// <summary>
    /// Domains are numbered 1..Dms.Count; the result counts the ones whose structured meshing did
    /// not return 0.
    /// </summary>
    public int GenerateAllStructuredMesh(double size, int iopt) => Enumerable.Range(1, Dms.Count).Count(d => GenerateStructuredMesh(d, size, iopt) != 0);
    /// <summary>
    /// On failure the domain is paved instead, with the size capped by GetDomainApprThickness.
    /// </summary>
    public int GenerateMeshForThinWall(int dno, double size) => Structured(dno, size, 0, true) == 0 ? 0 : Paved(dno, Math.Min(size, GetDomainApprThickness(dno)));
    public int GenerateMeshForConcrete(int dno, double size) => Structured(dno, size, 0, false) == 0 ? 0 : Paved(dno, size);
    /// <summary>
    /// Constant-size paving: place 1 with quads on in MeshDomain.
    /// </summary>
    int Paved(int dno, double h) => MeshDomain(dno, 1, true, _ => h);

    public void MeshTopologyCleanUp() => MeshTopologyCleanUp(0);
    public void MeshTopologyCleanUp(int dno) => MeshOps.CleanUp(M(dno));
    /// <summary>
    /// Works on the domain's own mesh through D, not through M, so 0 is not routed to Whole here.
    /// </summary>
    public void SmoothMesh(int dno, int alg) => Mesher.Smooth(D(dno).Msh, alg);
    public bool CheckMeshValid(int dno) => MeshOps.Valid(M(dno));
    public bool CheckMeshValid() => CheckMeshValid(0);
    public double GetElementQuality(int iQtype, int elno) => GetElementQuality(0, iQtype, elno);
    public double GetElementQuality(int dno, int iQtype, int elno) => MeshOps.Quality(Corners(dno, elno), iQtype);

    // Swaps the shared edge of two triangles p q r and q p s where that raises the worse of their two qualities of type alg.
    public void LocalImprove(int dno, int alg)
    {
        var m = D(dno).Msh;
        // Scores a triangle so that larger is better: non-positive area scores -1e9, so a swap
        // that would create one is never taken. Otherwise the quality is used, with its sign
        // flipped for any alg other than 1.
        double S(params int[] t) => Geo.Area(MeshOps.Corners(m, t)) <= 0 ? -1e9 : (alg == 1 ? 1 : -1) * MeshOps.Quality(MeshOps.Corners(m, t), alg);
        // Full passes repeat until one pass makes no swap.
        for (bool again = true; again;)
        {
            again = false;
            // Maps a directed edge (p, q) to the triangle holding it; the neighbour is found
            // through the reverse edge (q, p), so only neighbours with matching orientation pair
            // up.
            var tri = new Dictionary<(int, int), int>();
            for (int i = 0; i < m.E.Count; i++)
                for (int k = 0; k < 3 && m.E[i][2] == m.E[i][3]; k++)
                {
                    int p = m.E[i][k], q = m.E[i][(k + 1) % 3], r = m.E[i][(k + 2) % 3];
                    // The first triangle to reach an edge registers it; the second one is checked
                    // for a swap.
                    if (!tri.TryGetValue((q, p), out int j)) { tri[(p, q)] = i; continue; }
                    // s is the neighbour's corner opposite the shared edge.
                    int s = m.E[j].First(n => n != p && n != q);
                    // The 1e-9 margin keeps ties from swapping back and forth between passes.
                    if (Math.Min(S(r, p, s), S(s, q, r)) <= Math.Min(S(p, q, r), S(q, p, s)) + 1e-9) continue;
                    // The diagonal p-q becomes r-s; the repeated last id keeps the
                    // triangle-in-four-slots form.
                    m.E[i] = new[] { r, p, s, s };
                    m.E[j] = new[] { s, q, r, r };
                    // Stored indices may now name changed triangles, so the map is dropped; later
                    // triangles in the pass register their edges again.
                    tri.Clear();
                    again = true;
                }
        }
    }

    // Transfinite mesh of a one-loop domain whose corners give four ends; sides that have nodes keep them, the others get counts from size
    // (thin: one element across the shorter pair). 0 done, 1 not four ends, 2 opposite sides' nodes differ.
    int Structured(int dno, double size, int iopt, bool thin)
    {
        var d = D(dno);
        // Vertex types are computed on demand; type-1 vertices are the four ends.
        if (d.VType == null) AutoCalVertexType(dno);
        var lp = d.Loops[0];
        var ends = Enumerable.Range(0, lp.Count).Where(i => d.VType[0][i] == 1).ToList();
        if (d.Loops.Count != 1 || ends.Count != 4) return 1;
        // Side k holds the loop entries from ends[k] up to, but not including, ends[k+1], with
        // wrap-around. Example: 6 entries with ends 0,2,3,5 give sides {0,1}, {2}, {3,4}, {5}.
        var sd = Enumerable.Range(0, 4).Select(k => Enumerable.Range(ends[k], (ends[(k + 1) % 4] - ends[k] + lp.Count) % lp.Count).Select(i => lp[i % lp.Count]).ToList()).ToList();
        // A side counts as pre-meshed only when every one of its lines has nodes; its intervals
        // are then summed, otherwise 0.
        int Has(int k) => sd[k].All(e => e.L.Nodes.Count > 1) ? sd[k].Sum(e => e.L.Nodes.Count - 1) : 0;
        double SL(int k) => sd[k].Sum(e => Len(e.L));
        var n = new int[2];
        for (int k = 0; k < 2; k++)
        {
            int a = Has(k), b = Has(k + 2), m = Math.Max(sd[k].Count, sd[k + 2].Count), h = Math.Max(a, b);
            // Returns 2 when opposite pre-meshed sides disagree, or when a count is below the
            // number of lines on the side, since each line needs at least one interval.
            if (a > 0 && b > 0 && a != b || h > 0 && h < m) return 2;
            // Takes the existing count if there is one; a thin domain's shorter pair gets m;
            // otherwise the pair's mean length over size, at least m. Example: lengths 10 and 14
            // with size 2 give 6.
            n[k] = h > 0 ? h : thin && SL(k) + SL(k + 2) < SL(1 - k) + SL(3 - k) ? m : Math.Max(m, (int)Math.Round((SL(k) + SL(k + 2)) / 2 / size));
        }
        foreach (int k in Enumerable.Range(0, 4).Where(s => Has(s) == 0))
            for (int i = 0, prev = 0, c = sd[k].Count, nk = n[k % 2]; i < c; i++)
            {
                // Intervals are shared out by cumulative length; the clamp gives each line at
                // least one and leaves enough for the rest. Example: nk 5 with lengths 1 and 3
                // gives 1 and then 4.
                int to = Math.Clamp((int)Math.Round(nk * sd[k].Take(i + 1).Sum(e => Len(e.L)) / SL(k)), prev + 1, nk - c + 1 + i);
                sd[k][i].L.Nodes = Enumerable.Range(0, to - prev + 1).Select(j => j / (double)(to - prev)).ToList();
                prev = to;
            }
        // Each later line's first node repeats the previous line's end, so it is skipped.
        var sp = sd.Select(s => s.SelectMany((e, i) => LineNodes(e.L, e.Rev).Skip(i > 0 ? 1 : 0)).ToList()).ToList();
        // T and L run in loop order, so they are read backwards below as T[nu - i] and L[nv - j].
        List<V2> B = sp[0], R = sp[1], T = sp[2], L = sp[3];
        int nu = n[0], nv = n[1];
        var msh = d.Msh = new Mesh();
        for (int j = 0; j <= nv; j++)
            for (int i = 0; i <= nu; i++)
            {
                double u = i / (double)nu, v = j / (double)nv;
                // Border rows and columns copy the side nodes. Interior nodes follow a Coons
                // patch: the blends of opposite sides minus the bilinear blend of the four
                // corners.
                msh.N.Add(j == 0 ? B[i] : j == nv ? T[nu - i] : i == 0 ? L[nv - j] : i == nu ? R[j] : B[i] * (1 - v) + T[nu - i] * v + L[nv - j] * (1 - u) + R[j] * u
                    - (B[0] * ((1 - u) * (1 - v)) + B[nu] * (u * (1 - v)) + T[0] * (u * v) + T[nu] * ((1 - u) * v)));
                if (i == nu || j == nv) continue;
                // Nodes are numbered row by row; a, b, c, e are the cell's lower-left,
                // lower-right, upper-right and upper-left.
                int a = j * (nu + 1) + i, b = a + 1, c = b + nu + 1, e = a + nu + 1;
                // With any iopt other than 0, each cell is split along a-c into two triangles
                // stored with a repeated last id.
                if (iopt == 0) msh.E.Add(new[] { a, b, c, e });
                else { msh.E.Add(new[] { a, b, c, c }); msh.E.Add(new[] { a, c, e, e }); }
            }
        return 0;
    }
}
