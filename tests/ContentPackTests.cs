/*
 * Each test writes a content-pack zip and a database JSON into the game's data folder and points
 * the game at them through the ONLINE_URL and FIREBASE_DATABASE environment variables. It then
 * boots a TestGame and drives it with scripted "wait" and "click" commands. Results are checked in
 * the text that Screen() returns, or directly in ResourceManager and DataManager. Every test that
 * calls Database or sets a FirebaseAuth or FirebaseDatabase test hook does so before Boot.
 */
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

/// <summary>Content packs through the loading scene and the in-game loader, with a database file,
/// a pack zip and an online check that this machine answers.</summary>
public class ContentPackTests
{
    /// <summary>
    /// The pack fields after "name" and "android": {0} fills android_128 and {1} fills
    /// android_expire_version. The size is a byte count with thousands separators, and 1,048,576 /
    /// 1,048,576 gives the 1.0 MB that the first test expects in the download prompt.
    /// </summary>
    const string Settings = "\"android_128\": \"{0}\", \"android_expire_version\": \"{1}\", \"android_size\": \"1,048,576\", \"ios\": \"\", \"ios_128\": \"\", \"ios_expire_version\": \"2.0\", \"ios_size\": \"0\"";

    /// <summary>A pack whose categories open the third one as "Beach", with sprites for its level 1.</summary>
    static string MakePack(string dir, bool withTexts = true)
    {
        var zipPath = Path.Combine(dir, "pack1.zip");
        // Declared with using, so the archive is disposed, and written out as a complete zip, only
        // as the method returns; callers get the path after that.
        using var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create);
        var bundled = Path.Combine(AppContext.BaseDirectory, "Resources");
        if (withTexts)
            foreach (var file in Directory.GetFiles(Path.Combine(bundled, "Categories")))
            {
                // The placeholder row is matched exactly, tabs included, so a change to that row
                // in Resources makes the replace find nothing and the pack keep "Soon".
                var text = File.ReadAllText(file).Replace("Soon\t999\t0\t1", "Beach\t0\t0\t0");
                if (file.EndsWith("Cat0002.txt")) text += "1\t0.4\t0.6\t0.8\t1\t0.4\t0.4\t0.4\t0.2\t0.05\t\"A bucket\"\t0\t4\n";
                using var w = new StreamWriter(zip.CreateEntry(Path.GetFileName(file)).Open());
                w.Write(text);
            }
        // Cat0000's level 1 pictures are stored again under Cat0002's dotted names, so a sprite
        // from the pack is named "Cat0002.lv_0001.lv_0001_shape" while the bundled one is
        // "lv_0001_shape". With withTexts false, these six images are the pack's only entries.
        foreach (var s in new[] { "outline", "shape", "full1", "full2", "full3", "shadow" })
            zip.CreateEntryFromFile(Path.Combine(bundled, "Cat0000/lv_0001/lv_0001_" + s + ".png"), "Cat0002.lv_0001.lv_0001_" + s + ".png");
        return zipPath;
    }

    /// <summary>Offers pack1 and, unless left out, an expired pack "old" that can't be downloaded.</summary>
    static void Database(TestGame game, string packPath, bool withExpired = true)
    {
        Directory.CreateDirectory(game.Data);
        var online = Path.Combine(game.Data, "online.txt");
        File.WriteAllText(online, "ok");
        var db = Path.Combine(game.Data, "db.json");
        // Builds {"dlc": {"pack1": {...}, "old": {...}}}; the closing "}}}" ends the last pack,
        // "dlc" and the root whether or not "old" is included. pack1 gets hash "a1" and expire
        // version 2.0, while "old" gets "b1" and 1.0.
        File.WriteAllText(db, "{\"dlc\": {\"pack1\": {\"name\": \"pack1\", \"android\": \"" + new Uri(packPath) + "\", "
            + string.Format(Settings, "a1", "2.0") + (withExpired ? "}, \"old\": {\"name\": \"old\", \"android\": \"file:///nowhere.zip\", "
            + string.Format(Settings, "b1", "1.0") : "") + "}}}");
        Environment.SetEnvironmentVariable("ONLINE_URL", new Uri(online).ToString());
        Environment.SetEnvironmentVariable("FIREBASE_DATABASE", db);
    }

    [Fact]
    public void ANewPackIsOfferedDownloadedAndItsCategoriesLoadedAndKept()
    {
        string data;
        using (var game = new TestGame())
        {
            // The pack is written inside game.Data, so the restarted game below finds it again at
            // the same path.
            Database(game, MakePack(Directory.CreateDirectory(game.Data).FullName));
            game.Boot().Run("wait 6");
            var prompt = game.Screen();
            Assert.Contains("Loading Canvas/Update Prompt <Show>", prompt);
            Assert.Contains("\"Download 1.0 MB of new content?\"", prompt);

            game.Run("click Update Yes", "wait 0.1");
            Assert.Contains("Loading Canvas/Downloading <Show>", game.Screen());
            game.Run("wait 2", "click Tap To Start", "wait 1", "click Back", "wait 1", "click Back", "wait 1");
            Assert.Contains("Unlocked/Name \"Beach\"", game.Screen());
            game.Run("click Category Item(Clone) 3", "wait 1");
            Assert.Contains("Full Item [Cat0002.lv_0001.lv_0001_outline]", game.Screen());
            data = game.Data;
        }
        // Reuses the same data folder, so what the first run stored is still there: no prompt
        // shows that the stored pack counts as current, and category 2 is "Beach" without a new
        // download.
        using var restarted = new TestGame(data);
        Database(restarted, Path.Combine(data, "pack1.zip"));
        restarted.Boot().Run("wait 6");
        var menu = restarted.Screen();
        Assert.DoesNotContain("Loading Canvas/Update Prompt <Show>", menu);
        Assert.Equal("Beach", DataManager.Instance.GetCategoryData(2).name);
    }

    [Fact]
    public void AFailedDownloadOffersARetryAndNoKeepsTheBundledContent()
    {
        using var game = new TestGame();
        Database(game, Path.Combine(game.Data, "missing.zip"));
        game.Boot().Run("wait 6", "click Update Yes", "wait 1");
        Assert.Contains("Loading Canvas/Retry Prompt <Show>", game.Screen());
        game.Run("click Retry Yes", "wait 1");
        var again = game.Screen();
        Assert.Contains("Loading Canvas/Retry Prompt <Show>", again);
        // Splitting on the phrase gives one more part than the number of times it appears, so two
        // retry prompts give three parts, and 3 - 1 = 2.
        Assert.Equal(2, again.Split("showing retry").Length - 1);
        game.Run("click Retry No", "wait 2");
        var after = game.Screen();
        Assert.DoesNotContain("Retry Prompt <Show>", after);
        Assert.False(ResourceManager.instance.asset_bundles_loaded);
        Assert.Equal("Soon", DataManager.Instance.GetCategoryData(2).name);
    }

    [Fact]
    public void TheInGameLoaderShowsItsFailurePanelForThreeSeconds()
    {
        using var game = new TestGame();
        Database(game, Path.Combine(game.Data, "missing.zip"));
        game.Boot().Run("wait 6", "click Ingame Update Yes", "wait 0.5");
        Assert.Contains("Canvas/Ingame Loading/Ingame Download Failed <Show>", game.Screen());
        game.Run("wait 3");
        Assert.DoesNotContain("Ingame Download Failed <Show>", game.Screen());
    }

    [Fact]
    public void AnAnswerAfterTheFetchsTimeoutOffersNothing()
    {
        using var game = new TestGame();
        Database(game, MakePack(Directory.CreateDirectory(game.Data).FullName));
        var answer = new System.Threading.Tasks.TaskCompletionSource<bool>();
        // The database answer is held until this task completes and is released only after "wait
        // 12", past the fetch's timeout, so the late answer must not bring up the prompt.
        Firebase.Database.FirebaseDatabase.HeldForTest = answer.Task;
        game.Boot().Run("wait 12");
        answer.SetResult(true);
        game.Run("wait 2");
        var screen = game.Screen();
        Assert.Contains("Fetching data from database", screen);
        Assert.DoesNotContain("Loading Canvas/Update Prompt <Show>", screen);
    }

    [Fact]
    public void ARefusedSignInFetchesNoSettingsAndOffersNothing()
    {
        using var game = new TestGame();
        Database(game, MakePack(Directory.CreateDirectory(game.Data).FullName), false);
        Firebase.Auth.FirebaseAuth.RefusedForTest = true;
        var screen = game.Boot().Run("wait 6").Screen();
        Assert.Contains("Login failed", screen);
        Assert.DoesNotContain("Fetching data from database", screen);
        Assert.DoesNotContain("Update Prompt <Show>", screen);
    }

    [Fact]
    public void TheInGameLoaderDownloadsAPackAndReloadsTheCategories()
    {
        using var game = new TestGame();
        Database(game, MakePack(Directory.CreateDirectory(game.Data).FullName), false);
        game.Boot().Run("wait 6", "click Ingame Update Yes", "wait 0.1");
        Assert.Contains("Canvas/Ingame Loading/Ingame Downloading <Show>", game.Screen());
        game.Run("wait 2", "click Tap To Start", "wait 1", "click Back", "wait 1", "click Back", "wait 1");
        Assert.Contains("Unlocked/Name \"Beach\"", game.Screen());
    }

    [Fact]
    public void ResourceManagerRulesForFallbacksStoredSettingsAndSizes()
    {
        using var game = new TestGame();
        var packDir = Directory.CreateDirectory(game.Data).FullName;
        game.Boot().Run("wait 6");
        var rm = ResourceManager.instance;

        // Sizes with commas parse; a pack that only changed size or expire version is not new.
        var stored = new ResourceManager.AssetBundleSettings { name = "p", android = "file:///p.zip", android_128 = "h", android_expire_version = "2.0", android_size = "2,097,152" };
        Assert.Equal(2f, stored.GetSizeInMb());
        PlayerPrefs.SetString(rm.key_cache_user_pref, Newtonsoft.Json.JsonConvert.SerializeObject(new[] { stored }));
        var resized = new ResourceManager.AssetBundleSettings { name = "p", android = "file:///p.zip", android_128 = "h", android_expire_version = "3.0", android_size = "1" };
        // resized matches stored in name, URL and android_128 and differs only in expire version
        // and size.
        Assert.False(rm.CheckNewAssetBundlesAvailable(new[] { resized }));

        // Corrupt stored settings are cleared.
        PlayerPrefs.SetString(rm.key_cache_user_pref, "{not json");
        Assert.Empty(rm.GetPlayerPrefABSettings());
        Assert.Equal(string.Empty, PlayerPrefs.GetString(rm.key_cache_user_pref));

        // A pack with sprites only: lookups it can't answer and the category texts come from Resources.
        var pack = new ResourceManager.AssetBundleSettings { name = "p", android = new Uri(MakePack(packDir, false)).ToString(), android_128 = "h", android_expire_version = "2.0", android_size = "1" };
        game.Run("wait 0.1");
        var download = rm.StartCoroutine(rm.DownloadAssetBundlesFromSettings(new[] { pack }));
        game.Run("wait 1");
        Assert.True(rm.asset_bundles_loaded);
        // The pack answers the Cat0002 path under its dotted entry name; the Cat0000 path, absent
        // from the pack, comes from Resources under the file's own name.
        Assert.Equal("Cat0002.lv_0001.lv_0001_shape", ResourceManager.Load<Sprite>("Cat0002/lv_0001/lv_0001_shape").name);
        Assert.Equal("lv_0001_shape", ResourceManager.Load<Sprite>("Cat0000/lv_0001/lv_0001_shape").name);
        Assert.Equal(3, ResourceManager.LoadAllConfigTexts().Length);

        // Once unloaded, lookups fall back to Resources, which has no such sprite.
        ResourceManager.UnloadAll();
        Assert.False(rm.asset_bundles_loaded);
        Assert.Null(ResourceManager.Load<Sprite>("Cat0002/lv_0001/lv_0001_shape"));
    }
}
