using System;
using System.IO;
using System.Linq;
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class FilesTests
{
    static readonly string Dir = Directory.CreateTempSubdirectory("amgf").FullName + "/";

    // LINE, ARC, CIRCLE, ELLIPSE, LWPOLYLINE (a right-angle turn at its middle vertex) and SPLINE, on layers A..F.
    static automesh2dui Dxf()
    {
        File.WriteAllText(Dir + "a.dxf", string.Join("\n", ("0 SECTION 2 ENTITIES 0 LINE 8 A 10 0 20 0 11 10 21 0 0 ARC 8 B 10 0 20 0 40 5 50 0 51 90 " +
            "0 CIRCLE 8 C 10 0 20 0 40 2 0 ELLIPSE 8 D 10 0 20 0 11 4 21 0 40 0.5 41 0 42 3 0 LWPOLYLINE 8 E 90 3 70 0 10 0 20 0 10 5 20 5 10 10 20 0 " +
            "0 SPLINE 8 F 71 3 73 4 10 0 20 0 10 1 20 2 10 2 20 2 10 3 20 0 0 ENDSEC 0 EOF").Split(' ')));
        var a = new automesh2dui();
        Assert.Equal(0, a.ImportDxfFile(Dir + "a.dxf"));
        return a;
    }

    [Fact]
    public void DxfEntityKindsComeInWithTheirLayers()
    {
        var a = Dxf();
        for (int i = 1; i <= 6; i++) Assert.Equal((i, "ABCDEF"[i - 1].ToString()), (a.GetLineType(i), a.GetLayerName(a.GetLineLayer(i))));
        Assert.Equal((3, 4), (a.GetNumptOnPolyline(5), a.GetNumptOnSpline(6)));
        Assert.Equal(2.5 * Math.PI, a.GetLineLen(2), 9);
    }

    [Theory]
    [InlineData(45, 0, true, 3)]
    [InlineData(100, 0, true, 2)]
    [InlineData(45, 8, true, 2)]
    [InlineData(45, 8, false, 3)]
    public void DxfRoundTripsAndPolylineVerticesBecomeNodes(double ang, double dis, bool keepEnd, int nodes)
    {
        var a = Dxf();
        Assert.Equal(0, a.ExportDxfFile(Dir + "b.dxf"));
        var b = new automesh2dui();
        Assert.Equal(0, b.ImportDxfFile(Dir + "b.dxf"));
        object L(automesh2dui m, int i) => (m.GetLineType(i), m.GetLayerName(m.GetLineLayer(i)), Math.Round(m.GetLineLen(i), 6));
        for (int i = 1; i <= 6; i++) Assert.Equal(L(a, i), L(b, i));
        b.SetPolylineMeshPars(ang, dis, keepEnd);
        b.MeshALine(5, 100.0, false);
        Assert.Equal(nodes, b.GetNumNodesOnLine(5));
    }

    [Fact]
    public void ShapefilesCarryLinesAndElements()
    {
        Assert.Equal(0, Dxf().ExportShpFile(Dir + "l.shp"));
        var b = new automesh2dui();
        Assert.Equal(0, b.ImportShpFile(Dir + "l.shp"));
        Assert.Equal(6, b.GetNumOfLines());
        Assert.Equal(5, b.GetLineType(6));
    }

    static automesh2dui Mesh()
    {
        var a = new automesh2dui();
        a.SetMesh(5, new double[] { 0, 0, 1, 0, 1, 1, 0, 1, 2, 0 }, 2, new[] { 0, 1, 2, 3, 1, 4, 2, 2 });
        return a;
    }

    [Fact]
    public void ShapefileHeaderAndRecordCounts()
    {
        Assert.Equal(0, Mesh().SaveMshToShpFile(Dir + "m.shp"));
        byte[] s = File.ReadAllBytes(Dir + "m.shp"), x = File.ReadAllBytes(Dir + "m.shx"), d = File.ReadAllBytes(Dir + "m.dbf");
        int B(byte[] f, int at) => (f[at] << 24) | (f[at + 1] << 16) | (f[at + 2] << 8) | f[at + 3];
        Assert.Equal((9994, s.Length, 1000, 5), (B(s, 0), 2 * B(s, 24), BitConverter.ToInt32(s, 28), BitConverter.ToInt32(s, 32)));
        Assert.Equal((x.Length, 100 + 8 * 2, 2), (2 * B(x, 24), x.Length, BitConverter.ToInt32(d, 4)));
    }

    [Fact]
    public void GeoFileBringsBackEverything()
    {
        var a = Dxf();
        a.AddAPoint(3, 3, 0.5, 2);
        a.AddASptline(a.AddAPoint(2, 0, 0, 0), a.AddAPoint(6, 0, 0, 0), 1, 0.2, 0.6);
        a.RemoveALine(1);
        a.AddADomain(1, new[] { 2 });
        a.SetDomainName(1, "a b");
        a.MeshALine(3, 4, 1.0);
        a.SetFixedOption(3, true);
        Assert.Equal(0, a.ExportGeoFile(Dir + "a.geo"));
        var b = new automesh2dui();
        Assert.Equal(0, b.ImportGeoFile(Dir + "a.geo"));
        Assert.Equal(0, b.ExportGeoFile(Dir + "b.geo"));
        Assert.Equal(File.ReadAllText(Dir + "a.geo"), File.ReadAllText(Dir + "b.geo"));
        Assert.Equal(("a b", 6), (b.GetDomainName(1), b.GetNumOfLines()));
    }

    [Fact]
    public void NineNodeMeshNumbersMidSidesAfterCornersAndCentresLast()
    {
        Assert.Equal(0, Mesh().Save9NodeMshToFile(Dir + "9.msh"));
        var r = File.ReadAllLines(Dir + "9.msh");
        Assert.Equal(("13", "13 1.3333333333333333 0.3333333333333333", "2", "2 1 4 2 2 9 10 2 6 12"), (r[0], r[13], r[14], r[16]));
    }

    [Fact]
    public void BeamsOfAtMostTheSizeGoIntoTheWholeMesh()
    {
        Dxf();
        var a = new automesh2dui();
        int n = a.AutoMeshForBeam1(Dir + "a.dxf", 1), np = a.GetNumOfNodes();
        var b = new automesh2dui();
        Assert.Equal(n, b.AutoMeshForBeam2(Dir + "a.dxf", 1));
        Assert.Equal(np + n, b.GetNumOfNodes());
        Assert.Equal(0, b.SaveMshToFile(Dir + "b.msh"));
        var r = File.ReadAllLines(Dir + "b.msh");
        Assert.Equal(($"{n}", 4), (r[np + 2], r[np + 3].Split(' ', StringSplitOptions.RemoveEmptyEntries).Length));
    }

    [Fact]
    public void Example7WritesGeoAndMeshFilesAndCountsFourDomains()
    {
        var (o, dir) = Example.Run(7);
        Assert.Contains("num of domains: 4", o);
        Assert.Equal(5, o.Split("numnp = ").Length - 1);
        Assert.True(new[] { "test1a.geo", "test1b.geo", "test1.msh" }.All(f => File.Exists(Path.Combine(dir, f))));
    }

    [Fact]
    public void AMissingFileGivesAnErrorCode()
    {
        var a = new automesh2dui();
        Assert.Equal((1, 1, 1, -1), (a.ImportDxfFile("no.dxf"), a.ImportShpFile("no.shp"), a.ImportGeoFile("no.geo"), a.AutoMeshForBeam1("no.dxf", 1)));
    }
}
