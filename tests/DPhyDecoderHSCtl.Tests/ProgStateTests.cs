/*
 * Checks ProgState progress: 200 in the range 100..300 gives 50%, values past the end give 100,
 * and status reads the percent.
 */
using BelriTia;
using Xunit;

public class ProgStateTests
{
    [Fact]
    public void ProgressIsPercentOfRangeCappedAt100()
    {
        var ps = new ProgState { taskString = "Programming", startVal = 100, endVal = 300 };
        Assert.Equal(50.0, ps.PctComplete(200));
        Assert.Equal(100.0, ps.PctComplete(1000));
        ps.UpdateStatus(150);
        Assert.Equal("Programming 25% complete", ps.statusString);
    }
}
