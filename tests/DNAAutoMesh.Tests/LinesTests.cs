/*
 * Tests point and line creation, lookup, geometry queries and editing on automesh2dui, reading
 * results through pointer out-parameters, which is why the class is unsafe. Shapes adds five lines
 * in a fixed order, so tests can refer to them by the numbers 1 to 5.
 */
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public unsafe class LinesTests
{
    // 1 straight, 2 half arc, 3 circle (layer 7), 4 half ellipse, 5 half of line 1.
    static automesh2dui Shapes()
    {
        var a = new automesh2dui();
        a.AddAStLine(0, 0, 2, 0);
        a.AddAnArc(2, 0, 1, 1, 0, 0);
        a.AddACircle(a.AddAPoint(5, 0, 0, 0), 2, 7);
        a.AddAnEllipse(0.0, 5, 2, 1, 0, 0, 180);
        a.AddASptline(1, a.AddAPoint(1, 0, 0, 0), 1, 0, 0.5);
        return a;
    }

    [Fact]
    public void PointsMergeWithinToleranceAndRenumber()
    {
        var a = new automesh2dui();
        a.SetTolerance(0.01);
        // The second point lies within the 0.01 tolerance and returns the existing number 1, while
        // AddAPointNoCheck adds point 2 regardless.
        Assert.Equal((1, 1, 2), (a.AddAPoint(0, 0, 0, 0), a.AddAPoint(0.005, 0, 0, 0), a.AddAPointNoCheck(0.005, 0, 0, 0)));
        a.AddAStLine(2, a.AddAPoint(3, 4, 0, 0), 1);
        Assert.Equal((0, 1), (a.IsAPointUsed(1), a.IsAPointUsed(2)));
        // Merging folds the duplicate point 2 into point 1 and renumbers, so (3, 4) becomes point
        // 2 and the line then runs from 1 to 2.
        a.MergePoints();
        double x, y; int n1, n2;
        a.GetPoint(2, &x, &y);
        a.GetStLine(1, &n1, &n2);
        Assert.Equal((2, 3.0, 4.0, 1, 2), (a.GetNumOfPoints(), x, y, n1, n2));
        // Removing point 1 takes the line with it, so clearing free points leaves nothing.
        a.RemoveAPoint(1);
        a.RemoveFreePoints();
        Assert.Equal((0, 0), (a.GetNumOfPoints(), a.GetNumOfLines()));
    }

    [Fact]
    public void AddAndReadLines()
    {
        var a = Shapes();
        Assert.Equal(1, a.AddAStLine(2, 0, 0, 0));
        Assert.Equal((7, "7"), (a.GetLineLayer(3), a.GetLayerName(7)));
        Assert.Equal((1, 2, 3, 0), (a.GetStLineNo(2, 1), a.GetArcNo(1, 3, 2), a.GetCircleNo(4, 2), a.GetCircleNo(4, 1)));
        double x, y;
        a.GetMaxMinLineLen(&x, &y);
        Assert.Equal((4 * Math.PI, 1), (x, y));
    }

    [Fact]
    public void CurvePositionsAndLengths()
    {
        var a = Shapes();
        double[] e = { 0, 0, 1, 0, 2, 0, 2, 0, 1, 1, 0, 0, 7, 0, 3, 0, 7, 0, 2, 5, 0, 6, -2, 5, 0, 0, .5, 0, 1, 0 };
        for (int k = 0; k < 15; k++)
        {
            double x, y;
            a.GetCurvePos(k / 3 + 1, k % 3 / 2.0, &x, &y);
            Assert.Equal((e[2 * k], e[2 * k + 1]), (Math.Round(x, 6), Math.Round(y, 6)));
        }
        Assert.Equal((Math.PI, 4 * Math.PI), (a.GetLineLen(2), a.GetLineLen(3)));
        // With semi-axes 2 and 1 the formula gives π(9 - √35) for the whole ellipse, halved here.
        // The 1e-4 tolerance absorbs the approximation.
        Assert.Equal(Math.PI / 2 * (9 - Math.Sqrt(35)), a.GetLineLen(4), 1e-4); // Ramanujan
    }

    [Fact]
    public void LinePropertyReachesTheCaller()
    {
        Shapes().LineProperty(2, out string s);
        Assert.Equal("type 2, layer 1, points 2 to 1, length 3.14159", s);
    }

    [Fact]
    public void EditLines()
    {
        var a = new automesh2dui();
        a.AddAStLine(0, 0, 1, 0); a.AddAStLine(1, 0, 2, 0.1); a.AddAStLine(2, 0.1, 2, 2); a.AddAnArc(2, 2, 1, 3, 0, 2); a.AddAStLine(0, 2, 0, 0);
        a.AddACircle(0.5, 0, 0.25);
        Assert.Equal((2, 0), (a.IsLineInterSection(1, 6), a.IsLineInterSection(1, 2)));
        a.AddADomain(5, new[] { 1, 2, 3, 4, 5 });
        a.AddAnArc(0, 2, 1, 3, 2, 2);
        // The seventh line repeats the arc's end points and centre, and merging brings the count
        // back to 6.
        a.MergeLines();
        Assert.Equal(6, a.GetNumOfLines());
        a.RemoveFreeLines();
        // Removing free lines and simplifying together take the count from 6 to 4.
        a.SimplifyLines(10);
        Assert.Equal((4, 1), (a.GetNumOfLines(), a.IsALineUsed(1)));
        a.CompositeCurves(10);
        Assert.Equal((2, 8, 3), (a.GetNumOfLines(), a.GetLineType(2), a.GetNumlnOnVtpline(2)));
        a.DelCompCurves();
        a.RemoveALine(2);
        Assert.Equal((3, 0), (a.GetNumOfLines(), a.IsALineUsed(1)));
    }
}
