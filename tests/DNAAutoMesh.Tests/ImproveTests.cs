/*
 * Tests for element quality, mesh validity, local improvement, smoothing, and the structured,
 * thin-wall and concrete generators of both wrapper classes. Mesh loads quads straight onto the
 * shared Squares node table. Poly builds a closed polygon of straight lines with one domain to
 * mesh. Each test makes its own instance, so no state is shared between tests.
 */
using automesh2dcs;

namespace DNAAutoMesh.Tests;

public class ImproveTests
{
    /// <summary>
    /// el is a flat list of four node indices per quad, so el.Length / 4 is the element count; the
    /// node count 8 matches the eight coordinate pairs in Squares.
    /// </summary>
    static automesh2dui Mesh(params int[] el)
    {
        var a = new automesh2dui();
        a.SetMesh(8, Squares, el.Length / 4, el);
        return a;
    }

    static automesh2dui Poly(params double[] p)
    {
        var a = new automesh2dui();
        // The modulo closes the polygon: with four points (eight values), i = 6 draws from (p[6],
        // p[7]) back to (p[0], p[1]).
        for (int i = 0; i < p.Length; i += 2) a.AddAStLine(p[i], p[i + 1], p[(i + 2) % p.Length], p[(i + 3) % p.Length]);
        a.AddADomain();
        return a;
    }

    // Nodes 0-3: a 6 x 6 square; 4-7: a 2 x 2 one inside.
    static readonly double[] Squares = { 0, 0, 6, 0, 6, 6, 0, 6, 2, 2, 4, 2, 4, 4, 2, 4 };

    [Fact]
    public void ElementQualityOfBothClasses()
    {
        // Quality types 0, 1 and 2 on the quad 0, 1, 5, 4 are joined by the other class's overload
        // on nodes 2 and 3 of Squares. Rounding to nine places lets these exact values compare
        // despite floating error.
        var q = new[] { 0, 1, 2 }.Select(t => Mesh(0, 1, 5, 4).GetElementQuality(t, 0)).Append(new automesh2d().GetElementQuality(2, 3, Squares));
        Assert.Equal(new double[] { 3, 45, 135, 90 }, q.Select(x => System.Math.Round(x, 9)));
    }

    [Fact]
    public void ClockwiseOrEdgeInThreeIsInvalid() => Assert.False(Mesh(0, 2, 1, 1).CheckMeshValid() || Mesh(0, 1, 2, 2, 0, 1, 2, 2, 0, 1, 2, 2).CheckMeshValid());

    [Theory]
    [InlineData(9)]
    [InlineData(10)]
    public void ExampleCleansUpTheSample(int no) => Assert.Equal("16", File.ReadAllLines(Path.Combine(Example.Run(no).dir, "AfterCleanup.msh"))[26]);

    [Fact]
    public void LocalImproveAndSmoothing()
    {
        // A trapezoid 60 wide at the base and 30 at the top, 20 high, so its structured mesh has
        // skewed elements to improve.
        var a = Poly(0, 0, 60, 0, 45, 20, 15, 20);
        a.GenerateStructuredMesh(1, 10, 1);
        // This is re-evaluated on each call, so it sees the elements as they are after each step.
        double MinAngle() => Enumerable.Range(0, a.GetNumOfElements(1)).Min(e => a.GetElementQuality(1, 1, e));
        double q = MinAngle();
        a.LocalImprove(1, 1);
        double r = MinAngle();
        a.SmoothMesh(1, 1);
        // Improvement must raise the worst value by over 15, and smoothing by a further 3, while
        // the mesh stays valid.
        Assert.True(r > q + 15 && MinAngle() > r + 3 && a.CheckMeshValid(1));
    }

    [Fact]
    public void StructuredThinWallAndConcrete()
    {
        var a = Poly(0, 0, 100, 0, 100, 50, 0, 50);
        // Tuple items run left to right, so each count is read just after its generator call: 50
        // elements for the 100 x 50 rectangle, then 100 with the other option.
        Assert.Equal((0, 50, 0, 100), (a.GenerateStructuredMesh(1, 10, 0), a.GetNumOfElements(1), a.GenerateAllStructuredMesh(10, 1), a.GetNumOfElements(1)));
        // These add a second 100 x 50 rectangle sharing the edge x = 100, and AutoDefineDomains
        // finds it as a domain.
        a.AddAStLine(100, 0, 200, 0); a.AddAStLine(200, 0, 200, 50); a.AddAStLine(200, 50, 100, 50);
        a.AutoDefineDomains();
        a.GenerateAllStructuredMesh(10, 0);
        a.MergeMeshes();
        Assert.Equal(126, a.GetNumOfNodes()); // 21 x 6, shared nodes once
        a = Poly(0, 0, 100, 0, 100, 4, 0, 4);
        // A 100 x 4 strip takes 10 elements along its length.
        Assert.Equal((0, 10), (a.GenerateMeshForThinWall(1, 10), a.GetNumOfElements(1)));
        a = Poly(0, 0, 20, 0, 20, 10, 10, 10, 10, 20, 0, 20);
        // On this L-shape the structured generator returns 1, while the concrete generator returns
        // 0.
        Assert.Equal((1, 0), (a.GenerateAllStructuredMesh(10, 0), a.GenerateMeshForConcrete(1, 10)));
    }
}
