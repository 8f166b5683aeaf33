/*
 * Checks the first launch through loading to level 1, and the parsing of a category file into
 * levels whose fill follows speed segments.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartUpReachesTheMainMenuAndTapToStartOpensLevelOne()
    {
        using var game = new TestGame().Boot();
        game.Run("wait 6");
        var menu = game.Screen();
        Assert.Contains("Canvas/Main Menu/Tap To Start (button)", menu);
        Assert.DoesNotContain("Loading Scene", menu);
        // The loading bar ends full, the loading canvas uses the main camera, and nothing logged
        // an exception.
        Assert.Equal(1f, game.Find<WidgetLoadingBar>("Loading Bar").fillAmount);
        Assert.Equal("Main Camera", game.Find<Canvas>("Loading Canvas").worldCamera.name);
        Assert.DoesNotContain("Exception", game.Log.ToString());

        game.Run("click Tap To Start", "wait 2");
        var level = game.Screen();
        Assert.Contains("Canvas/Ingame/Level Info \"Level 1\"", level);
        Assert.Contains("Stage/Item Shape [lv_0001_shape]", level);
        Assert.Contains("Canvas/Level Outline [lv_0001_outline]", level);
    }

    [Fact]
    public void ACategoryFileIsParsedIntoLevelsAndHoldTimeTurnsIntoFillBySegments()
    {
        // The category file is loaded from Resources and split into rows that CategoryData parses.
        var rows = MyUtils.ReadFile(Resources.Load<TextAsset>("Categories/Cat0000"));
        var category = new CategoryData(rows);
        Assert.Equal("Kitchen", category.name);
        Assert.Equal(3, category.GetTotalLevels());

        // Level 2: percents 0.3, 0.5, 0.75, 1 at speeds 0.3, 0.4, 0.5, 0.25 per second.
        LevelData level = category.GetLevelData(2);
        Assert.Equal("A cup of tea", level.description);
        // Half a second at 0.3 per second gives 0.15.
        Assert.Equal(0.15f, level.GetPercentByTime(0.5f), 3);
        // The first segment takes 0.3 / 0.3 = 1 s; 0.25 s more at 0.4 adds 0.1: 0.4.
        Assert.Equal(0.3f + 0.4f * 0.25f, level.GetPercentByTime(1.25f), 3);
        // Segments take 1 s, 0.5 s and 0.5 s to reach 0.75; 0.2 s more at 0.25 adds 0.05: 0.8.
        Assert.Equal(0.75f + 0.25f * 0.2f, level.GetPercentByTime(1f + 0.5f + 0.5f + 0.2f), 3);
        // Adding the last segment's 0.25 / 0.25 = 1 s gives 3 s to reach full.
        Assert.Equal(3f, level.GetPerfectDuration(), 3);
    }
}
