/*
 * Example 11 is outside the range, so only the prompt may be printed.
 */
namespace DNAAutoMesh.Tests;

public class ProgramTests
{
    [Fact]
    public void NumberOutsideTheExamplesPromptsAndEndsQuietly()
    {
        var (output, _) = Example.Run(11);
        Assert.Equal("Please input the exmpale no (0-9):", output.Trim());
    }
}
