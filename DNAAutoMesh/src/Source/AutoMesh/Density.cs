namespace automesh2dcs;

// The density field: sizes at the Nx x Ny nodes of a grid (rows upward), read bilinearly.
public partial class RegionMesher
{
    int Nx = 50, Ny = 50, Numel;
    double Ratio = 1.2, Bnd, X0, Y0, X1, Y1;
    double[] Field;
    List<(double S, List<V2> P)> Windows = new();
    List<(V2 P, double S)> DensityPoints = new();

    public void dst_SetGridNumber(int nGridX, int nGridY) => (Nx, Ny) = (nGridX, nGridY);
    public void dst_SetParameters(int numel, double ratio, double bnd_mshSize) => (Numel, Ratio, Bnd) = (numel, ratio, bnd_mshSize);
    public void dst_AddADensityWindow(double size, int n, double[] xy) => Windows.Add((size, Points(xy, 2)));
    public void dst_SetDensityPoints(int n, double[] v) => DensityPoints = v.Chunk(4).Select(c => (new V2(c[1], c[2]), c[3])).ToList();
    public void dst_GenUniformDen(double mshSize) => Fill(_ => mshSize);
    public void dst_GenDenByWnd(double outwinsize) => Fill(p => WindowSize(p, outwinsize));
    public void dst_GenDenByPts() => Fill(PointSize);

    // Over the outer boundary's box.
    void Fill(Func<V2, double> f)
    {
        var p = Points(outer ?? new double[4], 4);
        (X0, Y0, X1, Y1) = (p.Min(v => v.X), p.Min(v => v.Y), p.Max(v => v.X), p.Max(v => v.Y));
        // Node k sits at column k % Nx and row k / Nx, the same row-major index H reads Field
        // with.
        Field = Enumerable.Range(0, Nx * Ny).Select(k => f(Node(k % Nx, k / Nx))).ToArray();
    }

    /// <summary>
    /// i and j are grid indices, fractional for cell centres; Nx and Ny must be at least 2.
    /// </summary>
    V2 Node(double i, double j) => new(X0 + (X1 - X0) * i / (Nx - 1), Y0 + (Y1 - Y0) * j / (Ny - 1));

    double H(V2 p)
    {
        // Points outside the box are clamped onto its edge.
        double u = Math.Clamp((p.X - X0) / (X1 - X0), 0, 1) * (Nx - 1), v = Math.Clamp((p.Y - Y0) / (Y1 - Y0), 0, 1) * (Ny - 1);
        // Stopping at Nx - 2 and Ny - 2 keeps a cell for the right and top edges, with u or v
        // reaching 1. E.g. Nx = 50 and p at X1: u = 49, i = 48, then u = 1.
        int i = Math.Min((int)u, Nx - 2), j = Math.Min((int)v, Ny - 2);
        u -= i;
        v -= j;
        double At(int a, int b) => Field[(j + b) * Nx + i + a];
        return (At(0, 0) * (1 - u) + At(1, 0) * u) * (1 - v) + (At(0, 1) * (1 - u) + At(1, 1) * u) * v;
    }

    // In a window its size (the smallest); elsewhere out, or a window's size growing by Ratio with distance if less.
    double WindowSize(V2 p, double out_)
    {
        var inn = Windows.Where(w => Geo.Inside(w.P, p)).ToList();
        // The nearest edge of each window counts, e.g. S = 1, Ratio = 1.2 and 5 away gives 1 + 0.2
        // * 5 = 2; out caps the result.
        return inn.Count > 0 ? inn.Min(w => w.S) : Windows.Select(w => w.S + (Ratio - 1) *
            Enumerable.Range(0, w.P.Count).Min(i => Geo.SegDist(p, w.P[i], w.P[(i + 1) % w.P.Count]))).Append(out_).Min();
    }

    /// <summary>
    /// Sizes grow from each point by Ratio - 1 per unit of distance, capped at the largest point
    /// size; with no points Max and Min throw.
    /// </summary>
    double PointSize(V2 p) => Math.Min(DensityPoints.Max(q => q.S), DensityPoints.Min(q => q.S + (Ratio - 1) * V2.Dist(p, q.P)));

    // Scaled to numel by the cells inside the region, k elements per h * h (measured on this mesher).
    public void dst_GenDenByNum(int numel)
    {
        // With windows, the largest window size applies outside them; with neither windows nor
        // points, size 1 everywhere before scaling.
        Fill(Windows.Count > 0 ? p => WindowSize(p, Windows.Max(w => w.S)) : DensityPoints.Count > 0 ? PointSize : _ => 1);
        var region = new[] { outer }.Concat(holes).Select(a => Points(a, 4)).ToList();
        // k is the element count per h * h, adjusted by P's options; da is the area of one grid
        // cell.
        double k = 1.6 * (P[0] != 1 && P[5] == 3 ? 1.25 : 1) * (P[0] == 2 ? 1.4 : 1), da = (X1 - X0) * (Y1 - Y0) / (Nx - 1) / (Ny - 1);
        // Each cell is tested only at its centre, so a cell on the boundary counts wholly or not
        // at all.
        double cnt = Enumerable.Range(0, (Nx - 1) * (Ny - 1)).Select(c => Node(c % (Nx - 1) + .5, c / (Nx - 1) + .5)).Where(c => In(region, c))
            .Sum(c => k * da / Math.Pow(H(c), 2));
        // Element count goes as 1 / h², so scaling h by sqrt(cnt / target) hits the target: cnt
        // 400 for 100 wanted doubles h. A numel of 0 or less uses Numel.
        Field = Field.Select(h => h * Math.Sqrt(cnt / (numel > 0 ? numel : Numel))).ToArray();
    }

    // ESRI ASCII grid; by slope: the flattest maxsize, the mean meansize, the steepest minsize, in nGrad levels.
    public int dst_GenDenByDEM(string demFile, double maxsize, double minsize, double meansize, int nGrad) => ReadWords(demFile, t =>
    {
        // Header pairs run until a key position holds a number; keys are lowercased, and a
        // repeated key throws.
        var h = t.Chunk(2).TakeWhile(w => !double.TryParse(w[0], out _)).ToDictionary(w => w[0].ToLower(), w => D(w[1]));
        int k = 2 * h.Count, nc = (int)h["ncols"], nr = (int)h["nrows"];
        double cs = h["cellsize"];
        // DEM rows run top down, so row j from the bottom is nr - 1 - j; clamping repeats edge
        // values, so edge slopes span one cell yet are still divided by 2 * cs.
        double Z(int i, int j) => D(t[k + (nr - 1 - Math.Clamp(j, 0, nr - 1)) * nc + Math.Clamp(i, 0, nc - 1)]);
        // Grid nodes sit at cell centres: a corner origin is moved half a cell, a missing key
        // reads as 0.
        double Corner(string a) => h.GetValueOrDefault(a + "center", h.GetValueOrDefault(a + "corner") + cs / 2);
        var sl = Enumerable.Range(0, nc * nr).Select(c => (i: c % nc, j: c / nc))
            .Select(c => Math.Sqrt(Math.Pow((Z(c.i + 1, c.j) - Z(c.i - 1, c.j)) / 2 / cs, 2) + Math.Pow((Z(c.i, c.j + 1) - Z(c.i, c.j - 1)) / 2 / cs, 2))).ToList();
        double lo = sl.Min(), hi = sl.Max(), me = sl.Average(), step = nGrad > 1 ? (maxsize - minsize) / (nGrad - 1) : 0;
        // Slopes from lo to me map linearly from maxsize to meansize, above me on to minsize; me >
        // lo covers a flat DEM, and s > me implies hi > me.
        double Size(double s) => s <= me ? maxsize + (meansize - maxsize) * (me > lo ? (s - lo) / (me - lo) : 0) : meansize + (minsize - meansize) * (s - me) / (hi - me);
        (Nx, Ny, X0, Y0) = (nc, nr, Corner("xll"), Corner("yll"));
        (X1, Y1) = (X0 + (nc - 1) * cs, Y0 + (nr - 1) * cs);
        // Sizes snap to nGrad levels from minsize in steps of (maxsize - minsize) / (nGrad - 1);
        // e.g. 1 to 5 in 3 levels: step 2, 3.4 becomes 3.
        Field = sl.Select(s => step > 0 ? minsize + Math.Round((Size(s) - minsize) / step) * step : Size(s)).ToArray();
    });

    // "nx ny xmin ymin xmax ymax", then nx * ny sizes, rows upward.
    public int dst_ReadDenFile(string dstFile) => ReadWords(dstFile, w =>
    {
        // Six header numbers, then exactly nx * ny sizes are taken; any later words are ignored.
        var t = w.Select(D).ToArray();
        (Field, Nx, Ny, X0, Y0, X1, Y1) = (t[6..(6 + (int)t[0] * (int)t[1])], (int)t[0], (int)t[1], t[2], t[3], t[4], t[5]);
    });

    // 0, or 1 when the file can't be read.
    static int ReadWords(string file, Action<string[]> read) => Try(() => read(File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));
}
