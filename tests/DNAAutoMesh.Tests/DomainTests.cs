/*
 * Tests domain definition and domain queries of automesh2dui on small shapes made of straight
 * lines. Poly closes a polygon given as x, y pairs into lines and returns their numbers, Sq makes
 * a square from its lower-left corner and side, and One wraps a polygon into a model with one
 * domain. Assertions compare tuples, so one check covers several results, computed left to right.
 */
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class DomainTests
{
    /// <summary>
    /// Line i runs from point i to point i+1, the last wrapping to point 0.
    /// </summary>
    static int[] Poly(automesh2dui a, params double[] xy) =>
        Enumerable.Range(0, xy.Length / 2).Select(i => a.AddAStLine(xy[2 * i], xy[2 * i + 1], xy[(2 * i + 2) % xy.Length], xy[(2 * i + 3) % xy.Length])).ToArray();
    static int[] Sq(automesh2dui a, double x, double y, double s) => Poly(a, x, y, x + s, y, x + s, y + s, x, y + s);
    static automesh2dui One(params double[] xy) { var a = new automesh2dui(); a.AddADomain(xy.Length / 2, Poly(a, xy)); return a; }

    [Fact]
    public void AutoDefine()
    {
        var a = new automesh2dui();
        // Four 100-wide squares at (0,0), (100,0), (0,100) and (100,100).
        for (int i = 0; i < 4; i++) Sq(a, i % 2 * 100, i / 2 * 100, 100);
        a.AddACircle(a.AddAPoint(100, 110, 0, 0), 50, 2);
        a.AutoDefineDomainsByLayer();
        // The domain count is read before AutoDefineDomains runs, since tuple items are evaluated
        // left to right.
        Assert.Equal((5, 8), (a.GetNumOfDomains(), a.AutoDefineDomains()));
    }

    [Fact]
    public void AddAndQuery()
    {
        var a = One(0, 0, 1, 0, 1, 1);
        a.AddADomain(3, new[] { 3, 2, 1 });
        var f = Path.GetTempFileName();
        File.WriteAllText(f, "3\n1 5 0\n2 6 0\n3 5 1");
        Sq(a, 9, 0, 1);
        // CheckCoincidentDomains runs before the file and default domains are added.
        Assert.Equal((1, 2, 3), (a.CheckCoincidentDomains(), a.AddADomain(f), a.AddADomain()));
        Assert.Equal((true, 3), (a.isSimplyPolygon(1), a.NumOfLinesInDomain(2)));
    }

    [Fact]
    public void CopyAndMoveLayer()
    {
        var a = new automesh2dui();
        Sq(a, 0, 0, 1); a.AddACircle(a.AddAPoint(5, 0, 0, 0), 1, 2);
        a.AutoDefineDomains();
        a.MoveLayerTo("2", new automesh2dui());
        var b = new automesh2dui();
        b.AddDomainsFrom(a);
        Assert.Equal((1, 1.0), (b.GetNumOfDomains(), b.GetDomainArea(1)));
    }

    [Fact]
    public void Measures()
    {
        // A 4 by 2 rectangle with an extra vertex at (2,0): area 8, perimeter 12.
        var a = One(0, 0, 2, 0, 4, 0, 4, 2, 0, 2);
        Assert.Equal((8, 12, 12, 4.0 / 3), (a.GetDomainArea(1), a.GetDomainPerimeter(1), a.GetDomainOutPerimeter(1), a.GetDomainApprThickness(1)));
        // Four right angles, one flat angle at (2,0), five vertices.
        Assert.Equal((4, 1, 5, 0), (a.NumOfRightAngleInDomain(1, 1), a.NumOfFlatAngleInDomain(1, 1), a.GetVertexNum(1), a.CheckVertexType(1)));
        a.MoveToCentroid();
        // The test expects the former corner (0,0) at (-2,-1) after the move.
        Assert.Equal(1, a.IsPointInDomain(-2, -1, 1));
    }

    [Fact]
    public void VertexTypesAndName()
    {
        var t = One(0, 0, 10, 0, 4.82, 5, 0, 5);
        Assert.NotEqual(0, t.CheckVertexType(1));
        t.SetDomainType(1, 3); t.SetDomainName(1, "wall");
        Assert.Equal((0, 3, "wall"), (t.AutoAdjustVertexType(1), t.GetDomainType(1), t.GetDomainName(1)));
    }

    [Fact]
    public void HoleHalfDiscAndRenumbering()
    {
        var a = new automesh2dui();
        Sq(a, 0, 0, 10); a.AddACircle(5.0, 5, 2);
        // A 10 by 10 square with a radius-2 disc: domain 1 has two loops and excludes the centre.
        Assert.Equal((2, 2, 0, 0), (a.AutoDefineDomains(), a.GetNumOfLoopInDomain(1), a.IsPointInDomain(5, 5, 1), a.DomainIsOutmost(2)));
        Assert.Equal(100 - 4 * Math.PI, a.GetDomainArea(1), 0.2);
        a.RemoveInnerDomains();
        // A half disc: a diameter plus an arc through (0,1), area π/2.
        a.AddADomain(2, new[] { a.AddAStLine(-1, 0, 1, 0), a.AddAnArc(1, 0, 0, 1, -1, 0) });
        Assert.Equal(Math.PI / 2, a.GetDomainArea(2), 0.02);
        Assert.Equal((2, 0), (a.NumOfRightAngleInDomain(2, 1), a.NumOfFlatAngleInDomain(1, 1))); // a circle has no corner
        a.RemoveADomain(1);
        Assert.Equal(1, a.DomainHasLine(1, a.GetNumOfLines()));
    }
}
