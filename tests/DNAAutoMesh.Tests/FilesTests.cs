/*
 * Round-trips automesh2dui models through DXF, shapefile, geo and mesh files in one temporary
 * folder shared by all tests. Dxf writes a small DXF with one entity of each kind on its own
 * layer, imports it and attaches a five-node mesh, and most tests start from that model. Checks
 * compare reimported line types, layers and lengths, fixed bytes of written files and counts after
 * meshing.
 */
using System.Buffers.Binary;
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class FilesTests
{
    /// <summary>
    /// Created once for the class and ending in a slash, so file names are appended directly.
    /// </summary>
    static readonly string D = Directory.CreateTempSubdirectory("amgf").FullName + "/";

    // The DXF entity kinds on layers A..F; a quad and a triangle.
    static automesh2dui Dxf()
    {
        // Splitting on spaces puts each DXF group code and value on its own line.
        File.WriteAllText(D + "a.dxf", string.Join("\n", ("0 SECTION 2 ENTITIES 0 LINE 8 A 11 10 0 ARC 8 B 40 5 51 90 0 CIRCLE 8 C 40 2 0 ELLIPSE 8 D 11 4 40 0.5 42 3 " +
            "0 LWPOLYLINE 8 E 10 0 20 0 10 5 20 5 10 10 20 0 0 SPLINE 8 F 10 0 20 0 10 1 20 2 10 2 20 2 10 3 20 0 0 ENDSEC").Split(' ')));
        var a = new automesh2dui();
        a.ImportDxfFile(D + "a.dxf");
        // Nodes (0,0), (1,0), (1,1), (0,1), (2,0); elements fill four slots each, the triangle 1,
        // 4, 2 repeating its last node.
        a.SetMesh(5, new double[] { 0, 0, 1, 0, 1, 1, 0, 1, 2, 0 }, 2, new[] { 0, 1, 2, 3, 1, 4, 2, 2 });
        return a;
    }

    [Fact]
    public void DxfEntitiesAndLayersRoundTrip()
    {
        var (a, b) = (Dxf(), new automesh2dui());
        Assert.Equal((0, 0), (a.ExportDxfFile(D + "b.dxf"), b.ImportDxfFile(D + "b.dxf")));
        for (int i = 1; i <= 6; i++)
            Assert.Equal((i, $"{"ABCDEF"[i - 1]}", $"{a.GetLineLen(i):F6}"), (b.GetLineType(i), b.GetLayerName(b.GetLineLayer(i)), $"{b.GetLineLen(i):F6}"));
        Assert.Equal((3, 4), (b.GetNumptOnPolyline(5), b.GetNumptOnSpline(6)));
        b.AddADomain(2, new[] { 1, 5 });
        b.GenMeshInDomain(1, 1);
        Assert.Equal(25, Enumerable.Range(0, b.GetNumOfElements(1)).Sum(e => b.GetElementArea(1, e)), 9); // the corner kept
        b.SetPolylineMeshPars(45, 8, false); // the turn, 7.07 from the ends, is a node
        b.MeshALine(5, 100.0, false);
        Assert.Equal(3, b.GetNumNodesOnLine(5));
    }

    [Fact]
    public void ShapefilesAndTheirCounts()
    {
        var (a, b) = (Dxf(), new automesh2dui());
        Assert.Equal((0, 0, 0), (a.ExportShpFile(D + "l.shp"), b.ImportShpFile(D + "l.shp"), a.SaveMshToShpFile(D + "m.shp")));
        var s = File.ReadAllBytes(D + "m.shp");
        // By the shapefile layout: the big-endian int at byte 24 is the file length in 16-bit
        // words, byte 32 the shape type (5, polygon), the .shx holds a 100-byte header plus 8
        // bytes per record (two elements, 116), and .dbf byte 4 the record count.
        Assert.Equal((6, 5, s.Length / 2, 5, 116L, 2), (b.GetNumOfLines(), b.GetLineType(6), BinaryPrimitives.ReadInt32BigEndian(s[24..]), s[32], new FileInfo(D + "m.shx").Length, File.ReadAllBytes(D + "m.dbf")[4]));
        b.AddADomain(1, new[] { 3 });
        a.AddDomainsFrom(b); // its layer 1 is "l", a's "A"
        Assert.Equal("l", a.GetLayerName(a.GetLineLayer(7)));
    }

    [Fact]
    public void GeoFileRoundTrip()
    {
        var (a, b) = (Dxf(), new automesh2dui());
        a.AddASptline(a.AddAPoint(2, 0, 0.5, 2), 2, 1, 0.2, 1);
        a.RemoveALine(1); // the sptline's base leaves the line list
        a.AddADomain(1, new[] { 2 });
        a.MeshAllLines(1, true);
        a.ExportGeoFile(D + "a.geo");
        b.ImportGeoFile(D + "a.geo");
        b.ExportGeoFile(D + "b.geo");
        Assert.Equal(File.ReadAllText(D + "a.geo"), File.ReadAllText(D + "b.geo"));
    }

    [Fact]
    public void NineNodeMesh()
    {
        Assert.Equal(0, Dxf().Save9NodeMshToFile(D + "9.msh"));
        var r = File.ReadAllLines(D + "9.msh");
        Assert.Equal(("13 1.3333333333333333 0.3333333333333333", "2 1 4 2 2 9 10 2 6 12"), (r[13], r[16]));
    }

    [Fact]
    public void BeamMeshes()
    {
        var (a, b, _) = (new automesh2dui(), new automesh2dui(), Dxf());
        int n = a.AutoMeshForBeam1(D + "a.dxf", 1);
        // AutoMeshForBeam2 runs before the node counts are subtracted, as tuple items are
        // evaluated left to right.
        Assert.Equal((n, n, 0), (b.AutoMeshForBeam2(D + "a.dxf", 1), b.GetNumOfNodes() - a.GetNumOfNodes(), a.SaveMshToFile(D + "b.msh")));
        string m = File.ReadAllText(D + "b.msh");
        Assert.Contains($"\n0\n{n}\n", m); // no elements, n beams
        Assert.Contains(" 5 5\n", m); // the corner
    }

    [Fact]
    public void Example7()
    {
        var (o, dir) = Example.Run(7);
        // Five "numnp = " lines split the output into six pieces.
        Assert.Equal((true, 6, 3), (o.Contains("num of domains: 4"), o.Split("numnp = ").Length, Directory.GetFiles(dir, "test1*").Length));
    }

    [Fact]
    public void MissingFiles()
    {
        var a = new automesh2dui();
        // "-" names no file; each call returns its failure code instead of throwing.
        Assert.Equal((1, 1, -1), (a.ImportShpFile("-"), a.ImportGeoFile("-"), a.AutoMeshForBeam1("-", 1)));
    }
}
