/*
 * Checks the star, crown and retry bookkeeping of UserData and LevelInfo directly; the TestGame
 * only captures printed output.
 */
using Xunit;

/// <summary>The rules the game rests on, each with the cases that take different paths.</summary>
public class RuleTests
{
    [Fact]
    public void StarAndCrownTotalsStopAtTheFirstGap()
    {
        using var game = new TestGame();
        var user = new UserData();
        user.UpdateLevelInfo(0, 1, 3, true);
        user.UpdateLevelInfo(0, 2, 2);
        user.UpdateLevelInfo(0, 4, 3, true);
        user.UpdateLevelInfo(2, 1, 3, true);
        // Category 0 counts levels 1 and 2 (3 + 2) and stops at missing level 3; category 2
        // follows missing category 1, so it adds nothing: 5 stars, 1 crown.
        Assert.Equal(5, user.CountTotalStars());
        Assert.Equal(1, user.CountTotalCrowns());

        // A worse result keeps the best stars.
        user.UpdateLevelInfo(0, 2, 1);
        Assert.Equal(5, user.CountTotalStars());
    }

    [Fact]
    public void RetriesAreCountedPerStarAndUntilTheFirstCrown()
    {
        using var game = new TestGame();
        var level = new LevelInfo(1);
        // The crown comes on the second three-star call, so retryToCrown stops at 2 while later
        // three-star tries still count.
        level.UpdateRetry(2);
        level.UpdateRetry(3, true);
        level.UpdateRetry(3, false);
        Assert.Equal(1, level.listRetryByStar[2]);
        Assert.Equal(2, level.listRetryByStar[3]);
        Assert.Equal(2, level.retryToCrown);
        Assert.True(level.isCrown);
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(game.Output.ToString(), "game analytics. NumStarsByLevel").Count);
    }
}
