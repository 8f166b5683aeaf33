/*
 * Plays level 1 of the first category with timed holds of the faucet and checks the victory or
 * failure popups, the result screen, the saved level record and the singleton totals. Every round
 * starts from FirstLevel, and Hold presses, waits the given seconds and releases, so the hold
 * length alone decides the outcome through the fill rates in the class summary. Waits after the
 * release give the popups time to finish before the screen is read.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A round of FillWater, played through the start. Level 1 of the first category fills
/// 0.4 per second up to 80%, then 0.2 per second: 3 s is perfect, 3.25 s overflows, 4 s explodes.</summary>
public class RoundTests
{
    /// <summary>
    /// Six seconds bring the loading to the main menu, and two more let level 1 open after the tap.
    /// </summary>
    static TestGame FirstLevel() => new TestGame().Boot().Run("wait 6", "click Tap To Start", "wait 2");

    /// <summary>
    /// The release comes after exactly the waited seconds, so the fill reached is fixed by the
    /// argument.
    /// </summary>
    static TestGame Hold(TestGame game, float seconds) => game.Run("press Faucet", "wait " + seconds, "release Faucet");

    /// <summary>
    /// Asserting the load first makes a missing save fail here instead of as a null reference
    /// later.
    /// </summary>
    static UserData Saved(TestGame game)
    {
        UserData saved = null;
        Assert.True(MyUtils.LoadFromFile(ref saved, UserData.SAVED_FN));
        return saved;
    }

    [Fact]
    public void AWinningRoundIsScoredIntoStarsShownAndSaved()
    {
        // 1.8 s × 0.4 per second = 0.72, below the 80% knee: a two-star win.
        using var game = Hold(FirstLevel(), 1.8f).Run("wait 7");
        var victory = game.Screen();
        Assert.Contains("Canvas/Victory <Popup Victory 2>", victory);
        // Either wording is accepted for a two-star win.
        Assert.Matches("Victory Label \"(Great!|Well done!)\"", victory);

        game.Run("wait 2");
        var result = game.Screen();
        Assert.Contains("Canvas/Result/Star 2", result);
        Assert.DoesNotContain("Canvas/Result/Star 3", result);
        Assert.Contains("Canvas/Result/Result Image [lv_0001_full2]", result);
        Assert.Contains("\"A glass of water\"", result);

        // The level list is indexed by level number, so level 1 is at index 1.
        var level = Saved(game).listCatInfo[0].listLevelResult[1];
        Assert.Equal(2, level.star);
        Assert.False(level.isCrown);
        Assert.Equal(2, UserData.Instance.totalStars);
        Assert.True(UserData.Instance.tutorialCompleted);
    }

    [Fact]
    public void APourInThePerfectBandGivesThreeStarsAndTheCrown()
    {
        // Two seconds reach 0.8 and one more at 0.2 per second adds 0.2: exactly full, the perfect
        // band.
        using var game = Hold(FirstLevel(), 3f).Run("wait 7");
        Assert.Contains("Victory Label \"PERFECT !!!\"", game.Screen());
        game.Run("wait 2");
        Assert.Contains("Canvas/Result <Popup Victory Result Perfect>", game.Screen());
        Assert.True(Saved(game).listCatInfo[0].listLevelResult[1].isCrown);
    }

    [Fact]
    public void AFillAtOrBelowTheFirstPercentFailsWithTheOutline()
    {
        // 0.9 s × 0.4 = 0.36, too little to count as a win.
        using var game = Hold(FirstLevel(), 0.9f).Run("wait 4.5");
        var failed = game.Screen();
        Assert.Contains("Canvas/Failed/Lose Outline [lv_0001_outline]", failed);
        Assert.Matches("Lose Label \"(Oops, try again!|So close!)\"", failed);
        game.Run("wait 1.5");
        Assert.Contains("Canvas/Failed Result/Retry (button)", game.Screen());
        // -1 stars means the failed round recorded no result.
        Assert.Equal(-1, UserData.Instance.GetCategoryInfo(0).GetLevelInfo(1).star);
    }

    [Fact]
    public void AFillPastTheTopPercentAndThresholdOverflowsAndFailsAndARetryPlaysAgain()
    {
        // 3.5 s gives 0.8 + 1.5 × 0.2 = 1.1, past full; the shape shows the full sprite while it
        // overflows.
        using var game = Hold(FirstLevel(), 3.5f).Run("wait 4.2");
        Assert.Contains("Stage/Item Shape [lv_0001_full3]", game.Screen());
        game.Run("wait 3");
        Assert.Contains("Canvas/Failed/Lose Label", game.Screen());

        // The overflow turned the mask's extra off; the retry's Init still finds its sprite.
        game.Run("wait 1", "click Retry", "wait 2");
        Assert.Contains("Canvas/Ingame/Level Info \"Level 1\"", game.Screen());
        // The retry must play normally: the same 1.8 s hold reaches the two-star result again.
        Hold(game, 1.8f).Run("wait 9");
        Assert.Contains("Canvas/Result <Popup Victory Result 2>", game.Screen());
    }

    [Fact]
    public void HoldingPastTheLevelsMaximumExplodesAndFails()
    {
        // 4.1 s with the faucet still held passes the 4 s explosion point before any release.
        using var game = FirstLevel().Run("press Faucet", "wait 4.1");
        var exploding = game.Screen();
        Assert.Contains("Canvas/Ingame <Ingame Shake>", exploding);
        Assert.Contains("[phone] vibrate 50 ms", game.Output.ToString());
        Assert.DoesNotContain("Ball(Clone)", exploding);
        game.Run("release Faucet", "wait 2");
        Assert.Contains("Canvas/Failed/Lose Label", game.Screen());

        // A retry starts clean: no explosion, no balls, the liquid at the bottom.
        game.Run("wait 1.5", "click Retry", "wait 1");
        var retry = game.Screen();
        Assert.False(FillWater.instance.liquidExplode.gameObject.activeSelf);
        Assert.DoesNotContain("Ball(Clone)", retry);
        // -2 is the surface's starting height, compared to 3 decimals.
        Assert.Equal(-2f, game.Find<Water>("Liquid Surface").transform.localPosition.y, 3);
    }

    [Fact]
    public void TheInstantResultPredictsTheStarsOfTheHoldSoFar()
    {
        using var game = FirstLevel().Run("press Faucet", "wait 1.5");
        // 1.5 s × 0.4 = 0.6: one star so far.
        Assert.Equal(1, FillWater.instance.GetInstantLevelResult());
        game.Run("wait 1.6");
        // 3.1 s in total: 0.8 + 1.1 × 0.2 = 1.02, still inside the perfect band.
        Assert.Equal(3, FillWater.instance.GetInstantLevelResult());
        game.Run("wait 0.3");
        // 3.4 s in total: 0.8 + 1.4 × 0.2 = 1.08, an overflow, so -1.
        Assert.Equal(-1, FillWater.instance.GetInstantLevelResult());
    }

    [Fact]
    public void NextPastTheCategorysLastLevelOpensTheCategories()
    {
        using var game = FirstLevel();
        UserData.Instance.currentLevel = 3;
        // Setting the level and calling Init directly jumps to level 3 without going through the
        // menus.
        FillWater.instance.Init();
        game.Run("wait 2");
        Assert.Contains("Level Info \"Level 3\"", game.Screen());
        // Level 3 reaches 85% after 0.7 s + 0.5 s + 0.5 s; 1.9 s gives 88%: three stars.
        Hold(game, 1.9f).Run("wait 10", "click Next", "wait 1");
        // Next after the category's last level returns to the category list.
        Assert.Contains("Canvas/Categories/Home (button)", game.Screen());
    }

    [Fact]
    public void TheHintPlaysTheRewardedVideoThenShowsThePerfectStackForAFrame()
    {
        using var game = Hold(FirstLevel(), 1.8f).Run("wait 9", "click Next", "wait 1");
        Assert.Contains("Level Info \"Level 2\"", game.Screen());
        // 0.02 s is about one frame, the moment the hint stack is on screen.
        game.Run("click Hint", "wait 0.02");
        Assert.Contains("[ads] rewarded video shown", game.Output.ToString());
        Assert.True(FillWater.instance.hintImage.gameObject.activeSelf);
        // The hint camera is already off again while the hint image stays, and every ball is
        // hidden.
        Assert.False(FillWater.instance.listCamera[FillWater.CAMERA_HINT].gameObject.activeSelf);
        Assert.DoesNotContain(FillWater.instance.ballContainer.transform.Cast<Transform>(), b => b.gameObject.activeSelf);

        // Coming back from the video is no new session: regaining focus shows no interstitial.
        game.Run("focus off", "focus on");
        Assert.DoesNotContain("[ads] interstitial shown", game.Output.ToString());

        // The third try of a level highlights the hint button.
        FillWater.instance.Init();
        // Next opened level 2 once, so this Init is its second try and the next one its third.
        Assert.False(game.Find<PopupIngame>("Ingame").hintHint.gameObject.activeSelf);
        FillWater.instance.Init();
        Assert.True(game.Find<PopupIngame>("Ingame").hintHint.gameObject.activeSelf);
    }
}
