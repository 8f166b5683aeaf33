/*
 * Checks the game's outside services (ads, purchases, leaderboard, sharing, remote config, session
 * analytics) and version comparison, mostly through the lines they print to standard output. Count
 * tallies literal text in the captured output so repeated events can be compared as numbers. Test
 * hooks such as GiveReceiptForTest and the FIREBASE_DATABASE variable steer the services, and
 * TestGame.Dispose clears them again between tests.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Regex.Escape makes brackets such as "[ads]" match literally instead of as a character class.
    /// </summary>
    static int Count(TestGame game, string text) => Regex.Matches(game.Output.ToString(), Regex.Escape(text)).Count;

    [Fact]
    public void AdsFollowTheirTimesFocusAndTheFifthLevelStart()
    {
        using var game = new TestGame().Boot().Run("wait 14");
        Assert.Equal(0, Count(game, "[ads] interstitial shown"));
        // At 14 s a focus return shows no interstitial; two seconds later the next one shows the
        // first, so a timing gate opens between these points.
        game.Run("focus off", "focus on");
        Assert.Equal(0, Count(game, "[ads] interstitial shown"));
        game.Run("wait 2", "focus off", "focus on");
        Assert.Equal(1, Count(game, "[ads] interstitial shown"));
        Assert.Contains("ReasonQuitGame:DoNothing", game.Output.ToString());

        // Thirty more seconds bring exactly one banner.
        game.Run("wait 30");
        Assert.Equal(1, Count(game, "[ads] banner shown: YOUR_ANDROID_BANNER_UNIT_ID"));

        game.Run("click Tap To Start", "wait 2");
        // The level opened by the tap plus four Inits make five level starts; winning the fifth
        // brings the second interstitial.
        for (int i = 0; i < 4; i++) FillWater.instance.Init();
        game.Run("wait 2", "press Faucet", "wait 1.8", "release Faucet", "wait 9");
        Assert.Equal(2, Count(game, "[ads] interstitial shown"));
    }

    [Fact]
    public void RemoveAdsAnswersUnpaidUnlessTheStoreHoldsAReceipt()
    {
        using var game = new TestGame().Boot().Run("wait 6", "click No Ads");
        Assert.Contains("Canvas/Purchasing Panel <Show>", game.Screen());
        game.Run("wait 0.1");
        // With no receipt held, the store answers unpaid within 0.1 s, the panel closes and the
        // failure popup shows.
        Assert.Contains("[billing] purchase of remove_ads: unpaid", game.Output.ToString());
        var refused = game.Screen();
        Assert.DoesNotContain("Purchasing Panel", refused);
        Assert.Contains("Canvas/Purchase Failure <Show>", refused);
        Assert.Contains("Canvas/Main Menu/No Ads (button)", refused);
        Assert.False(FillWater.instance.admobManager.CheckNoAds());

        // A restore with no receipt leaves premium off.
        game.Run("click Settings", "wait 0.5", "click Restore");
        Assert.False(UserData.Instance.isVersionPremium);

        // Once a receipt exists, the restore turns premium on, saves it and dims the No Ads button
        // to half alpha.
        UnityPurchasing.GiveReceiptForTest("remove_ads");
        game.Run("click Restore", "wait 0.1");
        Assert.True(FillWater.instance.admobManager.CheckNoAds());
        UserData saved = null;
        MyUtils.LoadFromFile(ref saved, UserData.SAVED_FN);
        Assert.True(saved.isVersionPremium);
        Assert.Equal(0.5f, game.Find<UnityEngine.UI.Button>("No Ads").image.color.a);
        // Fifty seconds and a focus cycle show neither banner nor interstitial for a premium user.
        game.Run("wait 50", "focus off", "focus on");
        Assert.DoesNotContain("[ads] banner shown", game.Output.ToString());
        Assert.DoesNotContain("[ads] interstitial shown", game.Output.ToString());
    }

    [Fact]
    public void BuyingBeforeTheStoreIsInitialisedStartsNothing()
    {
        using var game = new TestGame().Boot();
        IAPFacade iap = null;
        // The purchase component is built by hand and never initialised, so the purchase has no
        // store to go to.
        EngineHost.Build(() =>
        {
            var go = new GameObject("IAP");
            var ui = go.AddComponent<IAPui>();
            ui.anim_purchasing = go.AddComponent<Animator>();
            iap = go.AddComponent<IAPFacade>();
            iap.iap_ui = ui;
        });
        iap.PurchasePremium();
        Assert.DoesNotContain("[billing]", game.Output.ToString());
        // No billing line is printed and the purchasing animation never leaves its empty state.
        Assert.Null(iap.iap_ui.anim_purchasing.CurrentState);
    }

    [Fact]
    public void TheLeaderboardSignsInPostsTheTotalAndShowsTheBoard()
    {
        using var game = new TestGame().Boot().Run("wait 6", "click Leaderboard");
        Assert.Contains("[play games] signed in", game.Output.ToString());
        // The first click signs in and posts the current total, 0 before any play.
        Assert.Contains("[play games] leaderboard: YOUR_LEADERBOARD_ID = 0", game.Output.ToString());
        game.Run("click Tap To Start", "wait 2", "press Faucet", "wait 1.8", "release Faucet", "wait 8");
        // The 1.8 s two-star win makes the total 2, which is posted again.
        Assert.Contains("[play games] score 2 posted to YOUR_LEADERBOARD_ID", game.Output.ToString());
    }

    [Fact]
    public void SharingSavesTheBannerAsAPngAndPrintsTheShareSheet()
    {
        // After about one frame the banner texture exists on the sharer's raw image.
        using var game = new TestGame().Boot().Run("wait 6", "click Share", "wait 0.02");
        var banner = UnityEngine.Object.FindObjectOfType<ScreenshotSharer>().target_raw_image.texture;
        Assert.NotNull(banner);
        game.Run("wait 0.1");
        // Unity's == is true for a destroyed object, so the texture has been destroyed once the
        // PNG is written.
        Assert.True(banner == null);
        var png = Path.Combine(game.Data, "screenshot.png");
        Assert.True(File.Exists(png));
        // The doubled backslash expects a literal backslash-n in the printed share line, not a
        // line break.
        Assert.Contains("type: image/png | text: \\n#fillupwater#wellevex | stream: file://" + png, game.Output.ToString());

        UIScreenshot.TryShareTextOnly("Try this game");
        // A text-only share prints an empty stream field.
        Assert.Contains("type: text/plain | text: Try this game\\nLink: http://play.google.com/store/apps/details?id=com.example.fillwater\\n#fillupwater#wellevex | stream: " + Environment.NewLine, game.Output.ToString());
    }

    [Fact]
    public void RemoteConfigReplacesTheDefaultsAndIsKeptForTheNextStart()
    {
        string data;
        using (var game = new TestGame())
        {
            Directory.CreateDirectory(game.Data);
            var db = Path.Combine(game.Data, "db.json");
            // The fake database holds one remote value for the banner id and is written before
            // Boot so the first start reads it.
            File.WriteAllText(db, "{\"remote_config\": {\"ads_android_banner\": \"remote-banner\"}}");
            Environment.SetEnvironmentVariable("FIREBASE_DATABASE", db);
            // 46 s of running lets the banner appear with the remote id.
            game.Boot().Run("wait 46");
            Assert.Contains("[ads] banner shown: remote-banner", game.Output.ToString());
            data = game.Data;
        }
        // Dispose has cleared FIREBASE_DATABASE, so the remote id here can only come from the copy
        // kept in the data folder.
        using var restarted = new TestGame(data).Boot().Run("wait 46");
        Assert.Contains("[ads] banner shown: remote-banner", restarted.Output.ToString());
    }

    [Fact]
    public void SessionsAreCountedPerDayAndDurationsBanded()
    {
        using var game = new TestGame();
        var user = new UserData();
        user.UpdateSession();
        user.UpdateSession();
        // Two sessions on the same day count 2, and the user is still in the first day.
        Assert.Equal(2, user.numSessionInDay);
        Assert.True(user.IsFirstDay());
        // Moving both dates 25 hours back makes the next session fall on a new day: the count
        // restarts at 1 and the previous day's total of 2 is logged.
        user.startDate = user.lastDate = DateTime.UtcNow.AddHours(-25);
        user.UpdateSession();
        Assert.Equal(1, user.numSessionInDay);
        Assert.Contains("TotalSessionsInDay:Total002", game.Output.ToString());

        // 119, 299 and 599 seconds fall below 2, 5 and 10 minutes; 600 is already the top band, so
        // each limit is exclusive.
        LogManager.DurationBySession(119);
        LogManager.DurationBySession(299);
        LogManager.DurationBySession(599);
        LogManager.DurationBySession(600);
        foreach (var band in new[] { "Below02Min", "Below05Min", "Below10Min", "More10Min" })
            Assert.Contains("[game analytics] DurationBySession:" + band, game.Output.ToString());
    }

    [Fact]
    public void VersionsCompareByNumberThenByLength()
    {
        // Parts compare as numbers, so 10 beats 9; when all shared parts are equal the longer
        // version is greater.
        Assert.Equal(1, MyUtils.CompareVersion("1.10", "1.9"));
        Assert.Equal(-1, MyUtils.CompareVersion("1.0", "1.0.1"));
        Assert.Equal(0, MyUtils.CompareVersion("2.0", "2.0"));
    }
}
