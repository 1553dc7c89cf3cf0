/*
 * Reads and writes the model's lines and meshes as DXF, shapefiles and JSON, and writes 9-node
 * meshes. Most of the file readers and writers run under Try, which returns 0 on success and 1 on
 * any exception; lines added before a failed import stay. Layers read from files are matched by
 * name through LayerNo, which reuses a name's number or takes the next free one. Beam meshing
 * imports a DXF and splits every line into beams, placing polyline nodes with PolylineNodes, which
 * SetPolylineMeshPars steers through PlAng, PlDis and PlKeep.
 */
using System.Buffers.Binary;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace automesh2dcs;

// File formats: DXF, shapefile, .geo, 9-node .msh, and beam meshing.
public partial class MeshModel
{
    const double Deg = Math.PI / 180;
    /// <summary>
    /// PlAng is in degrees, PlDis a length along the line.
    /// </summary>
    double PlAng = 30, PlDis;
    bool PlKeep = true;

    protected static int Try(Action a) { try { a(); return 0; } catch { return 1; } }

    /// <summary>
    /// Invariant culture reads a period as the decimal point whatever the machine's locale.
    /// </summary>
    protected static double D(string s) => double.Parse(s, CultureInfo.InvariantCulture);
    string LName(int n) => LayerNames.TryGetValue(n, out var s) ? s : n.ToString();

    int LayerNo(string name)
    {
        // FirstOrDefault on the dictionary yields key 0 when no entry has the name, so 0 means not
        // found.
        int n = LayerNames.FirstOrDefault(p => p.Value == name).Key;
        // A new number is one above every number in use as a key or on a line: names on 1 and 2
        // and a line on layer 5 give 6.
        if (n == 0) n = LayerNames.Keys.Concat(Lns.Select(l => l.Layer)).Append(0).Max() + 1;
        LayerNames[n] = name;
        return n;
    }

    int Pt(double x, double y) => AddAPoint(x, y, 0, 0);
    int AddPoly(int type, List<V2> v, int layer) => AddLine(new Line { Type = type, Layer = layer, V = v, P = new[] { PointAt(v[0].X, v[0].Y), PointAt(v[^1].X, v[^1].Y) } });

    // LINE, ARC, CIRCLE, ELLIPSE, LWPOLYLINE and SPLINE (control points) of the ENTITIES section.
    public int ImportDxfFile(string dxffile) => Try(() =>
    {
        var t = File.ReadAllLines(dxffile).Select(s => s.Trim()).ToArray();
        // Entities are pairs of lines, group code then value, each starting with code 0 and its
        // name; the loop stops when the next name is ENDSEC.
        for (int i = Array.IndexOf(t, "ENTITIES") + 1; t[i + 1] != "ENDSEC";)
        {
            string n = t[i + 1];
            var g = new List<(int c, string v)>();
            for (i += 2; t[i] != "0"; i += 2) g.Add((int.Parse(t[i]), t[i + 1]));
            // The first value with code c, or 0 when absent.
            double G(int c) => g.Where(e => e.c == c).Select(e => D(e.v)).FirstOrDefault();
            List<V2> Vs() => g.Where(e => e.c == 10).Zip(g.Where(e => e.c == 20), (x, y) => new V2(D(x.v), D(y.v))).ToList();
            int ly = LayerNo(g.Where(e => e.c == 8).Select(e => e.v).FirstOrDefault() ?? "0");
            // Codes 10/20 hold the centre or start, 11/21 the end or the major axis from the
            // centre, 40 the radius or axis ratio, 50/51 arc angles in degrees, and 41/42 ellipse
            // parameters in radians, converted here.
            double x = G(10), y = G(20), r = G(40), a1 = G(50), a2 = G(51), mx = G(11), my = G(21), ma = new V2(mx, my).Len, e1 = G(41) / Deg, e2 = G(42) / Deg;
            int A(double a) => Pt(x + r * Math.Cos(a * Deg), y + r * Math.Sin(a * Deg));
            // An arc over 0 degrees gets an end past 360: 350 to 10 becomes 350 to 370, with
            // midpoint 360.
            if (a2 <= a1) a2 += 360;
            if (e2 <= e1) e2 += 360;
            if (n == "LINE") AddAStLine(Pt(x, y), Pt(mx, my), ly);
            else if (n == "CIRCLE") AddACircle(Pt(x, y), r, ly);
            else if (n == "ARC") AddAnArc(A(a1), A((a1 + a2) / 2), A(a2), ly);
            else if (n == "ELLIPSE") AddAnEllipse(Pt(x, y), ma, ma * r, Math.Atan2(my, mx) / Deg, e1, e2, ly);
            else if (n == "LWPOLYLINE") AddPoly(5, Vs().Concat(Vs().Take((int)G(70) & 1)).ToList(), ly);
            else if (n == "SPLINE") AddPoly(6, Vs(), ly);
        }
    });

    // Arcs and ellipses go out counter-clockwise; sptlines and composite curves as LWPOLYLINEs of their chords.
    public int ExportDxfFile(string dxffile) => Try(() =>
    {
        // o alternates group codes and values, written one per line.
        var o = new List<object> { 0, "SECTION", 2, "ENTITIES" };
        void W(string n, Line l, IEnumerable<object> g) => o.AddRange(new object[] { 0, n, 8, LName(l.Layer) }.Concat(g));
        IEnumerable<object> Xy(List<V2> v) => v.SelectMany(p => new object[] { 10, p.X, 20, p.Y });
        foreach (var l in Lns)
        {
            V2 c = l.P[0].V;
            double[] d = l.D;
            if (l.Type == 1) W("LINE", l, new object[] { 10, c.X, 20, c.Y, 11, l.P[1].X, 21, l.P[1].Y });
            else if (l.Type == 2)
            {
                var (q, r, a0, sw) = ArcData(c, l.P[1].V, l.P[2].V);
                // DXF arcs run counter-clockwise, so a clockwise sweep starts at its far end:
                // start 90 degrees, sweep -60 goes out as 30 to 90.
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
                // Degree 3, or less with fewer points, and clamped knots: n 4, k 3 give 0 0 0 0 1
                // 1 1 1.
                int n = l.V.Count, k = Math.Min(3, n - 1);
                W("SPLINE", l, new object[] { 100, "AcDbEntity", 100, "AcDbSpline", 70, 8, 71, k, 72, n + k + 1, 73, n }
                    .Concat(Enumerable.Range(0, n + k + 1).SelectMany(i => new object[] { 40, Math.Clamp(i - k, 0, n - k) })).Concat(Xy(l.V)));
            }
            else
            {
                // Polylines keep their own vertices; other remaining types go out as their chords.
                var v = l.Type == 5 ? l.V : Chords(l);
                W("LWPOLYLINE", l, new object[] { 100, "AcDbEntity", 100, "AcDbPolyline", 90, v.Count, 70, 0 }.Concat(Xy(v)));
            }
        }
        // Invariant formatting writes numbers with a period.
        File.WriteAllLines(dxffile, o.Concat(new object[] { 0, "ENDSEC", 0, "EOF" }).Select(x => FormattableString.Invariant($"{x}")));
    });

    // .shp, .shx and .dbf (a numeric ID from id0); a shape a part, type 3 polyline or 5 polygon.
    static void WriteShp(string f, int type, List<List<V2>> sh, int id0)
    {
        string b = Path.ChangeExtension(f, null);
        using BinaryWriter s = new(File.Create(b + ".shp")), x = new(File.Create(b + ".shx")), d = new(File.Create(b + ".dbf"));
        // File and record headers are big-endian; BinaryWriter writes every other value
        // little-endian.
        void I(BinaryWriter w, params int[] v) { foreach (int i in v) w.Write(BinaryPrimitives.ReverseEndianness(i)); }
        void Box(BinaryWriter w, List<V2> p) { foreach (var v in new[] { p.Min(q => q.X), p.Min(q => q.Y), p.Max(q => q.X), p.Max(q => q.Y) }) w.Write(v); }
        // Lengths are in 16-bit words: 50 for the 100-byte header, and per shape a 4-word record
        // header plus 24 + 8n words of content (type, box, part count, point count, one part
        // start, n points); an index entry is 4 words.
        foreach (var (w, len) in new[] { (s, 50 + sh.Sum(p => 28 + 8 * p.Count)), (x, 50 + 4 * sh.Count) })
        {
            I(w, 9994, 0, 0, 0, 0, 0, len);
            w.Write(1000);
            w.Write(type);
            Box(w, sh.SelectMany(p => p).ToList());
            // The Z and M ranges stay zero.
            w.Write(new byte[32]);
        }
        d.Write(new byte[] { 3, 125, 1, 1 });
        d.Write(sh.Count);
        d.Write(0xB0041); // header 65 bytes, record 11
        d.Write(new byte[20]);
        d.Write("ID\0\0\0\0\0\0\0\0\0N\0\0\0\0\n"u8);
        d.Write(new byte[15]);
        d.Write((byte)13);
        // off is each record's start in words, the first right after the header.
        for (int i = 0, off = 50; i < sh.Count; off += 28 + 8 * sh[i++].Count)
        {
            I(x, off, 24 + 8 * sh[i].Count);
            I(s, i + 1, 24 + 8 * sh[i].Count);
            s.Write(type);
            Box(s, sh[i]);
            // One part, starting at vertex 0.
            foreach (int v in new[] { 1, sh[i].Count, 0 }) s.Write(v);
            foreach (var v in sh[i]) { s.Write(v.X); s.Write(v.Y); }
            d.Write((i + id0).ToString().PadLeft(11).ToCharArray());
        }
        d.Write((byte)26);
    }

    // Points come in as points, polylines and polygon rings as polylines on a layer named after the file.
    public int ImportShpFile(string shpfile) => Try(() =>
    {
        using var r = new BinaryReader(File.OpenRead(shpfile));
        int ly = LayerNo(Path.GetFileNameWithoutExtension(shpfile));
        // Records begin after the 100-byte header; the second integer of each record header is its
        // content length in big-endian 16-bit words, so the next record starts 8 + 2 × length
        // bytes on.
        for (long p = 100; p < r.BaseStream.Length;)
        {
            r.BaseStream.Position = p + 4;
            p += 8 + 2L * BinaryPrimitives.ReverseEndianness(r.ReadInt32());
            int t = r.ReadInt32();
            if (t == 1) Pt(r.ReadDouble(), r.ReadDouble());
            // Types other than point, polyline and polygon are skipped.
            if (t != 3 && t != 5) continue;
            r.ReadBytes(32);
            int np = r.ReadInt32(), n = r.ReadInt32();
            // The point count is appended so each part ends where the next begins.
            var parts = Enumerable.Range(0, np).Select(_ => r.ReadInt32()).Append(n).ToList();
            var v = Enumerable.Range(0, n).Select(_ => new V2(r.ReadDouble(), r.ReadDouble())).ToList();
            for (int i = 0; i < np; i++) AddPoly(5, v.GetRange(parts[i], parts[i + 1] - parts[i]), ly);
        }
    });

    public int ExportShpFile(string shpfile) => Try(() => WriteShp(shpfile, 3, Lns.Select(l => l.Type == 5 ? l.V : Chords(l)).ToList(), 1));

    // Element rings go out clockwise (shapefile polygons), the element number (from 0) as ID.
    int MshShp(Mesh m, string f) => Try(() => WriteShp(f, 5, m.E.Select(e => e.Distinct().Append(e[0]).Reverse().Select(i => m.N[i]).ToList()).ToList(), 0));
    public int SaveMshToShpFile(int dno, string shpfile) => MshShp(Dms[dno - 1].Msh, shpfile);
    public int SaveMshToShpFile(string shpfile) => MshShp(Whole, shpfile);

    // JSON of Pts, Lns, Dms (with meshes) and LayerNames; lines that others use come along ($ref) when not in Lns.
    static readonly JsonSerializerOptions GeoJson = new() { IncludeFields = true, IgnoreReadOnlyProperties = true, ReferenceHandler = ReferenceHandler.Preserve };
    public int ExportGeoFile(string geofile) => Try(() => File.WriteAllText(geofile, JsonSerializer.Serialize((Pts, Lns, Dms, LayerNames), GeoJson)));
    /// <summary>
    /// The four collections are replaced together only once deserialization succeeds, so a failed
    /// read leaves the model unchanged.
    /// </summary>
    public int ImportGeoFile(string geofile) => Try(() =>
        (Pts, Lns, Dms, LayerNames) = JsonSerializer.Deserialize<(List<Pnt>, List<Line>, List<Domain>, Dictionary<int, string>)>(File.ReadAllText(geofile), GeoJson));

    // Mesh8's numbering, then the centres (mean of the distinct corners) as n9.
    int Save9(Mesh m, string f)
    {
        var (n, e) = Mesh8(m);
        var c = m.E.Select(x => x.Distinct().Aggregate(new V2(), (s, i) => s + m.N[i]) * (1.0 / x.Distinct().Count()));
        // Element i's centre node gets number n.Count + i and is appended as the element's last
        // node.
        return SaveMsh(new Mesh { N = n.Concat(c).ToList(), E = e.Select((x, i) => x.Append(n.Count + i).ToArray()).ToList() }, f);
    }
    public int Save9NodeMshToFile(int dno, string mshfile) => Save9(Dms[dno - 1].Msh, mshfile);
    public int Save9NodeMshToFile(string mshfile) => Save9(Whole, mshfile);

    public int GetNumptOnPolyline(int no) => Lns[no - 1].V.Count;
    public int GetNumptOnSpline(int no) => GetNumptOnPolyline(no);

    // The whole mesh: beams of at most size on every line, ends shared; a 3-node beam is "end end middle".
    int Beams(string f, double size, bool three)
    {
        // The DXF lines join any lines already in the model, and all of them are meshed; a failed
        // import returns -1.
        if (ImportDxfFile(f) != 0) return -1;
        Whole = new Mesh();
        var w = Whole.N;
        foreach (var l in Lns)
        {
            int k = three ? 2 : 1;
            // With an unbounded size PolylineNodes gives one piece per span, so r holds just a
            // polyline's key vertices; other lines span 0 to 1.
            var r = l.Type == 5 ? PolylineNodes(l, double.MaxValue) : new() { 0, 1 };
            // Each span gets k × ceil(length / size) pieces; the -1e-9 stops an exact multiple
            // rounding up, so length 10 and size 2 give 5 pieces, or 10 pieces for five 3-node
            // beams.
            var t = r.Skip(1).SelectMany((b, s) => { int m = k * (int)Math.Ceiling((b - r[s]) * Len(l) / size - 1e-9); return Enumerable.Range(1, m).Select(j => r[s] + (b - r[s]) * j / m); }).Prepend(0).ToList();
            int n = t.Count - 1;
            var p = new List<int>();
            for (int j = 0; j <= n; j++)
            {
                V2 v = Pos(l, t[j]);
                // Only a line's two end nodes are matched to existing nodes within Eps, so lines
                // meeting there share them; inner nodes are always new.
                int i = j % n == 0 ? w.FindIndex(q => V2.Dist(v, q) < Eps) : -1;
                if (i < 0) w.Add(v);
                p.Add(i < 0 ? w.Count - 1 : i);
            }
            // A 3-node beam takes two pieces, its middle node listed last.
            for (int j = 0; j < n; j += k) Whole.B.Add(three ? new[] { p[j], p[j + 2], p[j + 1] } : new[] { p[j], p[j + 1] });
        }
        return Whole.B.Count;
    }
    public int AutoMeshForBeam1(string dxffile, double meshsize) => Beams(dxffile, meshsize, false);
    public int AutoMeshForBeam2(string dxffile, double meshsize) => Beams(dxffile, meshsize, true);

    public void SetPolylineMeshPars(double ang, double dis, bool keepEnd) => (PlAng, PlDis, PlKeep) = (ang, dis, keepEnd);

    // Nodes: the ends, and vertices turning more than PlAng, PlDis along the line past the last node (the start counts when PlKeep)
    // and, when PlKeep, before the end; spans split evenly at about size.
    public List<double> PolylineNodes(Line l, double size)
    {
        double tot = Len(l), s = 0;
        // With PlKeep off the first key sits at -PlDis, so the distance rule never rejects a
        // vertex near the start; it is reset to 0 below.
        var key = new List<double> { PlKeep ? 0 : -PlDis };
        for (int i = 1; i < l.V.Count - 1; i++)
        {
            V2 a = l.V[i] - l.V[i - 1], b = l.V[i + 1] - l.V[i];
            s += a.Len;
            // The turn is the angle between the incoming and outgoing segments at vertex i.
            if (Math.Abs(Math.Atan2(V2.Cross(a, b), V2.Dot(a, b))) > PlAng * Deg && s - key[^1] >= PlDis && (!PlKeep || tot - s >= PlDis)) key.Add(s);
        }
        key[0] = 0;
        key.Add(tot);
        var res = new List<double> { 0 };
        for (int i = 1; i < key.Count; i++)
        {
            double a = key[i - 1], d = key[i] - a;
            // Each span gets round(d / size) pieces, at least one. Example: length 10, keys 0, 4
            // and 10, size 3: the first span stays whole and the second splits in two, giving 0,
            // 0.4, 0.7, 1.
            int n = Math.Max(1, (int)Math.Round(d / size));
            res.AddRange(Enumerable.Range(1, n).Select(j => (a + d * j / n) / tot));
        }
        // Set to exactly 1 against rounding in the division.
        res[^1] = 1;
        return res;
    }
}
