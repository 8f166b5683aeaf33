// The start's scenes, built in code as the engine would load them from the scene files: every
// field the scripts read is set before Awake, and buttons and event triggers are wired to the
// handlers the scenes wire them to.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public const string Loading = "Scenes/Loading";
    public const string Game = "Scenes/Game";

    /// <summary>
    /// Maps each scene name to its build method, so SceneManager.LoadScene with Loading or Game
    /// runs BuildLoading or BuildGame.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register(Loading, BuildLoading);
        SceneManager.Register(Game, BuildGame);
    }

    /// <summary>
    /// A null parent leaves the new object at the scene root, as the cameras and managers are.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] comps)
    {
        var go = new GameObject(name, comps);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// The RectTransform is added first through Make, so every UI object has one ahead of the
    /// components given here.
    /// </summary>
    static GameObject UI(string name, Transform parent, params Type[] comps)
    {
        var go = Make(name, parent, typeof(RectTransform));
        foreach (var t in comps) go.AddComponent(t);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component => UI(name, parent, typeof(T)).GetComponent<T>();

    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// Each button gets an Image and a Button. When a target is given, a persistent listener calls
    /// the named method, passing arg when it is set, as with the true and false of the yes and no
    /// prompt buttons. A null target gives a button with no listener.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityEngine.Object target, string method, object arg = null)
    {
        var b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        if (target != null) b.onClick.AddPersistentListener(target, method, arg);
        return b;
    }

    /// <summary>
    /// An object's existing EventTrigger is reused, so several event types on one object share one
    /// component with one entry each. GameHost.Pointer fires every EventTrigger on the object for
    /// each event it sends.
    /// </summary>
    static void Trigger(GameObject go, EventTriggerType type, UnityEngine.Object target, string method)
    {
        var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddPersistentListener(target, method);
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// The clips become the animator's controller. Panel passes none, so a panel's controller has
    /// an empty clip list.
    /// </summary>
    static Animator Anim(string name, Transform parent, params AnimationClip[] clips)
    {
        var a = Add<Animator>(name, parent);
        a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips };
        return a;
    }

    /// <summary>A panel that its Show and Hide states bring in and out; it starts hidden.</summary>
    static Animator Panel(string name, Transform parent)
    {
        var a = Anim(name, parent);
        // Playing Hide at build time makes GameHost.Hidden skip the panel and everything under it
        // in the screen listing until another state is played.
        a.Play("Hide");
        return a;
    }

    /// <summary>
    /// A blank 64 by 64 texture under the given name, used whole as the sprite with its pivot at
    /// the corner, Vector2.zero.
    /// </summary>
    static Sprite Spr(string name) => Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), Vector2.zero);

    static Camera Cam(string name, Transform parent, bool main = false)
    {
        var c = Make(name, parent, typeof(Camera)).GetComponent<Camera>();
        // The MainCamera tag is what Camera.main looks up. Each scene tags exactly its first
        // camera.
        if (main) c.gameObject.tag = "MainCamera";
        return c;
    }

    /// <summary>
    /// Only the container gets a size, 600 by 40. The fill is left at its defaults.
    /// </summary>
    static WidgetLoadingBar Bar(string name, Transform parent)
    {
        var bar = Add<WidgetLoadingBar>(name, parent);
        bar.image_container = Add<Image>("Container", bar.transform);
        bar.image_container.rectTransform.sizeDelta = new Vector2(600, 40);
        bar.image_fill = Add<Image>("Fill", bar.transform);
        return bar;
    }

    static void BuildLoading()
    {
        // Built first and tagged main, so Camera.main resolves for pointer commands on the loading
        // screen.
        Cam("Loading Camera", null, true);
        var rm = Make("ResourceManager", null, typeof(ResourceManager)).GetComponent<ResourceManager>();
        // The key under which ResourceManager is given its cached settings.
        rm.key_cache_user_pref = "asset_bundle_settings";

        var canvas = UI("Loading Canvas", null, typeof(Canvas));
        var ui = canvas.AddComponent<UILoading>();
        ui.debug_text = Label("Debug Text", canvas.transform);
        ui.anim_bg = Panel("Loading Background", canvas.transform);
        ui.anim_checking_update = Panel("Checking Update", canvas.transform);
        ui.anim_loading = Panel("Loading", canvas.transform);
        ui.anim_loading_scene = Panel("Loading Scene", canvas.transform);
        // The bar sits inside the Loading Scene panel, so it is hidden whenever that panel is.
        ui.widget_fill_loading_scene = Bar("Loading Bar", ui.anim_loading_scene.transform);

        ui.anim_prompt_update = Panel("Update Prompt", canvas.transform);
        ui.text_download_size = Label("Download Size", ui.anim_prompt_update.transform);
        ui.string_format_download_size = "Download {0} MB of new content?";
        Btn("Update Yes", ui.anim_prompt_update.transform, ui, "AnswerPromptForUpdate", true);
        Btn("Update No", ui.anim_prompt_update.transform, ui, "AnswerPromptForUpdate", false);

        ui.anim_downloading = Panel("Downloading", canvas.transform);
        ui.widget_fill_downloading = Bar("Download Bar", ui.anim_downloading.transform);
        ui.text_download_progress = Label("Download Progress", ui.anim_downloading.transform);
        ui.string_format_download_progress = "{0}%";

        ui.anim_prompt_retry = Panel("Retry Prompt", canvas.transform);
        Btn("Retry Yes", ui.anim_prompt_retry.transform, ui, "AnswerPromptForRetry", true);
        Btn("Retry No", ui.anim_prompt_retry.transform, ui, "AnswerPromptForRetry", false);

        // The FPS component writes to a separate label object, which is a sibling under the canvas
        // and not its child.
        Add<FPS>("FPS", canvas.transform).label = Label("FPS Label", canvas.transform);
        var online = Environment.GetEnvironmentVariable("ONLINE_URL");
        // ONLINE_URL replaces check_online_url only when it is set and not empty. Otherwise
        // UILoading keeps its own value.
        if (!string.IsNullOrEmpty(online)) ui.check_online_url = online;
    }

    static ParticleSystem Particles(string name, Transform parent, float rate = 10, float duration = 5)
    {
        var p = Make(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        p.emissionRate = rate;
        p.duration = duration;
        return p;
    }

    /// <summary>
    /// Nodes are spaced 0.5 apart, each at x = i*0.5 - nodes*0.25. For 9 nodes that runs from -2.25
    /// to 1.75. Water collects these WaterDetector children and takes each node's y as its rest
    /// height.
    /// </summary>
    static Water Surface(string name, Transform parent, int nodes)
    {
        var w = Make(name, parent).AddComponent<Water>();
        for (int i = 0; i < nodes; i++)
            Make("Node " + i, w.transform, typeof(WaterDetector)).transform.localPosition = new Vector3(i * 0.5f - nodes * 0.25f, 0, 0);
        return w;
    }

    static void BuildGame()
    {
        var main = Cam("Main Camera", null, true);
        // The main camera is always listCamera[0]. The other four follow in this order.
        var cameras = new[] { main, Cam("Stage Camera", null), Cam("Mask Camera", null), Cam("Full Camera", null), Cam("Hint Camera", null) };

        var sound = Make("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
        var admob = Make("AdmobManager", null, typeof(AdmobManager)).GetComponent<AdmobManager>();
        var gameCenter = Make("GameCenter", null, typeof(GameCenter)).GetComponent<GameCenter>();
        var share = Make("NativeShare", null, typeof(NativeShare)).GetComponent<NativeShare>();
        // The remote config starts as a fresh, default RemoteDatabaseConfigData.
        Make("RemoteDatabaseConfig", null, typeof(RemoteDatabaseConfig)).GetComponent<RemoteDatabaseConfig>().config = new RemoteDatabaseConfigData();

        var game = Make("Game", null).AddComponent<FillWater>();
        game.listCamera = cameras;
        game.soundManager = sound;
        game.admobManager = admob;
        game.gameCenter = gameCenter;
        game.nativeShare = share;

        // The stage: the shape, the liquid, the faucet and its ball stack.
        var stage = Make("Stage", null).transform;
        game.itemShape = Make("Item Shape", stage, typeof(SpriteRenderer), typeof(EdgeCollider2D), typeof(SpriteOutline)).GetComponent<SpriteRenderer>();
        game.liquidSource = Particles("Liquid Source", stage);
        // LiquidFlow sits on the source's own object and gets a reference back to the FillWater
        // component.
        game.liquidSource.gameObject.AddComponent<LiquidFlow>().fillWater = game;
        game.liquidExplode = Particles("Liquid Explode", stage, 50, 1);
        // The explosion starts inactive, so ActiveObjects does not list it until something
        // activates it.
        game.liquidExplode.gameObject.SetActive(false);
        game.liquidSolid = Surface("Liquid Surface", stage, 9);
        game.itemMask = Make("Item Mask", stage).AddComponent<ItemMask>();
        game.itemMask.full = Make("Full", game.itemMask.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        // extra is the GameObject itself, not a component. Its sprite is set through its
        // SpriteRenderer on the next line.
        game.itemMask.extra = Make("Extra", game.itemMask.transform, typeof(SpriteRenderer));
        game.itemMask.extra.GetComponent<SpriteRenderer>().sprite = Spr("mask_extra");
        // Nesting runs faucet swing, then ball swing, then container. The container gets both
        // swings, so it can reach the outer and the inner one.
        var faucet = Make("Faucet Swing", stage).AddComponent<SwingObject>();
        var swing = Make("Ball Swing", faucet.transform).AddComponent<SwingObject>();
        game.ballContainer = Make("Ball Container", swing.transform).AddComponent<BallContainer>();
        game.ballContainer.faucet = faucet;
        game.ballContainer.ball = swing;
        // The ball prefab comes from EngineHost.NewPrefab and not from Make, so it is not one of
        // the scene's objects.
        game.prefapBall = EngineHost.NewPrefab("Ball", typeof(SpriteRenderer));
        game.prefapBall.GetComponent<SpriteRenderer>().sprite = Spr("ball");
        game.anim_particles_foam_pump = Anim("Foam Pump", stage);
        game.foam_pump_particles = new[] { Particles("Foam Pump Particles", game.anim_particles_foam_pump.transform) };
        game.anim_particles_foam_surface = Anim("Foam Surface", stage);
        game.object_foam_surface_particles = Make("Foam Surface Particles", game.anim_particles_foam_surface.transform);
        game.foam_surface_particles = new[] { Particles("Foam", game.object_foam_surface_particles.transform) };
        // Foam surface positions are bounded between y = -2 and y = 2.
        game.min_foam_surface_pos = new Vector3(0, -2, 0);
        game.max_foam_surface_pos = new Vector3(0, 2, 0);

        // The canvas: the liquid renders and the eight popups.
        var canvas = UI("Canvas", null, typeof(Canvas)).transform;
        game.liquidImage = Add<RawImage>("Liquid Image", canvas);
        game.hintImage = Add<RawImage>("Hint Image", canvas);
        game.liquidFullImage = Add<RawImage>("Liquid Full Image", canvas);
        game.highlight = Add<RawImage>("Highlight", canvas);
        game.levelFullImage = Add<Image>("Level Full Image", canvas);
        game.levelOutline = Add<LevelOutline>("Level Outline", canvas);
        game.levelOutline.gameObject.AddComponent<Image>();
        game.levelOutline.star0 = Add<Image>("Star 0", game.levelOutline.transform);
        game.levelOutline.star1 = Add<Image>("Star 1", game.levelOutline.transform);
        game.levelOutline.star2 = Add<Image>("Star 2", game.levelOutline.transform);
        game.levelOutline.star3 = Add<Image>("Star 3", game.levelOutline.transform);

        var menu = Add<PopupMainMenu>("Main Menu", canvas);
        var categories = Add<PopupCategories>("Categories", canvas);
        var levels = Add<PopupLevel>("Levels", canvas);
        var ingame = Add<PopupIngame>("Ingame", canvas);
        var victory = Add<PopupVictory>("Victory", canvas);
        var result = Add<PopupResult>("Result", canvas);
        var failed = Add<PopupFailed>("Failed", canvas);
        var failedResult = Add<PopupResultFailed>("Failed Result", canvas);
        // The order of this array fixes each popup's index in listScreen, from the main menu at 0
        // to the failed result at 7.
        game.listScreen = new PopupBase[] { menu, categories, levels, ingame, victory, result, failed, failedResult };

        BuildMainMenu(menu, cameras);
        BuildCategories(categories);
        BuildLevels(levels);

        ingame.animator = ingame.gameObject.AddComponent<Animator>();
        var clipIngame = new AnimationClip("Ingame", 1f);
        // The Ingame clip lasts 1 second and calls InputReadyHandler at 0.9 seconds. The 0.5
        // second Ingame Second clip has no events.
        clipIngame.events.Add((0.9f, "InputReadyHandler"));
        ingame.animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clipIngame, new AnimationClip("Ingame Second", 0.5f) } };
        ingame.animator_tutorial = Anim("Tutorial", ingame.transform);
        // Hint is given the CanvasGroup on its own object as its group.
        ingame.animator_tutorial.gameObject.AddComponent<Hint>().group = ingame.animator_tutorial.gameObject.AddComponent<CanvasGroup>();
        ingame.hintButton = Btn("Hint", ingame.transform, ingame, "HintClickedHandler");
        ingame.hintStars = Particles("Hint Stars", ingame.hintButton.transform);
        ingame.hintHint = Particles("Hint Highlight", ingame.hintButton.transform);
        ingame.backButton = Btn("Back", ingame.transform, ingame, "BackClickedHandler");
        ingame.backButton.gameObject.AddComponent<CanvasGroup>();
        game.levelInfo = Label("Level Info", ingame.transform);
        // The faucet area has no Button. The commands "press Faucet" and "release Faucet" reach
        // FillWater's OnPointerDown and OnPointerUp only through these two triggers, and "click
        // Faucet" fires both.
        var faucetArea = UI("Faucet", ingame.transform, typeof(Image));
        faucetArea.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 700);
        Trigger(faucetArea, EventTriggerType.PointerDown, game, "OnPointerDown");
        Trigger(faucetArea, EventTriggerType.PointerUp, game, "OnPointerUp");

        victory.animator = victory.gameObject.AddComponent<Animator>();
        victory.gameObject.AddComponent<Button>().onClick.AddPersistentListener(victory, "ClickToContinue");
        victory.fullImage = Add<Image>("Victory Image", victory.transform);
        victory.labelText = Label("Victory Label", victory.transform);
        victory.popupResult = result;

        result.animator = result.gameObject.AddComponent<Animator>();
        // The result stars are plain GameObjects, each carrying an Image with the star sprite.
        result.listStar = new[] { UI("Star 1", result.transform, typeof(Image)), UI("Star 2", result.transform, typeof(Image)), UI("Star 3", result.transform, typeof(Image)) };
        foreach (var star in result.listStar) star.GetComponent<Image>().sprite = Spr("star");
        result.fullImageShadow = Add<Image>("Result Shadow", result.transform);
        result.fullImage = Add<Image>("Result Image", result.transform);
        result.descText = Label("Description", result.transform);
        result.nextButton = Btn("Next", result.transform, result, "NextHandler");
        result.retryButton = Btn("Retry", result.transform, result, "RetryHandler");
        result.shareButton = Btn("Share", result.transform, result, "ShareHandler");
        result.backButton = Btn("Back", result.transform, result, "BackHandler");

        failed.gameObject.AddComponent<Button>().onClick.AddPersistentListener(failed, "ClickHandler");
        failed.outline = Add<Image>("Lose Outline", failed.transform);
        failed.label = Label("Lose Label", failed.transform);
        failed.popupResultFailed = failedResult;

        failedResult.game = game;
        failedResult.outline = Add<Image>("Failed Outline", failedResult.transform);
        failedResult.retryButton = Btn("Retry", failedResult.transform, failedResult, "retryHandler");
        failedResult.shareButton = Btn("Share", failedResult.transform, failedResult, "ShareHandler");
        failedResult.backButton = Btn("Back", failedResult.transform, failedResult, "BackHandler");

        // Only the main menu starts active. Every other popup is inactive and so absent from
        // ActiveObjects.
        foreach (var popup in game.listScreen) popup.gameObject.SetActive(popup == menu);

        // Purchases, sharing, the in-game content packs.
        var iapObject = Make("IAP", null);
        var iapUi = iapObject.AddComponent<IAPui>();
        // The purchase panels sit on the main canvas and start hidden like every panel.
        iapUi.anim_purchasing = Panel("Purchasing Panel", canvas);
        iapUi.anim_restoring = Panel("Restoring Panel", canvas);
        iapUi.anim_purchase_success = Panel("Purchase Success", canvas);
        iapUi.anim_purchase_failure = Panel("Purchase Failure", canvas);
        var iap = iapObject.AddComponent<IAPFacade>();
        iap.iap_ui = iapUi;
        iap.admob_manager = admob;

        var sharer = Make("ScreenshotSharer", null).AddComponent<ScreenshotSharer>();
        sharer.screenshot_filename = "share_banner";
        sharer.banner_camera = Cam("Banner Camera", sharer.transform);
        // The banner camera renders into a 1080 by 540 texture with a 24-bit depth buffer.
        sharer.banner_camera.targetTexture = new RenderTexture(1080, 540, 24);
        sharer.banner_canvas = Add<Canvas>("Banner Canvas", sharer.transform);
        sharer.target_raw_image = Add<RawImage>("Banner Image", sharer.banner_canvas.transform);
        var screenshot = Make("UIScreenshot", null).AddComponent<UIScreenshot>();
        screenshot.canvas = Add<Canvas>("Screenshot Canvas", screenshot.transform);

        var ingameLoading = Add<UIIngameLoading>("Ingame Loading", canvas);
        // The in-game update prompt pairs its yes and no buttons with one handler and a bool, as
        // the loading scene's prompt does.
        ingameLoading.anim_prompt_update = Panel("Ingame Update Prompt", ingameLoading.transform);
        Btn("Ingame Update Yes", ingameLoading.anim_prompt_update.transform, ingameLoading, "AnswerPromptForUpdate", true);
        Btn("Ingame Update No", ingameLoading.anim_prompt_update.transform, ingameLoading, "AnswerPromptForUpdate", false);
        ingameLoading.anim_downloading = Panel("Ingame Downloading", ingameLoading.transform);
        ingameLoading.image_fill_loading = Add<Image>("Ingame Download Fill", ingameLoading.anim_downloading.transform);
        ingameLoading.anim_failed = Panel("Ingame Download Failed", ingameLoading.transform);
    }

    static void BuildMainMenu(PopupMainMenu menu, Camera[] cameras)
    {
        var t = menu.transform;
        var background = Add<BGCaroLoop>("Menu Background", t);
        // Two background tiles, the second offset 100 units to the right of the first.
        background.caroBG = new[] { Add<Image>("Tile 1", background.transform).rectTransform, Add<Image>("Tile 2", background.transform).rectTransform };
        background.caroBG[1].anchoredPosition = new Vector2(100, 0);
        // Index 0 holds the off sprite and index 1 the on sprite, for both sound and music.
        menu.soundSprites = new[] { Spr("sound_off"), Spr("sound_on") };
        menu.musicSprites = new[] { Spr("music_off"), Spr("music_on") };
        // The tap-to-start button pulses in scale by 0.1 in x and y over a 3 second period.
        var tap = Btn("Tap To Start", t, menu, "TapToStartHandler").gameObject.AddComponent<MovingObject>();
        tap.scaleDelta = new Vector3(0.1f, 0.1f, 0);
        tap.scaleOscillative = true;
        tap.scaleDuration = 3;
        menu.settings = Btn("Settings", t, menu, "SettingsClickerHandler");
        menu.settings.gameObject.AddComponent<TouchEffect>();
        menu.leaderBoard = Btn("Leaderboard", t, menu, "LeaderBoardClickerHandler");
        menu.share = Btn("Share", t, menu, "ShareClickerHandler");
        menu.noAds = Btn("No Ads", t, menu, "RemoveAdsClickerHandler");
        // The settings panel is a plain 600 by 400 rect that holds the sound, music, restore and
        // reset buttons.
        menu.subSettings = Add<RectTransform>("Settings Panel", t);
        menu.subSettings.sizeDelta = new Vector2(600, 400);
        menu.sound = Btn("Sound", menu.subSettings, menu, "SoundClickerHandler");
        menu.music = Btn("Music", menu.subSettings, menu, "MusicClickerHandler");
        menu.restore = Btn("Restore", menu.subSettings, menu, "RestoreClickerHandler");
        menu.reset = Btn("Reset", menu.subSettings, menu, "ResetHanlder");
        // The big cat stage is a root object outside the menu, so deactivating the menu popup does
        // not deactivate it.
        menu.stageMainBigCat = Make("Big Cat Stage", null);
        var bigCat = menu.stageMainBigCat.AddComponent<MainMenuBigCat>();
        bigCat.catMaskTexture = new Texture2D(256, 256) { name = "cat_mask" };
        bigCat.catWater = Add<RawImage>("Cat Water", menu.stageMainBigCat.transform);
        // The cat water image draws with a material built from the shader named "Cat Water".
        bigCat.catWater.material = new Material(Shader.Find("Cat Water"));
        menu.water = Surface("Menu Water", menu.stageMainBigCat.transform, 9);
        menu.cameraBigCatWater = Cam("Big Cat Water Camera", null);
    }

    /// <summary>
    /// The viewport is the scroll object's own rect. The content is a GridLayoutGroup child of the
    /// same 1000 by 1400 size, handed back through content. The soft-mask plugin is given the
    /// ScrollRect it serves.
    /// </summary>
    static VerticalScrollSoftMaskPlugin Scroll(string name, Transform parent, out Transform content)
    {
        var scroll = UI(name, parent, typeof(Image), typeof(Mask), typeof(ScrollRect)).GetComponent<ScrollRect>();
        scroll.viewport = (RectTransform)scroll.transform;
        scroll.viewport.sizeDelta = new Vector2(1000, 1400);
        scroll.content = Add<GridLayoutGroup>(name + " Content", scroll.transform).GetComponent<RectTransform>();
        scroll.content.sizeDelta = new Vector2(1000, 1400);
        content = scroll.content;
        var plugin = scroll.gameObject.AddComponent<VerticalScrollSoftMaskPlugin>();
        plugin.scroll_rect = scroll;
        return plugin;
    }

    static void BuildCategories(PopupCategories popup)
    {
        var t = popup.transform;
        Add<CaroLoop>("Categories Background", t).caro = Add<RawImage>("Pattern", t);
        popup.home = Btn("Home", t, popup, "HomeClickedHandler");
        popup.totalStars = Label("Total Stars", t);
        popup.crownNum = Label("Total Crowns", t);
        popup.softmask_plugin = Scroll("Category List", t, out popup.catContainer);
        // The category list is one column of 900 by 300 cells.
        popup.catContainer.GetComponent<GridLayoutGroup>().constraintCount = 1;
        popup.catContainer.GetComponent<GridLayoutGroup>().cellSize = new Vector2(900, 300);

        var prefab = EngineHost.NewPrefab("Category Item", typeof(RectTransform), typeof(Image), typeof(Button));
        var item = prefab.AddComponent<CategoryItem>();
        var unlockClip = new AnimationClip("Category Item", 1f);
        // The item's only clip lasts 1 second and holds one toggle at 0.5 seconds, naming the
        // Unlocked child with true.
        unlockClip.toggles.Add((0.5f, "Unlocked", true));
        prefab.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { unlockClip } };
        item.defaultBg = Spr("category_default_bg");
        item.background = prefab.GetComponent<Button>();
        // The whole item is the button. The Share Category button inside it has its own handler.
        item.background.onClick.AddPersistentListener(item, "CategoryClickedHandler");
        item.unlocked = UI("Unlocked", prefab.transform);
        item.icon = Add<Image>("Icon", item.unlocked.transform);
        item.catName = Label("Name", item.unlocked.transform);
        item.catInfo = Label("Progress", item.unlocked.transform);
        item.share = Btn("Share Category", item.unlocked.transform, item, "ShareClickedHandler");
        item.crown = UI("Crown", item.unlocked.transform, typeof(Image));
        item.crownNum = Label("Crowns", item.crown.transform);
        item.locked = UI("Locked", prefab.transform);
        item.lockedIcon = Add<Image>("Locked Icon", item.locked.transform);
        item.price = Label("Price", item.locked.transform);
        item.coin = Add<Image>("Star Price", item.locked.transform);
        item.coin.sprite = Spr("star");
        item.crownKing = Add<Image>("Crown Price", item.locked.transform);
        item.crownKing.sprite = Spr("crown");
        item.comingSoon = UI("Coming Soon", prefab.transform);
        item.comingSoonIcon = Add<Image>("Coming Soon Icon", item.comingSoon.transform);
        popup.prefabCategoryItem = item;
    }

    static void BuildLevels(PopupLevel popup)
    {
        var t = popup.transform;
        popup.totalStar = Label("Total Stars", t);
        popup.levelTitle = Label("Title", t);
        popup.backButton = Btn("Back", t, popup, "BackHandler");
        popup.level_scroll_softmask_plugin = Scroll("Level List", t, out popup.content);
        popup.scrollRect = popup.level_scroll_softmask_plugin.scroll_rect;
        // The level scroll gets down, up and click triggers on one EventTrigger, each calling its
        // own PopupLevel handler.
        Trigger(popup.scrollRect.gameObject, EventTriggerType.PointerDown, popup, "DownHandler");
        Trigger(popup.scrollRect.gameObject, EventTriggerType.PointerUp, popup, "UpHandler");
        Trigger(popup.scrollRect.gameObject, EventTriggerType.PointerClick, popup, "ClickHandler");
        popup.viewport = popup.scrollRect.viewport;

        var prefab = EngineHost.NewPrefab("Level Item", typeof(RectTransform), typeof(Button));
        var item = prefab.AddComponent<LevelItem>();
        item.button = prefab.GetComponent<Button>();
        item.button.onClick.AddPersistentListener(item, "LevelClickedHandler");
        item.background = Add<Image>("Background", prefab.transform);
        item.background.gameObject.AddComponent<Animator>();
        item.background.rectTransform.sizeDelta = new Vector2(200, 200);
        item.shadow = item.background.gameObject.AddComponent<Shadow>();
        item.fullItem = Add<Image>("Full Item", prefab.transform);
        item.fullItem.gameObject.AddComponent<Outline>();
        item.fullItem.sprite = Spr("lock");
        // Three stars, each with the star sprite, alongside a full item image that starts with the
        // lock sprite.
        item.listStar = new[] { Add<Image>("Star 1", prefab.transform), Add<Image>("Star 2", prefab.transform), Add<Image>("Star 3", prefab.transform) };
        foreach (var s in item.listStar) s.sprite = Spr("star");
        item.crown = UI("Crown", prefab.transform, typeof(Image));
        item.crown.GetComponent<Image>().sprite = Spr("crown");
        popup.prefabLevelItem = item;
    }
}
