/*
 * Runs one round of filling a shape with liquid. Init loads the current level and resets the
 * liquid, foam, camera and pointer state. OnPointerDown and OnPointerUp time how long the player
 * holds, and that hold time becomes the pour time. Update then streams particles for that long,
 * while FixedUpdate raises the surface along the level's percent-by-time curve. Once no particles
 * are left, Update turns the fill fraction into a star index and EndGame shows the failed or
 * victory popup and saves progress. ShowPopup switches screens, turns off every camera but the
 * first, and picks in-game or out-game sound.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Drives one round: the hold time sets how much liquid is poured, then the fill percentage is
/// scored into stars. pointerState only moves forward from POINTER_WAIT to
/// POINTER_DOWN, POINTER_UP and POINTER_END, and Init puts it back to POINTER_WAIT.
/// </summary>
public class FillWater : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; AutoloadFirstLevel calls Init through it.
    /// </summary>
    public static FillWater instance;
    public const string DIGI_NUMBER = "0000";

    /// <summary>
    /// Indexed by the CAMERA_* constants; ShowPopup turns off every entry from index 1 up, so
    /// CAMERA_MAIN is left as it is.
    /// </summary>
    public Camera[]                 listCamera;
    /// <summary>
    /// Indexed by the POPUP_* constants; ShowPopup shows only the entry whose index matches.
    /// </summary>
    public PopupBase[]              listScreen;

    public ParticleSystem           liquidSource;
    public ParticleSystem           liquidExplode;
    public Water                    liquidSolid;
    /// <summary>
    /// Added to the bottom edge of the shape (half its height below centre) to get liquidStartY.
    /// </summary>
    public float                    water_fill_offset_y;
    private const float             BALL_DELTA_TIME = 0.0325f;
    /// <summary>
    /// Particles per second while the pour window is open in Update.
    /// </summary>
    private const int               SOURCE_EMISSION_RATE = 200;
    public ItemMask                 itemMask;
	public SpriteRenderer           itemShape;
    public LevelOutline             levelOutline;
    public BallContainer            ballContainer;
    public GameObject               prefapBall;
    public Image                    levelFullImage;
    public RawImage                 liquidImage;
    public RawImage                 hintImage;
    public RawImage                 liquidFullImage;
    public Text                     levelInfo;
    public RawImage                 highlight;
    public bool                     isFilling;
    public Material                 liquidMatLite;
    public NativeShare              nativeShare;
    public GameCenter               gameCenter;
    public SoundManager             soundManager;
    public AdmobManager             admobManager;

    public const int POPUP_MAIN_MENU = 0;
    public const int POPUP_CATEGORIES = 1;
    public const int POPUP_LEVEL = 2;
    public const int POPUP_INGAME = 3;
    public const int POPUP_VICTORY = 4;
    public const int POPUP_VICTORY_RESULT = 5;
    public const int POPUP_FAILED = 6;
    public const int POPUP_FAILED_RESULT = 7;

    public const int POINTER_WAIT = 0;
    public const int POINTER_DOWN = 1;
    public const int POINTER_UP = 2;
    public const int POINTER_END = 3;

    /// <summary>
    /// SetLiquidLayer builds the particle collision mask as 1 &lt;&lt; layer, so these must stay
    /// within 0 to 31.
    /// </summary>
    public const int LAYER_LIQUID = 8;
    public const int LAYER_LIQUID_FULL = 10;
    public const int LAYER_HINT = 11;

    public const int CAMERA_MAIN = 0;
    public const int CAMERA_STAGE = 1;
    public const int CAMERA_MASK = 2;
    public const int CAMERA_FULL = 3;
    public const int CAMERA_HINT = 4;
    public const int MAX_CATEGORIES = 100;
    public const int MAX_LEVELS = 10000;
    public const int MAX_LEVELS_PER_CATEGORY = 100;

    private LevelAsset              levelAsset;

    /// <summary>
    /// Shape height rounded to one decimal; posY / heightShape is the fill fraction used for
    /// scoring.
    /// </summary>
    private float                   heightShape;
    private float                   liquidStartY;
    /// <summary>
    /// Init replaces this with the level's ballMaxTime. Holding longer than this triggers the
    /// overflow explosion in Update.
    /// </summary>
    private float                   BALL_MAX_TIME = 3;
    private EdgeCollider2D          edge;
    private float                   startTimeBall;
    private float                   lastTimeBall;
    private float                   lastYBall;
    private float                   lastScaleYBall;
    /// <summary>
    /// Hold duration in seconds, which is also how long the pour lasts. FixedUpdate sets it to 0
    /// once the pour time has passed, which stops further surface updates.
    /// </summary>
    private float                   restTimeLiquid;
    private float                   posY;
    private int                     pointerState;
    private LiquidFlow              liquidFlow;
    /// <summary>
    /// liquidStartTime, sourceStartTime and ballStartTime are stamped together at the end of the
    /// highlight fade, 0.6 s, 0 s and 0.35 s after it ends.
    /// </summary>
    private float                   liquidStartTime;
    private float                   sourceStartTime;
    private float                   ballStartTime;
    private PopupIngame             popupIngame;
    public  ReasonQuit              lastAction;

    [Header("Liquid reders")]
    public RawImage                 ingame_liquid_renderer;
    public Animator                 anim_particles_foam_pump;
    public ParticleSystem[]         foam_pump_particles;
    public Vector3                  min_foam_surface_pos;
    public Vector3                  max_foam_surface_pos;
    public Animator                 anim_particles_foam_surface;
    public GameObject               object_foam_surface_particles;
    public ParticleSystem[]         foam_surface_particles;


    /// <summary>
    /// Counts Init calls; CheckAndShowAds shows an interstitial when it is a multiple of five.
    /// </summary>
    private int                     initCount = 0;
    /// <summary>
    /// Set when the pump foam is cleared after release, so a later POINTER_DOWN frame cannot start
    /// the pump foam again in the same round.
    /// </summary>
    private bool                    waiting_for_round_end = false;
    private bool                    pump_started = false;
    private bool                    emission_started = false;

	void Awake() {
        instance = this;
		UserData.Instance.Ping();
        // Placeholder level; Init points it at the current category and level before it loads any
        // data.
        levelAsset = new LevelAsset(0, 0);   
        liquidSource.emissionRate = 0;
        ballContainer.prefabBall = prefapBall;
        liquidFlow = liquidSource.GetComponent<LiquidFlow>();
        popupIngame = listScreen[POPUP_INGAME].GetComponent<PopupIngame>();

        LogManager.InitLog();
        Application.targetFrameRate = 60;

        ForceClearPumpFoams();
        ForceClearSurfaceFoams();
	}

	private void Start() {

        ShowPopup(POPUP_MAIN_MENU);
        
        // An interstitial shows on the third session of the first day, or on the first session of
        // any later day.
        if(UserData.Instance.IsFirstDay()) {
            if(UserData.Instance.numSessionInDay == 3) {
                admobManager.ShowInterstitial();
            }
        } 
        else {
            if(UserData.Instance.numSessionInDay == 1) {
                admobManager.ShowInterstitial();
            }
        }
	}

	private IEnumerator StartTest() {
        yield return new WaitForSeconds(2);
        AutoloadFirstLevel();
	}

	/// <summary>
	/// The old collider is destroyed and a new PolygonCollider2D is added, so the collider is
	/// rebuilt from the new sprite. The shape moves right by GetExtraPoint, and Init moves the edge
	/// collider left by the same amount.
	/// </summary>
	private void SetItemShape(Sprite sprite) {
        itemShape.sprite = sprite;
        PolygonCollider2D col = itemShape.GetComponent<PolygonCollider2D>();
        if(col != null) {
            Destroy(col);
        }
        itemShape.gameObject.AddComponent<PolygonCollider2D>();
        itemShape.transform.localPosition = Vector3.right * levelAsset.GetExtraPoint();
	}

	/// <summary>
	/// The order matters: level data must load before SetItemShape reads shapeSprite, and the shape
	/// bounds must exist before liquidStartY is computed. For example, a height of 4.0 and an
	/// offset of 0.1 give liquidStartY = -2.0 + 0.1 = -1.9, and an edge offset of (-extra, 1.9).
	/// </summary>
	public void Init() {
        initCount++;
        Debug.Log("Fill Water Init => currentCategory: " + UserData.Instance.currentCategory + " -- currentLevel: " + UserData.Instance.currentLevel);
        levelAsset.SetCatLv(UserData.Instance.currentCategory, UserData.Instance.currentLevel);
        levelAsset.LoadData();
        SetItemShape(levelAsset.shapeSprite);
        heightShape = MyUtils.Round(itemShape.bounds.size.y, 1);
        liquidStartY = heightShape * -0.5f + water_fill_offset_y;
        edge = itemShape.GetComponent<EdgeCollider2D>();
        edge.offset = Vector2.down * liquidStartY + Vector2.left * levelAsset.GetExtraPoint();
        edge.enabled = false;
        itemMask.SetAsset(levelAsset);
        levelOutline.SetAsset(levelAsset);
        liquidSource.startLifetime = 3;
        liquidSource.emissionRate = 0;
        pointerState = POINTER_WAIT;
        // ShowLiquidExplode(false) brings back the source, the liquid image and the stage camera
        // that an earlier overflow may have hidden.
        ShowLiquidExplode(false);
        levelFullImage.transform.localPosition = levelOutline.transform.localPosition;
        liquidSolid.transform.localPosition = Vector3.up * liquidStartY;
        ShowPopup(POPUP_INGAME);
        levelInfo.text = "Level " + levelAsset.Data.id;
        SetLiquidLayer(LAYER_LIQUID);
        InitBallContainer();
        highlight.gameObject.SetActive(false);
        posY = 0;
        BALL_MAX_TIME = levelAsset.Data.ballMaxTime;
        ballContainer.SetMaxTime(levelAsset.Data.ballMaxTime);
        ShowHint(false);
        popupIngame.ShowHideUI(true, true);

        // Each Init counts as one try at this level. With fail_count_for_hint at 3, the hint
        // button is highlighted on the 3rd, 6th, 9th try and so on.
        UserData.Instance.listRetryByLevel[levelAsset.uid] += 1;
        if(UserData.Instance.listRetryByLevel[levelAsset.uid] % RemoteDatabaseConfig.GetConfig().fail_count_for_hint == 0) {
            popupIngame.HighlightHintButton();
        }

        listCamera[CAMERA_STAGE].gameObject.SetActive(true);
        // Renders the mask camera for one frame, then places the liquid at liquidStartY + posY,
        // where posY is 0 here.
        StartCoroutine(ShowCameraMask());

        // Reset Water Speed
        ResetWaterSpeed();
        ForceClearPumpFoams();
        ForceClearSurfaceFoams();
        waiting_for_round_end = false;
        pump_started = false;
        emission_started = false;

        // Puts the surface foam at min_foam_surface_pos, the empty-shape end of its range.
        SetSurfaceFoamPositionByPercentage(0);
	}

    /// <summary>
    /// The mask camera is on for only one frame: it is turned on, the coroutine waits for the end
    /// of that frame, then turns it off.
    /// </summary>
    private IEnumerator ShowCameraMask() {
        listCamera[CAMERA_MASK].gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        listCamera[CAMERA_MASK].gameObject.SetActive(false);
        liquidSolid.transform.localPosition = Vector3.up * (liquidStartY + posY);
    }

    public void CheckAndShowAds() {
        if(initCount % 5 == 0) {
            admobManager.ShowInterstitial();
        }
    }

    /// <summary>
    /// When shown, the ball container moves to the hint layer with the perfect duration applied.
    /// TurnOffCameraHint moves it back one frame later, while hintImage stays on until
    /// ShowHint(false).
    /// </summary>
    public void ShowHint(bool value) {
        if(value) {
            MyUtils.SetLayerRecursively(ballContainer.gameObject, LAYER_HINT);
            ballContainer.SetEnlapseTime(levelAsset.Data.GetPerfectDuration());
            StartCoroutine(TurnOffCameraHint());
            popupIngame.ShowHideUI(false, true);
        }
        else {
            MyUtils.SetLayerRecursively(ballContainer.gameObject, LAYER_LIQUID);
        }
        listCamera[CAMERA_HINT].gameObject.SetActive(value);
        hintImage.gameObject.SetActive(value);
    }

    private IEnumerator TurnOffCameraHint() {
        yield return new WaitForEndOfFrame();
        listCamera[CAMERA_HINT].gameObject.SetActive(false);
        MyUtils.SetLayerRecursively(ballContainer.gameObject, LAYER_LIQUID);
        ballContainer.SetEnlapseTime(0);
    }

	/// <summary>
	/// Clears the balls and restarts the ball timer from the current real time.
	/// </summary>
	private void InitBallContainer() {
        ballContainer.RemoveAllChildren();
        lastTimeBall = Time.realtimeSinceStartup;
        lastYBall = 11.5f;
        lastScaleYBall = 0.2f;
	}

    private void SetLiquidLayer(int layer) {
        MyUtils.SetLayerRecursively(itemShape.gameObject, layer);
        MyUtils.SetLayerRecursively(liquidSource.gameObject, layer);
        ParticleSystem.CollisionModule collision = liquidSource.collision;
        // collidesWith is a bit mask, so layer 8 gives 256. The particles then hit only objects on
        // the same layer as themselves, such as the shape moved with them.
        collision.collidesWith = (1 << layer);
    }

	/// <summary>
	/// Runs only after the highlight fade has ended and while a pour is pending. Time counts from
	/// liquidStartTime, which is 0.6 s after the source starts, so a negative value means the
	/// surface has not started rising. Past restTimeLiquid, the final percent is used and
	/// restTimeLiquid is set to 0. For example, with a pour of 2 s, at 2.1 s the percent of
	/// GetPercentByTime(2) is used.
	/// </summary>
	private void FixedUpdate() {
        if(!highlight.gameObject.activeInHierarchy && restTimeLiquid > 0) {
            float time = Time.realtimeSinceStartup - liquidStartTime;
            if(time < 0) return;
            float percent;
            if(time <= restTimeLiquid) {
                percent = levelAsset.Data.GetPercentByTime(time);
            }
            else {
                percent = levelAsset.Data.GetPercentByTime(restTimeLiquid);
                isFilling = false;
                restTimeLiquid = 0;
            }
            posY = heightShape * percent;
            SetSurfaceFoamPositionByPercentage(percent);
            // Overflow: with starPercent[3] at 0.95 and threshold at 0.03, any percent above 0.98
            // swaps in the full sprite and enables the edge collider. With the edge enabled,
            // scoring in Update keeps star at -1.
            if(percent > levelAsset.Data.starPercent[3] + levelAsset.Data.threshold) {
                edge.enabled = true;
                liquidSource.startLifetime = 1f;
                SetItemShape(levelAsset.GetFullSprite(3));
                SetLiquidLayer(LAYER_LIQUID_FULL);
                itemMask.extra.gameObject.SetActive(false);
                // UI
                liquidFullImage.gameObject.SetActive(true);

                listCamera[CAMERA_FULL].gameObject.SetActive(true);
                StartCoroutine(ShowCameraMask());
            }
            else {
                // Otherwise the surface is capped 0.08 below the top of the shape.
                liquidSolid.transform.localPosition = Vector3.up * (liquidStartY + Math.Min(posY, heightShape - 0.08f));
            }
        }
	}

    public float GetHeldTime()
    {
        return Time.realtimeSinceStartup - startTimeBall;
    }
	private void Update() {

        // While the pointer is held, the balls show the elapsed hold time, and the source keeps
        // its emission at zero until release.
        if(pointerState == POINTER_DOWN) {
            lastTimeBall = Time.realtimeSinceStartup;
            ballContainer.SetEnlapseTime(lastTimeBall - startTimeBall);
            liquidSource.emissionRate = 0;

            if (!pump_started && !waiting_for_round_end)
            {
                pump_started = true;
                ShowPumpFoam();
            }

            // Holding past BALL_MAX_TIME skips the pour entirely: restTimeLiquid is 0, the
            // explosion plays, and the edge collider makes the round score -1.
            if(lastTimeBall - startTimeBall > BALL_MAX_TIME) {
                edge.enabled = true;
                restTimeLiquid = 0;
                pointerState = POINTER_UP;
                ShowLiquidExplode(true);
                liquidExplode.Play();
                ForceClearPumpFoams();
                ForceClearSurfaceFoams();
                ballContainer.RemoveAllChildren();

                popupIngame.PlayFaucetTouchUp();            
                popupIngame.PlayShake();
                ballContainer.StopShake();
            }

        }
        else if(pointerState == POINTER_UP && !highlight.gameObject.activeInHierarchy && !liquidExplode.isPlaying) {
            if(pump_started)
            {
                waiting_for_round_end = true;
                pump_started = false;
                ClearPumpFoams();
            }

            // Pour window: if the fade ends at t=10 after a 1.5 s hold, the source emits from 10
            // to 11.5. The balls count down from 10.35, and the surface rises from 10.6.
            float duration = sourceStartTime + restTimeLiquid;
            if(sourceStartTime <= Time.realtimeSinceStartup && Time.realtimeSinceStartup <= duration) {
                liquidSource.emissionRate = SOURCE_EMISSION_RATE;
                if(ballStartTime < Time.realtimeSinceStartup) {
                    // Counts down the time remaining to ballStartTime + restTimeLiquid.
                    ballContainer.SetEnlapseTime(ballStartTime + restTimeLiquid - Time.realtimeSinceStartup);
                }
                if(liquidStartTime <= Time.realtimeSinceStartup)
                    soundManager.PlayWaterDrop((Time.realtimeSinceStartup - sourceStartTime) / restTimeLiquid * 2 + 1);
                if(!emission_started)
                {
                    ShowSurfaceFoams();
                    emission_started = true;
                }
            }
            else {
                // After the window closes, one ball is removed each frame until none are left.
                if(ballContainer.GetChildCount() > 0) {
                    ballContainer.RemoveLastChild();
                }
                soundManager.StopWaterDrop();

                liquidSource.emissionRate = 0;
                if(emission_started)
                {
                    ClearSurfaceFoams();
                    SlowdownWaterSpeed();
                    emission_started = false;
                }
                // The round is scored only once every particle has disappeared, so the settled
                // fill is measured.
                if(liquidSource.particleCount <= 0) {
                    
                    float percent = posY / heightShape;
                    bool perf = false;
                    // A fill from 0.99 up to the top star percent plus the threshold counts as
                    // perfect: it scores as 1 and earns the crown.
                    if(0.99f <= percent && percent <= levelAsset.Data.starPercent[3] + levelAsset.Data.threshold) {
                        percent = 1;
                        perf = true;
                    }
                    int star = -1;
                    // star is the first index whose percentStar bound is at least the fill. For
                    // example, bounds {0.3, 0.6, 0.9, 1} and a fill of 0.75 give 2. It stays -1 if
                    // the edge is enabled or the fill exceeds every bound.
                    for(int i=0, l=levelAsset.percentStar.Length; i<l; i++) {
                        if(!edge.enabled && percent <= levelAsset.percentStar[i]) {
                            star = i;
                            break;
                        }
                    }
                    EndGame(star, perf);
                }
            }
        }
	}

	/// <summary>
	/// A star of -1 or 0 shows the failed popup. A higher star saves progress and shows the victory
	/// popup after a delay.
	/// </summary>
	private void EndGame(int star, bool crown) {

        soundManager.StopWaterDrop();
        // POINTER_END stops Update from scoring the round again.
        pointerState = POINTER_END;
        switch(star) {
            case -1:
            case 0:
                PopupFailed popupFailed = GetPopup(POPUP_FAILED) as PopupFailed;                
                popupFailed.SetData(levelAsset);
                ShowPopup(POPUP_FAILED);
                break;
            default:
                if(!UserData.Instance.tutorialCompleted) {
                    UserData.Instance.tutorialCompleted = true;
                }

                levelFullImage.sprite = levelAsset.GetFullSprite(star);
                levelFullImage.SetNativeSize();

                PopupVictory popupVictory = GetPopup(POPUP_VICTORY) as PopupVictory;                
                popupVictory.SetData(levelAsset, star, levelOutline.GetPostion(), crown);
                // Save Level Info
                int oldValue = UserData.Instance.totalStars;
                UserData.Instance.UpdateLevelInfo(UserData.Instance.currentCategory, UserData.Instance.currentLevel, star, crown);
                UserData.Instance.Save();

                // Post Score on Leaderboard after victory
                if(UserData.Instance.totalStars > oldValue) {
                    gameCenter.PostScoreOnLeaderBoard(UserData.Instance.totalStars);
                    if(star == 3) {
                        LogManager.NumRetryTo3Stars(levelAsset.uid, UserData.Instance.listRetryByLevel[levelAsset.uid]);
                        LogManager.PassLevel3Stars(levelAsset.uid);
                    }
                }
                StartCoroutine(ShowFullImage());
                break;
        }

	}

	private IEnumerator ShowFullImage() {
        // Leaves 0.75 s for the full sprite before the victory popup opens.
        yield return new WaitForSeconds(0.75f);
        ShowPopup(POPUP_VICTORY);
	}

	/// <summary>
	/// Accepted only in POINTER_WAIT, so another touch during or after a round cannot restart the
	/// timer.
	/// </summary>
	public void OnPointerDown() {
        if(pointerState == POINTER_WAIT) {
            pointerState = POINTER_DOWN;
            startTimeBall = Time.realtimeSinceStartup;
            popupIngame.PlayFaucetTouchDown();
            popupIngame.InputStartedHandler();
            popupIngame.ShowHideUI(false, false);
            ballContainer.StartShake(BALL_MAX_TIME / 2);
        } 
	}

	/// <summary>
	/// The hold time becomes the pour duration. StopShake runs even when the release comes outside
	/// POINTER_DOWN.
	/// </summary>
	public void OnPointerUp() {
        if(pointerState == POINTER_DOWN) {
            pointerState = POINTER_UP;
            restTimeLiquid = Time.realtimeSinceStartup - startTimeBall;
            Debug.Log("Time holding ball: " + restTimeLiquid + " s");
            StartCoroutine(highLightZoomFadeOut(0.1f));
            popupIngame.InputCompletedHandler();
            popupIngame.PlayFaucetTouchUp();
        }        
        ballContainer.StopShake();
	}

	/// <summary>
	/// Fades the highlight alpha from 1 to 0 in fixed-update steps. For example, 0.1 s with a
	/// fixedDeltaTime of 0.02 takes 5 steps. While the highlight is active, FixedUpdate and the
	/// pour branch of Update wait; the pour timestamps are set only after it turns off.
	/// </summary>
	private IEnumerator highLightZoomFadeOut(float duration) {
        highlight.gameObject.SetActive(true);
        Color color = highlight.color;
        float restTime = 0;
        while(restTime < duration) {
            float p = restTime / duration;
            color.a = Mathf.Lerp(1, 0, p);
            highlight.color = color;
            yield return new WaitForFixedUpdate();
            restTime += Time.fixedDeltaTime;
        }
        highlight.gameObject.SetActive(false);
        sourceStartTime = Time.realtimeSinceStartup;
        ballStartTime = Time.realtimeSinceStartup + 0.35f;
        liquidStartTime = Time.realtimeSinceStartup + 0.6f;
	}

	public PopupBase ShowPopup(int popupType) {
        // Starts at 1, so the main camera stays on. Init and FixedUpdate turn the cameras they
        // need back on after this.
        for(int i=1,l=listCamera.Length; i<l; i++) {
            listCamera[i].gameObject.SetActive(false);
        }
        PopupBase popup = null;
        for(int i=0,l=listScreen.Length; i<l; i++) {
            listScreen[i].Show(i == popupType);
            if(i == popupType) {
                popup = listScreen[i];
            }
        }

        switch(popupType) {
            case POPUP_MAIN_MENU:
            case POPUP_CATEGORIES:
            case POPUP_LEVEL:
                soundManager.PlaySoundOutGame();
                break;
            default:
                soundManager.PlaySoundInGame();
                break;    
        }

        // lastAction records the most recent win or loss for the quit reason logged in
        // OnApplicationFocus.
        switch(popupType) {
            case POPUP_VICTORY:
                lastAction = ReasonQuit.AfterWin;
                break;
            case POPUP_FAILED:
                lastAction = ReasonQuit.AfterLose;
                break;
        }

        return popup;

	}

    private PopupBase GetPopup(int popupType) {
        return listScreen[popupType];
    }

	/// <summary>
	/// Toggles two groups in opposite ways: the explosion, the full image and the full camera on
	/// one side; the source, the liquid image and the stage camera on the other.
	/// </summary>
	private void ShowLiquidExplode(bool value) {
        liquidExplode.gameObject.SetActive(value);

        // UI
        liquidFullImage.gameObject.SetActive(value);

        listCamera[CAMERA_FULL].gameObject.SetActive(value);
        liquidSource.gameObject.SetActive(!value);
        // UI
        liquidImage.gameObject.SetActive(!value);

        listCamera[CAMERA_STAGE].gameObject.SetActive(!value);
        popupIngame.InputCompletedHandler();

        if(value) {
            Vibration.Vibrate(50);
            soundManager.PlaySoundFX(soundManager.soundExplode);
        }
	}

	public float GetPerfectLevelDuration() {
        return levelAsset.Data.GetPerfectDuration();
	}

	/// <summary>
	/// Scores the current hold time instead of the settled fill. The perfect window here starts at
	/// starPercent[3] rather than 0.99, and no crown is returned.
	/// </summary>
	public int GetInstantLevelResult() {
        float time = Time.realtimeSinceStartup - startTimeBall;

        float percent = levelAsset.Data.GetPercentByTime(time);
        if(levelAsset.Data.starPercent[3] <= percent && percent <= levelAsset.Data.starPercent[3] + levelAsset.Data.threshold) {
            percent = 1;
        }
        int star = -1;
        for(int i=0, l=levelAsset.percentStar.Length; i<l; i++) {
            if(!edge.enabled && percent <= levelAsset.percentStar[i]) {
                star = i;
                break;
            }
        }
        return star;
	}
    
    private float sessionStartTime;


	/// <summary>
	/// On regaining focus, a session starts and an interstitial shows unless the return is from a
	/// rewarded video; that flag is then cleared. On losing focus, the level, the session duration
	/// and the last action are logged.
	/// </summary>
	private void OnApplicationFocus(bool hasFocus) {
        if(hasFocus) {
            sessionStartTime = Time.realtimeSinceStartup;
            UserData.Instance.UpdateSession();
            if(!admobManager.isFromVideoReward) {
                admobManager.ShowInterstitial();
            }
            admobManager.isFromVideoReward = false;
        }
        else {
            if(levelAsset != null) {
                LogManager.QuitAtLevel(levelAsset.uid);
            }
            LogManager.DurationBySession(Time.realtimeSinceStartup - sessionStartTime);
            LogManager.ReasonQuitGame(lastAction);
        }

	}

	public void ReloadAll() {
        DataManager.Instance.InitCategories();
        PopupCategories popupCategories = listScreen[POPUP_CATEGORIES].GetComponent<PopupCategories>();
        popupCategories.Init();
        ShowPopup(POPUP_MAIN_MENU);
	}

    void SlowdownWaterSpeed() {
        StopCoroutine("CoSlowdownWaterSpeed");
        StartCoroutine(CoSlowdownWaterSpeed());
    }

    /// <summary>
    /// Adds deltaTime / 2 each frame, so the loop lasts about two seconds of frame time.
    /// </summary>
    IEnumerator CoSlowdownWaterSpeed() {
        float step = 2;
        float time = 0f;
        while(time < 1f) {
            yield return true;
            time += Time.deltaTime / step;
        }
    }

    void ResetWaterSpeed() {
        StopCoroutine("CoSlowdownWaterSpeed");
    }

    void ShowPumpFoam() {
        anim_particles_foam_pump.Play("Reset", 0, 0);
        foreach(ParticleSystem p in foam_pump_particles) {
            ParticleSystem.EmissionModule emission = p.emission;
            emission.enabled = true;
        }
    }

    /// <summary>
    /// Clear removes the live particles at once, while ClearPumpFoams only plays "Hide" and stops
    /// emission, which leaves the existing particles to finish.
    /// </summary>
    void ForceClearPumpFoams() {
        foreach(ParticleSystem p in foam_pump_particles) {
            p.Clear();
            ParticleSystem.EmissionModule emission = p.emission;
            emission.enabled = false;
        }
    }

    void ClearPumpFoams() {
        anim_particles_foam_pump.Play("Hide", 0, 0);
        foreach(ParticleSystem p in foam_pump_particles) {
            ParticleSystem.EmissionModule emission = p.emission;
            emission.enabled = false;
        }
    }

    void ShowSurfaceFoams() {
        anim_particles_foam_surface.Play("Reset", 0, 0);
        foreach(ParticleSystem p in foam_surface_particles) {
            p.Clear();

            ParticleSystem.EmissionModule emission = p.emission;
            emission.enabled = true;
        }
    }

    void ForceClearSurfaceFoams() {
        foreach(ParticleSystem p in foam_surface_particles) {
            p.Clear();

            ParticleSystem.EmissionModule emission = p.emission;
            emission.enabled = false;
        }
    }

    /// <summary>
    /// The percent is clamped to 0 to 1, so 0.5 puts the foam halfway between the min and max
    /// positions.
    /// </summary>
    void SetSurfaceFoamPositionByPercentage(float p) {
        p = Mathf.Clamp01(p);
        object_foam_surface_particles.transform.localPosition = Vector3.Lerp(min_foam_surface_pos, max_foam_surface_pos, p);
    }

    void ClearSurfaceFoams() {
        foreach(ParticleSystem p in foam_surface_particles) {
            ParticleSystem.EmissionModule emission = p.emission;
            emission.enabled = false;
        }
    }

    /// <summary>
    /// Sets currentLevel from level 1 of category 0 and leaves currentCategory unchanged.
    /// </summary>
    public void AutoloadFirstLevel() {
        LevelInfo info = UserData.Instance.GetCategoryInfo(0).GetLevelInfo(1);
        UserData.Instance.currentLevel = info.levelId;
        instance.Init();
    }
}
