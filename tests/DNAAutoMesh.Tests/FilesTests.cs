using System;
using System.IO;
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class FilesTests
{
    static readonly string D = Directory.CreateTempSubdirectory("amgf").FullName + "/";

    // LINE, ARC, CIRCLE, ELLIPSE, LWPOLYLINE (turning 90 degrees at its middle vertex) and SPLINE on layers A..F.
    static automesh2dui Dxf()
    {
        File.WriteAllText(D + "a.dxf", string.Join("\n", ("0 SECTION 2 ENTITIES 0 LINE 8 A 11 10 0 ARC 8 B 40 5 51 90 0 CIRCLE 8 C 40 2 0 ELLIPSE 8 D 11 4 40 0.5 42 3 " +
            "0 LWPOLYLINE 8 E 10 0 20 0 10 5 20 5 10 10 20 0 0 SPLINE 8 F 10 0 20 0 10 1 20 2 10 2 20 2 10 3 20 0 0 ENDSEC").Split(' ')));
        var a = new automesh2dui();
        Assert.Equal(0, a.ImportDxfFile(D + "a.dxf"));
        return a;
    }

    static automesh2dui Mesh()
    {
        var a = new automesh2dui();
        a.SetMesh(5, new double[] { 0, 0, 1, 0, 1, 1, 0, 1, 2, 0 }, 2, new[] { 0, 1, 2, 3, 1, 4, 2, 2 });
        return a;
    }

    static object L(automesh2dui m, int i) => (m.GetLineType(i), m.GetLayerName(m.GetLineLayer(i)), Math.Round(m.GetLineLen(i), 6));

    [Fact]
    public void DxfEntityKindsComeInWithTheirLayers()
    {
        var a = Dxf();
        for (int i = 1; i <= 6; i++) Assert.Equal((i, "ABCDEF"[i - 1].ToString()), (a.GetLineType(i), a.GetLayerName(a.GetLineLayer(i))));
        Assert.Equal((3, 4, 7.853982), (a.GetNumptOnPolyline(5), a.GetNumptOnSpline(6), Math.Round(a.GetLineLen(2), 6)));
    }

    [Theory]
    [InlineData(45, 0, true, 3)]
    [InlineData(100, 0, true, 2)]
    [InlineData(45, 8, true, 2)]
    [InlineData(45, 8, false, 3)]
    public void DxfRoundTripsAndPolylineTurnsBecomeNodes(double ang, double dis, bool keepEnd, int nodes)
    {
        var (a, b) = (Dxf(), new automesh2dui());
        Assert.Equal((0, 0), (a.ExportDxfFile(D + "b.dxf"), b.ImportDxfFile(D + "b.dxf")));
        for (int i = 1; i <= 6; i++) Assert.Equal(L(a, i), L(b, i));
        b.SetPolylineMeshPars(ang, dis, keepEnd);
        b.MeshALine(5, 100.0, false);
        Assert.Equal(nodes, b.GetNumNodesOnLine(5));
    }

    [Fact]
    public void ShapefilesTakeLinesOutAndBackAsPolylines()
    {
        var b = new automesh2dui();
        Assert.Equal((0, 0), (Dxf().ExportShpFile(D + "l.shp"), b.ImportShpFile(D + "l.shp")));
        Assert.Equal((6, 5), (b.GetNumOfLines(), b.GetLineType(6)));
    }

    [Fact]
    public void ShapefileHeaderAndRecordCounts()
    {
        Assert.Equal(0, Mesh().SaveMshToShpFile(D + "m.shp"));
        byte[] s = File.ReadAllBytes(D + "m.shp"), x = File.ReadAllBytes(D + "m.shx");
        int B(byte[] f, int at) => (f[at] << 24) | (f[at + 1] << 16) | (f[at + 2] << 8) | f[at + 3];
        Assert.Equal((9994, s.Length, 1000, 5), (B(s, 0), 2 * B(s, 24), BitConverter.ToInt32(s, 28), BitConverter.ToInt32(s, 32)));
        Assert.Equal((116, 116, 2), (x.Length, 2 * B(x, 24), BitConverter.ToInt32(File.ReadAllBytes(D + "m.dbf"), 4)));
    }

    [Fact]
    public void GeoFileBringsBackEverything()
    {
        var (a, b) = (Dxf(), new automesh2dui());
        a.AddAPoint(3, 3, 0.5, 2);
        a.AddASptline(a.AddAPoint(2, 0, 0, 0), a.AddAPoint(6, 0, 0, 0), 1, 0.2, 0.6);
        a.RemoveALine(1); // the sptline's base goes out of the line list
        a.AddADomain(1, new[] { 2 });
        a.SetDomainName(1, "a b");
        a.MeshALine(3, 4, 1.0);
        a.SetFixedOption(3, true);
        Assert.Equal((0, 0, 0), (a.ExportGeoFile(D + "a.geo"), b.ImportGeoFile(D + "a.geo"), b.ExportGeoFile(D + "b.geo")));
        Assert.Equal(File.ReadAllText(D + "a.geo"), File.ReadAllText(D + "b.geo"));
        Assert.Equal(("a b", 6), (b.GetDomainName(1), b.GetNumOfLines()));
    }

    [Fact]
    public void NineNodeMeshNumbersMidSidesAfterCornersAndCentresLast()
    {
        Assert.Equal(0, Mesh().Save9NodeMshToFile(D + "9.msh"));
        var r = File.ReadAllLines(D + "9.msh");
        Assert.Equal(("13", "13 1.3333333333333333 0.3333333333333333", "2 1 4 2 2 9 10 2 6 12"), (r[0], r[13], r[16]));
    }

    [Fact]
    public void BeamsOfAtMostTheSizeGoIntoTheWholeMesh()
    {
        var (a, b, _) = (new automesh2dui(), new automesh2dui(), Dxf());
        int n = a.AutoMeshForBeam1(D + "a.dxf", 1), np = a.GetNumOfNodes();
        Assert.Equal((n, np + n, 0), (b.AutoMeshForBeam2(D + "a.dxf", 1), b.GetNumOfNodes(), b.SaveMshToFile(D + "b.msh")));
        var r = File.ReadAllLines(D + "b.msh");
        Assert.Equal(($"{n}", 4), (r[np + n + 2], r[np + n + 3].Split(' ', StringSplitOptions.RemoveEmptyEntries).Length));
    }

    [Fact]
    public void Example7WritesGeoAndMeshFilesAndCountsFourDomains()
    {
        var (o, dir) = Example.Run(7);
        Assert.Equal((true, 6), (o.Contains("num of domains: 4"), o.Split("numnp = ").Length));
        foreach (var f in new[] { "test1a.geo", "test1b.geo", "test1.msh" }) Assert.True(File.Exists(Path.Combine(dir, f)));
    }

    [Fact]
    public void AMissingFileGivesAnErrorCode()
    {
        var a = new automesh2dui();
        Assert.Equal((1, 1, 1, -1), (a.ImportDxfFile("no.dxf"), a.ImportShpFile("no.shp"), a.ImportGeoFile("no.geo"), a.AutoMeshForBeam1("no.dxf", 1)));
    }
}
