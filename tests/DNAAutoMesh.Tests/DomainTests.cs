using System;
using System.Linq;
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class DomainTests
{
    static int[] Poly(automesh2dui a, int layer, params double[] xy)
    {
        var p = Enumerable.Range(0, xy.Length / 2).Select(i => a.AddAPoint(xy[2 * i], xy[2 * i + 1], 0, 0)).ToArray();
        return p.Select((n, i) => a.AddAStLine(n, p[(i + 1) % p.Length], layer)).ToArray();
    }
    static int[] Sq(automesh2dui a, double x, double y, double s, int layer = 1) => Poly(a, layer, x, y, x + s, y, x + s, y + s, x, y + s);
    static automesh2dui One(params double[] xy) { var a = new automesh2dui(); a.AddADomain(xy.Length / 2, Poly(a, 1, xy)); return a; }

    [Fact]
    public void AutoDefine()
    {
        var a = new automesh2dui();
        foreach (var (x, y) in new[] { (0, 0), (100, 0), (100, 100), (0, 100) }) Sq(a, x, y, 100);
        Assert.Equal(4, a.AutoDefineDomains());
        Sq(a, 1, 1, 2); Sq(a, 2, 2, 2, 2);
        a.AutoDefineDomainsByLayer();
        Assert.Equal(6, a.GetNumOfDomains());
        Assert.Equal(7, a.AutoDefineDomains());
        Assert.Equal((40000, 9993), (Enumerable.Range(1, 7).Sum(a.GetDomainArea), a.GetDomainArea(1)));
    }

    [Fact]
    public void AddAndQuery()
    {
        var a = new automesh2dui();
        var l = Sq(a, 0, 0, 1);
        a.AddADomain(4, l); a.AddADomain(4, l.Reverse().ToArray());
        Assert.Equal(1, a.CheckCoincidentDomains());
        string f = System.IO.Path.GetTempFileName();
        System.IO.File.WriteAllText(f, "3\n1 5 0\n2 6 0\n3 5 1");
        Sq(a, 9, 0, 1);
        Assert.Equal((2, 3, 0), (a.AddADomain(f), a.AddADomain(), a.AddADomain("none")));
        Assert.True(a.isSimplyPolygon(1) && a.DomainIsOutmost(3) == 1 && a.DomainHasLine(3, 8) == 1 && a.DomainHasLine(2, 8) == 0);
        Assert.Equal((1, 3, 3), (a.GetNumOfLoopInDomain(2), a.NumOfLinesInDomain(2), a.GetDomainLnsArraySize(2)));
    }

    [Fact]
    public unsafe void CopyAndMoveLayer()
    {
        var a = new automesh2dui();
        Sq(a, 0, 0, 1); Sq(a, 5, 0, 1, 2);
        a.AutoDefineDomains();
        a.MoveLayerTo("2", new automesh2dui());
        var b = new automesh2dui();
        b.AddDomainsFrom(a);
        double x, y; b.GetCentroid(&x, &y);
        Assert.Equal((1, 0.5, 0.5), (b.GetNumOfDomains(), x, y));
    }

    [Fact]
    public unsafe void Measures()
    {
        var a = One(0, 0, 2, 0, 4, 0, 4, 2, 0, 2);
        Assert.Equal((8, 12, 12, 4.0 / 3), (a.GetDomainArea(1), a.GetDomainPerimeter(1), a.GetDomainOutPerimeter(1), a.GetDomainApprThickness(1)));
        Assert.Equal((4, 1, 5), (a.NumOfRightAngleInDomain(1, 1), a.NumOfFlatAngleInDomain(1, 1), a.GetVertexNum(1)));
        a.MoveToCentroid();
        double x, y; a.GetDomainCentroid(1, &x, &y);
        Assert.Equal((0.0, 0.0, 1, 0), (x, y, a.IsPointInDomain(2, 1, 1), a.IsPointInDomain(2.1, 0, 1)));
    }

    [Fact]
    public void VertexTypes()
    {
        var t = One(0, 0, 10, 0, 10 - 5 / Math.Tan(44 * Math.PI / 180), 5, 0, 5);
        Assert.Equal((0, 0), (One(0, 0, 3, 0, 3, 1, 0, 1).CheckVertexType(1), One(0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2).CheckVertexType(1)));
        Assert.NotEqual(0, t.CheckVertexType(1));
        Assert.Equal(0, t.AutoAdjustVertexType(1));
    }

    [Fact]
    public void TypeAndName()
    {
        var a = One(0, 0, 1, 0, 0, 1);
        a.SetDomainType(1, 3); a.SetDomainName(1, "wall");
        Assert.Equal((3, "wall"), (a.GetDomainType(1), a.GetDomainName(1)));
    }

    [Fact]
    public void SquareWithCircle()
    {
        var a = new automesh2dui();
        Sq(a, 0, 0, 10); a.AddACircle(5.0, 5, 2);
        Assert.Equal(2, a.AutoDefineDomains());
        Assert.Equal((2, 0, 1, 1, 0), (a.GetNumOfLoopInDomain(1), a.IsPointInDomain(5, 5, 1), a.IsPointInDomain(5, 5, 2), a.DomainIsOutmost(1), a.DomainIsOutmost(2)));
        Assert.Equal(100 - 4 * Math.PI, a.GetDomainArea(1), 0.2);
        a.RemoveInnerDomains();
        Assert.Equal(1, a.GetNumOfDomains());
    }

    [Fact]
    public void HalfDiscArea()
    {
        var a = new automesh2dui();
        a.AddADomain(2, new[] { a.AddAStLine(-10, 0, 10, 0), a.AddAnArc(10, 0, 0, 10, -10, 0) });
        Assert.Equal(50 * Math.PI, a.GetDomainArea(1), 1.5);
    }

    [Fact]
    public void RemovingRenumbers()
    {
        var a = new automesh2dui();
        for (int i = 0; i < 3; i++) a.AddADomain(4, Sq(a, 3 * i, 0, 1));
        a.RemoveADomain(1);
        Assert.Equal((2, 1), (a.GetNumOfDomains(), a.DomainHasLine(1, 5)));
        a.RemoveAllDomains();
        Assert.Equal(0, a.GetNumOfDomains());
    }
}
