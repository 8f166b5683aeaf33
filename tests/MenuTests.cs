/*
 * Drives the booted game through its menus with text commands and checks the printed screen, the
 * save file and live component state. Each test builds a TestGame, runs "wait", "click", "press"
 * and "release" commands in order, then searches the Screen() text for object paths with their
 * bracketed image names, quoted texts and angle-bracketed animation states. The settings test
 * boots a second TestGame on the first one's data folder, so only what was written to disk can
 * reach the restarted menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Every tile in the picker is a clone with this same path, so a Contains check against it
    /// matches any tile, not one in particular.
    /// </summary>
    const string Tiles = "Canvas/Levels/Level List/Level List Content/Level Item(Clone)";

    /// <summary>Plays level 1 perfectly (three stars and the crown) and goes back to the categories.</summary>
    static TestGame AfterAPerfectFirstLevel() =>
        new TestGame().Boot().Run("wait 6", "click Tap To Start", "wait 2", "press Faucet", "wait 3", "release Faucet", "wait 9", "click Back", "wait 1");

    [Fact]
    public void SettingsSlideOutAndTheSoundAndMusicChoicesAreSaved()
    {
        string data;
        // The first game is disposed before the restart so that its console redirection is undone
        // before the second instance takes over the same folder.
        using (var game = new TestGame().Boot().Run("wait 6", "click Settings", "wait 0.5"))
        {
            var panel = game.Find<RectTransform>("Settings Panel");
            // A y of 0 is the fully slid-out panel after the 0.5 s wait; -400 below is where it
            // sits once closed.
            Assert.Equal(0f, panel.anchoredPosition.y);
            game.Run("click Sound");
            Assert.Contains("Sound [sound_off]", game.Screen());
            // Music goes off and sound comes back on, so the restart can show that each toggle is
            // saved on its own.
            game.Run("click Music", "click Sound");
            Assert.False(FillWater.instance.soundManager.gameObject.GetComponents<AudioSource>()[0].isPlaying);

            // A tap to start while the panel is out only closes it.
            game.Run("click Tap To Start", "wait 0.5");
            Assert.Equal(-400f, panel.anchoredPosition.y);
            Assert.Contains("Canvas/Main Menu/Tap To Start", game.Screen());
            // Kept outside the using block so the restarted game opens the same save folder.
            data = game.Data;
        }
        // Boot clears every static, so the sound and music states shown here can only come from
        // the saved data.
        using var restarted = new TestGame(data).Boot().Run("wait 6");
        var menu = restarted.Screen();
        Assert.Contains("Sound [sound_on]", menu);
        Assert.Contains("Music [music_off]", menu);
        // Music stays off with sound on.
        Assert.False(FillWater.instance.soundManager.gameObject.GetComponents<AudioSource>()[0].isPlaying);
    }

    [Fact]
    public void ACategoryUnlocksWhenTheStarsAreReachedAndTheUnlockIsSaved()
    {
        using var game = new TestGame().Boot().Run("wait 6", "click Tap To Start", "wait 1", "click Back", "wait 1", "click Back", "wait 1");
        var locked = game.Screen();
        // The second category is priced at 3 stars, and the third is shown only with its
        // coming-soon icon.
        Assert.Contains("Locked/Price \"3\"", locked);
        Assert.Contains("Coming Soon/Coming Soon Icon [Cat0002_icon]", locked);
        game.Run("click Home", "wait 1");

        // Grants three stars and the crown for category 0, level 1 straight in the singleton,
        // without playing, so the next screen must recount the totals and unlock the second
        // category itself.
        UserData.Instance.UpdateLevelInfo(0, 1, 3, true);
        game.Run("click Tap To Start", "wait 1");
        var unlocked = game.Screen();
        Assert.Contains("Unlocked/Name \"Garden\"", unlocked);
        Assert.Contains("Canvas/Categories/Total Stars \"3\"", unlocked);
        Assert.Contains("Canvas/Categories/Total Crowns \"1\"", unlocked);
        UserData saved = null;
        // Reading the file rather than the singleton proves the unlock was written to disk.
        MyUtils.LoadFromFile(ref saved, UserData.SAVED_FN);
        Assert.True(saved.listCatInfo[1].unlocked);

        // The trailing number picks the second of the identically named category items, which is
        // Garden.
        game.Run("click Category Item(Clone) 2", "wait 1");
        Assert.Contains("Canvas/Levels/Title \"Garden\"", game.Screen());
    }

    [Fact]
    public void TheLevelPickerShowsPlayedNextAndClosedLevels()
    {
        using var game = AfterAPerfectFirstLevel();
        var picker = game.Screen();
        Assert.Contains(Tiles + "/Full Item [lv_0001_full3]", picker);
        Assert.Contains(Tiles + "/Star 3 [star]", picker);
        Assert.Contains(Tiles + "/Crown [crown]", picker);
        Assert.Contains(Tiles + "/Background <Item Highlight Loop>", picker);
        Assert.Contains(Tiles + "/Full Item [lv_0002_outline]", picker);
        Assert.Contains(Tiles + "/Full Item [lock]", picker);
        // The played tile's material must have its _yMax set away from zero.
        Assert.NotEqual(0f, (float)game.Find<Image>("Full Item").material.values["_yMax"]);

        // Exactly one match means only one tile plays the highlight loop.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(picker, "Item Highlight Loop"));

        // Shown again, the items are reused one place along: only the first unplayed one is highlighted.
        game.Run("click Back", "wait 1", "click Category Item(Clone) 1", "wait 1");
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.Screen(), "Item Highlight Loop"));

        // A click on the locked third tile must leave the Kitchen picker open.
        game.Run("click Level Item(Clone) 3", "wait 1");
        Assert.Contains("Canvas/Levels/Title \"Kitchen\"", game.Screen());

        // Holding without releasing shows the touch-down state; the release clears it before the
        // second tile's click opens level 2.
        game.Run("press Level Item(Clone) 1", "wait 0.1");
        Assert.Contains(Tiles + "/Background <Touch Down>", game.Screen());
        game.Run("release Level Item(Clone) 1", "wait 0.1", "click Level Item(Clone) 2", "wait 1");
        Assert.Contains("Level Info \"Level 2\"", game.Screen());
    }
}
