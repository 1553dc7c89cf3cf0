using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace automesh2dcs;

// File formats: DXF, shapefile, .geo, 9-node .msh, and beam meshing.
public partial class MeshModel
{
    static readonly CultureInfo CI = CultureInfo.InvariantCulture;
    const double Deg = Math.PI / 180;
    double PlAng = 30, PlDis;
    bool PlKeep = true;

    static int Try(Action a) { try { a(); return 0; } catch (Exception) { return 1; } }

    static string S(object x) => x is double d ? d.ToString("R", CI) : x.ToString();
    static string J(IEnumerable<object> a) => string.Join(" ", a.Select(S));
    static IEnumerable<object> C<T>(IEnumerable<T> a) { var l = a?.Cast<object>().ToList() ?? new(); return l.Prepend(l.Count); }
    static double D(string s) => double.Parse(s, CI);
    string LName(int n) => LayerNames.TryGetValue(n, out var s) ? s : n.ToString();

    int LayerNo(string name)
    {
        foreach (var (k, v) in LayerNames) if (v == name) return k;
        int n = LayerNames.Keys.Concat(Lns.Select(l => l.Layer)).DefaultIfEmpty(0).Max() + 1;
        LayerNames[n] = name;
        return n;
    }

    int Pt(double x, double y) => AddAPoint(x, y, 0, 0);
    int AddPoly(int type, List<V2> v, int layer) => AddLine(new Line { Type = type, Layer = layer, V = v, P = new[] { PointAt(v[0].X, v[0].Y), PointAt(v[^1].X, v[^1].Y) } });

    // Reads LINE, ARC, CIRCLE, ELLIPSE, LWPOLYLINE and SPLINE (control points, else fit points) of the ENTITIES section.
    public int ImportDxfFile(string dxffile) => Try(() =>
    {
        var t = File.ReadAllLines(dxffile).Select(s => s.Trim()).ToArray();
        var ents = new List<(string N, List<(int c, string v)> G)>();
        for (int i = Array.IndexOf(t, "ENTITIES") + 1; i + 1 < t.Length && t[i + 1] != "ENDSEC"; i += 2)
            if (t[i] == "0") ents.Add((t[i + 1], new())); else if (ents.Count > 0) ents[^1].G.Add((int.Parse(t[i]), t[i + 1]));
        foreach (var (n, g) in ents)
        {
            double G(int c) => g.Where(e => e.c == c).Select(e => D(e.v)).FirstOrDefault();
            List<V2> Vs(int c) => g.Where(e => e.c == c).Zip(g.Where(e => e.c == c + 10), (x, y) => new V2(D(x.v), D(y.v))).ToList();
            int ly = LayerNo(g.Where(e => e.c == 8).Select(e => e.v).FirstOrDefault() ?? "0");
            double x = G(10), y = G(20), r = G(40), a1 = G(50), a2 = G(51), mx = G(11), my = G(21), e1 = G(41) / Deg, e2 = G(42) / Deg;
            int A(double a) => Pt(x + r * Math.Cos(a * Deg), y + r * Math.Sin(a * Deg));
            if (a2 <= a1) a2 += 360;
            if (n == "LINE") AddAStLine(Pt(x, y), Pt(mx, my), ly);
            else if (n == "CIRCLE") AddACircle(Pt(x, y), r, ly);
            else if (n == "ARC") AddAnArc(A(a1), A((a1 + a2) / 2), A(a2), ly);
            else if (n == "ELLIPSE") AddAnEllipse(Pt(x, y), Math.Sqrt(mx * mx + my * my), Math.Sqrt(mx * mx + my * my) * r, Math.Atan2(my, mx) / Deg, e1, e2 <= e1 ? e2 + 360 : e2, ly);
            else if (n == "LWPOLYLINE") AddPoly(5, Vs(10).Concat(Vs(10).Take((int)G(70) & 1)).ToList(), ly);
            else if (n == "SPLINE") AddPoly(6, Vs(10).Count > 1 ? Vs(10) : Vs(11), ly);
        }
    });

    // Arcs and ellipses go out counter-clockwise, as DXF draws them; sptlines and composite curves as polylines of their chords.
    public int ExportDxfFile(string dxffile) => Try(() =>
    {
        var o = new List<object> { 0, "SECTION", 2, "ENTITIES" };
        void W(string n, Line l, IEnumerable<object> g) => o.AddRange(new object[] { 0, n, 8, LName(l.Layer) }.Concat(g));
        IEnumerable<object> Xy(List<V2> v, params object[] z) => v.SelectMany(p => new object[] { 10, p.X, 20, p.Y }.Concat(z));
        foreach (var l in Lns)
        {
            V2 c = l.P[0].V;
            double[] d = l.D;
            if (l.Type == 1) W("LINE", l, new object[] { 10, c.X, 20, c.Y, 11, l.P[1].X, 21, l.P[1].Y });
            else if (l.Type == 2)
            {
                var (q, r, a0, sw) = ArcData(c, l.P[1].V, l.P[2].V);
                double s = (sw > 0 ? a0 : a0 + sw) / Deg;
                W("ARC", l, new object[] { 10, q.X, 20, q.Y, 40, r, 50, s, 51, s + Math.Abs(sw) / Deg });
            }
            else if (l.Type == 3) W("CIRCLE", l, new object[] { 10, c.X, 20, c.Y, 40, d[0] });
            else if (l.Type == 4)
            {
                // DXF wants the major axis: a longer r2 turns the axes by 90 degrees.
                double r1 = d[0], r2 = d[1], a = d[2], b1 = Math.Min(d[3], d[4]), b2 = Math.Max(d[3], d[4]);
                if (r2 > r1) (r1, r2, a, b1, b2) = (r2, r1, a + 90, b1 - 90, b2 - 90);
                W("ELLIPSE", l, new object[] { 10, c.X, 20, c.Y, 11, r1 * Math.Cos(a * Deg), 21, r1 * Math.Sin(a * Deg), 40, r2 / r1, 41, b1 * Deg, 42, b2 * Deg });
            }
            else if (l.Type == 6)
            {
                int n = l.V.Count, k = Math.Min(3, n - 1), m = n - k;
                W("SPLINE", l, new object[] { 70, 8, 71, k, 72, n + k + 1, 73, n, 74, 0 }
                    .Concat(Enumerable.Range(0, n + k + 1).SelectMany(i => new object[] { 40, Math.Clamp(i - k, 0, m) / (double)m })).Concat(Xy(l.V, 30, 0)));
            }
            else
            {
                var v = l.Type == 5 ? l.V : Chords(l);
                W("LWPOLYLINE", l, new object[] { 90, v.Count, 70, 0 }.Concat(Xy(v)));
            }
        }
        File.WriteAllLines(dxffile, o.Concat(new object[] { 0, "ENDSEC", 0, "EOF" }).Select(S));
    });

    // Writes .shp, .shx and .dbf (one numeric ID field, the first id0), a shape a part (type 3 polyline, 5 polygon).
    static void WriteShp(string f, int type, List<List<V2>> sh, int id0)
    {
        string b = Path.ChangeExtension(f, null);
        using BinaryWriter s = new(File.Create(b + ".shp")), x = new(File.Create(b + ".shx")), d = new(File.Create(b + ".dbf"));
        void I(BinaryWriter w, params int[] v) { foreach (int i in v) w.Write(BinaryPrimitives.ReverseEndianness(i)); }
        void Box(BinaryWriter w, List<V2> p) { foreach (var v in new[] { p.Min(q => q.X), p.Min(q => q.Y), p.Max(q => q.X), p.Max(q => q.Y) }) w.Write(v); }
        foreach (var (w, len) in new[] { (s, 50 + sh.Sum(p => 28 + 8 * p.Count)), (x, 50 + 4 * sh.Count) })
        {
            I(w, 9994, 0, 0, 0, 0, 0, len);
            w.Write(1000);
            w.Write(type);
            Box(w, sh.SelectMany(p => p).DefaultIfEmpty().ToList());
            w.Write(new byte[32]);
        }
        d.Write(new byte[] { 3, 125, 1, 1 });
        d.Write(sh.Count);
        d.Write(0xB0041); // header 65 bytes, record 11
        d.Write(new byte[20]);
        d.Write("ID\0\0\0\0\0\0\0\0\0N\0\0\0\0\n"u8);
        d.Write(new byte[15]);
        d.Write((byte)13);
        for (int i = 0, off = 50; i < sh.Count; off += 28 + 8 * sh[i++].Count)
        {
            I(x, off, 24 + 8 * sh[i].Count);
            I(s, i + 1, 24 + 8 * sh[i].Count);
            s.Write(type);
            Box(s, sh[i]);
            foreach (int v in new[] { 1, sh[i].Count, 0 }) s.Write(v);
            foreach (var v in sh[i]) { s.Write(v.X); s.Write(v.Y); }
            d.Write(Encoding.ASCII.GetBytes((i + id0).ToString().PadLeft(11)));
        }
        d.Write((byte)26);
    }

    // Points come in as points, polylines and polygon rings as polylines on a layer named after the file.
    public int ImportShpFile(string shpfile) => Try(() =>
    {
        using var r = new BinaryReader(File.OpenRead(shpfile));
        int ly = LayerNo(Path.GetFileNameWithoutExtension(shpfile));
        for (long p = 100; p + 8 < r.BaseStream.Length;)
        {
            r.BaseStream.Position = p + 4;
            p += 8 + 2L * BinaryPrimitives.ReverseEndianness(r.ReadInt32());
            int t = r.ReadInt32() % 10;
            if (t == 1) Pt(r.ReadDouble(), r.ReadDouble());
            if (t != 3 && t != 5) continue;
            r.ReadBytes(32);
            int np = r.ReadInt32(), n = r.ReadInt32();
            var parts = Enumerable.Range(0, np).Select(_ => r.ReadInt32()).Append(n).ToList();
            var v = Enumerable.Range(0, n).Select(_ => new V2(r.ReadDouble(), r.ReadDouble())).ToList();
            for (int i = 0; i < np; i++) if (parts[i + 1] - parts[i] > 1) AddPoly(5, v.GetRange(parts[i], parts[i + 1] - parts[i]), ly);
        }
    });

    public int ExportShpFile(string shpfile) => Try(() => WriteShp(shpfile, 3, Lns.Select(l => l.Type == 5 ? l.V : Chords(l)).ToList(), 1));

    // Element rings go out clockwise, as shapefile polygons want, with the element number (from 0) as ID.
    int MshShp(Mesh m, string f) => Try(() => WriteShp(f, 5, m.E.Select(e => e.Distinct().Append(e[0]).Reverse().Select(i => m.N[i]).ToList()).ToList(), 0));
    public int SaveMshToShpFile(int dno, string shpfile) => MshShp(Dms[dno - 1].Msh, shpfile);
    public int SaveMshToShpFile(string shpfile) => MshShp(Whole, shpfile);

    // Rows: "points n", then "x y size type"; "lines total inLns", then a line a row: type layer fixed, counted lists of its point numbers (from 0),
    // D and V (x y), its base's row (-1 none), counted parts (row rev) and counted nodes (rows past inLns: sub-lines not in Lns);
    // "layers n", then "no name"; "domains n", then "type nloops" with each loop's counted (row rev) list, and the name on the next row.
    public int ExportGeoFile(string geofile) => Try(() =>
    {
        var all = new List<Line>(Lns);
        for (int i = 0; i < all.Count; i++)
            foreach (var s in (all[i].Parts?.Select(p => p.L) ?? Enumerable.Empty<Line>()).Append(all[i].Base))
                if (s != null && !all.Contains(s)) all.Add(s);
        IEnumerable<object> Ch(List<(Line L, bool Rev)> c) => C(c?.SelectMany(e => new[] { all.IndexOf(e.L), e.Rev ? 1 : 0 }));
        File.WriteAllLines(geofile, Pts.Select(p => J(new object[] { p.X, p.Y, p.Size, p.Type })).Prepend($"points {Pts.Count}")
            .Append($"lines {all.Count} {Lns.Count}")
            .Concat(all.Select(l => J(new object[] { l.Type, l.Layer, l.Fixed ? 1 : 0 }.Concat(C(l.P?.Select(p => Pts.IndexOf(p)))).Concat(C(l.D))
                .Concat(C(l.V?.SelectMany(v => new[] { v.X, v.Y }))).Append(all.IndexOf(l.Base)).Concat(Ch(l.Parts)).Concat(C(l.Nodes)))))
            .Append($"layers {LayerNames.Count}").Concat(LayerNames.Select(p => $"{p.Key} {p.Value}"))
            .Append($"domains {Dms.Count}").Concat(Dms.SelectMany(d => new[] { J(new object[] { d.Type, d.Loops.Count }.Concat(d.Loops.SelectMany(Ch))), d.Name })));
    });

    public int ImportGeoFile(string geofile) => Try(() =>
    {
        var rows = File.ReadAllLines(geofile);
        int k = 0;
        Queue<string> q = null;
        void Q() => q = new Queue<string>(rows[k++].Split(' ', StringSplitOptions.RemoveEmptyEntries));
        double N() => D(q.Dequeue());
        List<double> L() => Enumerable.Range(0, (int)N()).Select(_ => N()).ToList();
        IEnumerable<int> H() { Q(); q.Dequeue(); return Enumerable.Range(0, (int)N()); }
        var pts = H().Select(_ => { Q(); return new Pnt { X = N(), Y = N(), Size = N(), Type = (int)N() }; }).ToList();
        var all = H().Select(_ => new Line()).ToList();
        int inLns = (int)N();
        List<(Line, bool)> Ch(List<double> a) => a.Count == 0 ? null : Enumerable.Range(0, a.Count / 2).Select(i => (all[(int)a[2 * i]], a[2 * i + 1] == 1)).ToList();
        foreach (var l in all)
        {
            Q();
            (l.Type, l.Layer, l.Fixed) = ((int)N(), (int)N(), N() == 1);
            var p = L(); var d = L(); var v = L(); int b = (int)N();
            l.P = p.Select(i => pts[(int)i]).ToArray();
            l.D = d.Count > 0 ? d.ToArray() : null;
            l.V = v.Count > 0 ? Enumerable.Range(0, v.Count / 2).Select(i => new V2(v[2 * i], v[2 * i + 1])).ToList() : null;
            l.Base = b < 0 ? null : all[b];
            l.Parts = Ch(L());
            l.Nodes = L();
        }
        var names = H().Select(_ => rows[k++].Split(' ', 2)).ToDictionary(s => int.Parse(s[0]), s => s[1]);
        var dms = H().Select(_ => { Q(); return new Domain { Type = (int)N(), Loops = Enumerable.Range(0, (int)N()).Select(_ => Ch(L())).ToList(), Name = rows[k++] }; }).ToList();
        (Pts, Lns, LayerNames, Dms) = (pts, all.Take(inLns).ToList(), names, dms);
    });

    // Triangles (n4 = n3) get n3 as the mid node of their side n3n4; the centre is the mean of the distinct corners.
    int Save9(Mesh m, string f) => Try(() =>
    {
        var n = new List<V2>(m.N);
        var mid = new Dictionary<(int, int), int>();
        int Mid(int a, int b)
        {
            var key = (Math.Min(a, b), Math.Max(a, b));
            if (a != b && !mid.TryGetValue(key, out a)) { mid[key] = a = n.Count; n.Add((m.N[key.Item1] + m.N[key.Item2]) * 0.5); }
            return a;
        }
        var rows = m.E.Select(e => e.Concat(Enumerable.Range(0, 4).Select(j => Mid(e[j], e[(j + 1) % 4]))).ToList()).ToList();
        foreach (var (r, e) in rows.Zip(m.E))
        {
            r.Add(n.Count);
            n.Add(e.Distinct().Aggregate(new V2(), (s, i) => s + m.N[i]) * (1.0 / e.Distinct().Count()));
        }
        File.WriteAllLines(f, n.Select((p, i) => J(new object[] { i + 1, p.X, p.Y })).Prepend(n.Count.ToString())
            .Append(rows.Count.ToString()).Concat(rows.Select((r, i) => J(r.Cast<object>().Prepend(i + 1)))));
    });
    public int Save9NodeMshToFile(int dno, string mshfile) => Save9(Dms[dno - 1].Msh, mshfile);
    public int Save9NodeMshToFile(string mshfile) => Save9(Whole, mshfile);

    public int GetNumptOnPolyline(int no) => Lns[no - 1].V.Count;
    public int GetNumptOnSpline(int no) => Lns[no - 1].V.Count;

    // The whole mesh becomes the beams of every line, each at most size long, ends shared (within Eps); a 3-node beam is "end end middle".
    int Beams(string f, double size, bool three)
    {
        if (ImportDxfFile(f) != 0) return -1;
        Whole = new Mesh();
        var w = Whole.N;
        int End(V2 p)
        {
            int i = w.FindIndex(q => V2.Dist(p, q) < Eps);
            if (i < 0) w.Add(p);
            return i < 0 ? w.Count - 1 : i;
        }
        foreach (var l in Lns)
        {
            int n = Math.Max(1, (int)Math.Ceiling(Len(l) / size - 1e-9)), a = End(Pos(l, 0));
            for (int j = 1; j <= n; a = Whole.B[^1][1], j++)
            {
                int b = j == n ? End(Pos(l, 1)) : w.Count;
                if (j < n) w.Add(Pos(l, j / (double)n));
                if (three) w.Add(Pos(l, (j - 0.5) / n));
                Whole.B.Add(three ? new[] { a, b, w.Count - 1 } : new[] { a, b });
            }
        }
        return Whole.B.Count;
    }
    public int AutoMeshForBeam1(string dxffile, double meshsize) => Beams(dxffile, meshsize, false);
    public int AutoMeshForBeam2(string dxffile, double meshsize) => Beams(dxffile, meshsize, true);

    public void SetPolylineMeshPars(double ang, double dis, bool keepEnd) => (PlAng, PlDis, PlKeep) = (ang, dis, keepEnd);

    // Vertices turning by more than PlAng become nodes unless nearer than PlDis (along the line) to the last one kept or, when PlKeep, to an end
    // (the ends are always nodes); the spans between are split evenly at about size.
    public List<double> PolylineNodes(Line l, double size)
    {
        double tot = Len(l), s = 0;
        var key = new List<double> { 0 };
        for (int i = 1; i < l.V.Count - 1 && tot > 0; i++)
        {
            V2 a = l.V[i] - l.V[i - 1], b = l.V[i + 1] - l.V[i];
            s += a.Len;
            double last = key.Count > 1 || PlKeep ? key[^1] * tot : -1e300;
            if (Math.Abs(Math.Atan2(V2.Cross(a, b), V2.Dot(a, b))) > PlAng * Deg && s - last >= PlDis && (!PlKeep || tot - s >= PlDis)) key.Add(s / tot);
        }
        key.Add(1);
        var res = new List<double> { 0 };
        for (int i = 1; i < key.Count; i++)
        {
            int n = Math.Max(1, (int)Math.Round((key[i] - key[i - 1]) * tot / size));
            res.AddRange(Enumerable.Range(1, n).Select(j => key[i - 1] + (key[i] - key[i - 1]) * j / n));
        }
        res[^1] = 1;
        return res;
    }
}
