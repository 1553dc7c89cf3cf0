using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace automesh2dcs;

// automesh2d's density field: sizes at the Nx x Ny nodes of a grid over a box (rows upward), read bilinearly.
public class Density
{
    public int Nx = 50, Ny = 50, Numel;
    public double Ratio = 1.2, Bnd, X0, Y0, X1, Y1;
    public double[] V;
    public List<(double S, List<V2> P)> Wnds = new();
    public List<(V2 P, double S)> Pts = new();

    public void Fill(Func<V2, double> f)
    {
        V = new double[Nx * Ny];
        for (int j = 0; j < Ny; j++)
            for (int i = 0; i < Nx; i++) V[j * Nx + i] = f(Node(i, j));
    }

    V2 Node(double i, double j) => new(X0 + (X1 - X0) * i / (Nx - 1), Y0 + (Y1 - Y0) * j / (Ny - 1));

    static double Frac(double x, double a, double b, int n) => b > a ? Math.Clamp((x - a) / (b - a), 0, 1) * (n - 1) : 0;

    public double H(V2 p)
    {
        double u = Frac(p.X, X0, X1, Nx), v = Frac(p.Y, Y0, Y1, Ny);
        int i = Math.Min((int)u, Nx - 2), j = Math.Min((int)v, Ny - 2);
        u -= i; v -= j;
        double At(int a, int b) => V[(j + b) * Nx + i + a];
        return (At(0, 0) * (1 - u) + At(1, 0) * u) * (1 - v) + (At(0, 1) * (1 - u) + At(1, 1) * u) * v;
    }

    // Inside a window its size (the smallest where they overlap); outside, out, or less near a smaller window, growing by Ratio from it.
    public double Wnd(V2 p, double out_)
    {
        var inn = Wnds.Where(w => Geo.Inside(w.P, p)).ToList();
        return inn.Count > 0 ? inn.Min(w => w.S) : Wnds.Select(w => w.S + (Ratio - 1) *
            Enumerable.Range(0, w.P.Count).Min(i => Geo.SegDist(p, w.P[i], w.P[(i + 1) % w.P.Count]))).Append(out_).Min();
    }

    public double Pnt(V2 p) => Math.Min(Pts.Max(q => q.S), Pts.Min(q => q.S + (Ratio - 1) * V2.Dist(p, q.P)));

    // k: elements per h * h of area; cells whose centre is inside the region count.
    public void ByNum(int n, Func<V2, bool> inside, double k)
    {
        Fill(Wnds.Count > 0 ? p => Wnd(p, Wnds.Max(w => w.S)) : Pts.Count > 0 ? Pnt : _ => 1);
        double cnt = 0, da = (X1 - X0) * (Y1 - Y0) / (Nx - 1) / (Ny - 1);
        for (int j = 0; j < Ny - 1; j++)
            for (int i = 0; i < Nx - 1; i++)
                if (Node(i + .5, j + .5) is var c && inside(c)) cnt += k * da / Math.Pow(H(c), 2);
        double s = Math.Sqrt(cnt / n);
        for (int i = 0; i < V.Length; i++) V[i] *= s;
    }

    // ESRI ASCII grid: a size per cell from its slope: the flattest max, the mean slope mean, the steepest min, rounded to nGrad levels.
    public int Dem(string file, double max, double min, double mean, int nGrad)
    {
        try
        {
            var t = File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            var h = new Dictionary<string, double>();
            int k = 0;
            for (; !double.TryParse(t[k], out _); k += 2) h[t[k].ToLower()] = double.Parse(t[k + 1]);
            int nc = (int)h["ncols"], nr = (int)h["nrows"];
            double cs = h["cellsize"];
            double Z(int i, int j) => double.Parse(t[k + (nr - 1 - Math.Clamp(j, 0, nr - 1)) * nc + Math.Clamp(i, 0, nc - 1)]);
            var sl = new double[nc * nr];
            for (int j = 0; j < nr; j++)
                for (int i = 0; i < nc; i++)
                    sl[j * nc + i] = Math.Sqrt(Math.Pow((Z(i + 1, j) - Z(i - 1, j)) / 2 / cs, 2) + Math.Pow((Z(i, j + 1) - Z(i, j - 1)) / 2 / cs, 2));
            double lo = sl.Min(), hi = sl.Max(), me = sl.Average(), step = nGrad > 1 ? (max - min) / (nGrad - 1) : 0;
            double Size(double s) => s <= me ? max + (mean - max) * (me > lo ? (s - lo) / (me - lo) : 0) : mean + (min - mean) * (s - me) / (hi - me);
            (Nx, Ny, X0, Y0) = (nc, nr, h.GetValueOrDefault("xllcenter", h.GetValueOrDefault("xllcorner") + cs / 2), h.GetValueOrDefault("yllcenter", h.GetValueOrDefault("yllcorner") + cs / 2));
            (X1, Y1) = (X0 + (nc - 1) * cs, Y0 + (nr - 1) * cs);
            V = sl.Select(s => step > 0 ? min + Math.Round((Size(s) - min) / step) * step : Size(s)).ToArray();
            return 0;
        }
        catch (Exception) { return 1; }
    }

    // "nx ny xmin ymin xmax ymax", then nx * ny sizes, rows upward.
    public int Read(string file)
    {
        try
        {
            var t = File.ReadAllText(file).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(double.Parse).ToArray();
            (Nx, Ny, X0, Y0, X1, Y1) = ((int)t[0], (int)t[1], t[2], t[3], t[4], t[5]);
            V = t[6..(6 + Nx * Ny)];
            return 0;
        }
        catch (Exception) { return 1; }
    }
}
