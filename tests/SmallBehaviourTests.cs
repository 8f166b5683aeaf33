/*
 * Builds single components on bare GameObjects inside a reset EngineHost and checks each one's
 * rule by sending messages, invoking events or running the host for set seconds. Fresh makes a
 * TestGame only for output capture, resets the host and points its data path at a new folder
 * without booting the game; Build runs object creation inside EngineHost.Build and hands the made
 * object back. Results are read from printed lines, transforms and event counters.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using TapticPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The small behaviours that have a rule, each on objects made as a scene or prefab gives them.</summary>
public class SmallBehaviourTests
{
    static TestGame Fresh()
    {
        var game = new TestGame();
        EngineHost.Reset();
        // The folder is created so that components writing to the data path find it in place.
        EngineHost.DataPath = Directory.CreateDirectory(game.Data).FullName;
        return game;
    }

    static T Build<T>(Func<T> build) where T : class
    {
        // Build takes an action with no result, so the made object is passed out through this
        // captured variable.
        T made = null;
        EngineHost.Build(() => made = build());
        return made;
    }

    [Fact]
    public void SampleBallPicksTheImpactBySpeedAndRetryReturnsIt()
    {
        using var game = Fresh();
        var ball = Build(() => new GameObject("Ball", typeof(SampleBall)).GetComponent<SampleBall>());
        // 1.9 goes just below the Medium limit and 2 lands exactly on it, so 2 already counts as
        // Medium; 5 falls in Heavy.
        foreach (var speed in new[] { 1.9f, 2f, 5f })
            ball.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(speed, 0, 0) });
        var impacts = game.Output.ToString().Split('\n').Where(l => l.StartsWith("[phone] impact")).ToArray();
        Assert.Equal(new[] { "[phone] impact Light", "[phone] impact Medium", "[phone] impact Heavy" }, impacts);

        ball.transform.position = new Vector3(3, 3, 0);
        // Retey puts the ball back at x 0.
        ball.Retey();
        Assert.Equal(0f, ball.transform.position.x);
    }

    [Fact]
    public void BGCaroLoopWrapsATilePastOneWidthToTheRight()
    {
        using var game = Fresh();
        var loop = Build(() =>
        {
            var l = new GameObject("Background", typeof(RectTransform)).AddComponent<BGCaroLoop>();
            l.caroBG = new[] { new GameObject("A", typeof(RectTransform)).GetComponent<RectTransform>(), new GameObject("B", typeof(RectTransform)).GetComponent<RectTransform>() };
            // The two tiles start 100 apart, one width; after 1.5 s the first has moved right and
            // the second has wrapped round to the left.
            l.caroBG[1].anchoredPosition = new Vector2(100, 0);
            return l;
        });
        EngineHost.Run(1.5f);
        Assert.True(loop.caroBG[0].anchoredPosition.x > 0);
        Assert.True(loop.caroBG[1].anchoredPosition.x < 0);
    }

    [Fact]
    public void TheLoadingBarClampsItsFillToTheContainer()
    {
        using var game = Fresh();
        var bar = Build(() =>
        {
            var go = new GameObject("Bar", typeof(RectTransform));
            go.SetActive(false);
            var b = go.AddComponent<WidgetLoadingBar>();
            b.image_container = go.AddComponent<Image>();
            b.image_container.rectTransform.sizeDelta = new Vector2(300, 20);
            b.image_fill = new GameObject("Fill", typeof(RectTransform)).AddComponent<Image>();
            return b;
        });
        // 0.25 of the 300-wide container gives a 75-wide fill.
        bar.fillAmount = 0.25f;
        Assert.Equal(75f, bar.image_fill.rectTransform.sizeDelta.x);
        // 1.5 is clamped to 1 (a full 300-wide fill) and -1 to 0.
        bar.fillAmount = 1.5f;
        Assert.Equal(1f, bar.fillAmount);
        Assert.Equal(300f, bar.image_fill.rectTransform.sizeDelta.x);
        bar.fillAmount = -1f;
        Assert.Equal(0f, bar.image_fill.rectTransform.sizeDelta.x);
    }

    [Fact]
    public void MovingObjectScalesOnceOrOscillates()
    {
        using var game = Fresh();
        MovingObject Mover(bool oscillate) => Build(() =>
        {
            var m = new GameObject("Mover", typeof(RectTransform)).AddComponent<MovingObject>();
            m.scaleDelta = Vector3.one;
            m.scaleDuration = 1;
            m.scaleOscillative = oscillate;
            return m;
        });
        var once = Mover(false);
        var wave = Mover(true);
        EngineHost.Run(0.5f);
        // Half of a 1 s duration adds half the unit delta: scale 1.5.
        Assert.Equal(1.5f, once.transform.localScale.x, 1);
        EngineHost.Run(1.5f);
        // The one-off growth stops at 1 + delta = 2, while the oscillating one follows 1 + sin of
        // real time.
        Assert.Equal(2f, once.transform.localScale.x, 3);
        Assert.Equal(1 + Mathf.Sin(Time.realtimeSinceStartup), wave.transform.localScale.x, 2);
    }

    [Fact]
    public void ButtonRequireInternetAnswersTheLatestTapBySuccessOrFailure()
    {
        using var game = Fresh();
        var online = Path.Combine(game.Data, "online.txt");
        File.WriteAllText(online, "ok");
        int success = 0, failure = 0;
        var button = Build(() =>
        {
            var b = new GameObject("Button", typeof(RectTransform)).AddComponent<ButtonRequireInternet>();
            // A file URI to an existing file stands in for a reachable ping.
            b.ping_uri = new Uri(online).ToString();
            b.onSuccess = new UnityEngine.Events.UnityEvent();
            b.onFailure = new UnityEngine.Events.UnityEvent();
            return b;
        });
        button.onSuccess.AddListener(() => success++);
        button.onFailure.AddListener(() => failure++);
        var click = button.GetComponent<Button>().onClick;
        click.Invoke();
        click.Invoke();
        EngineHost.Run(1);
        // Two taps before the run give a single success, so only the latest tap gets an answer.
        Assert.Equal((1, 0), (success, failure));

        // Pointing at a file that does not exist makes the ping fail and calls onFailure once.
        button.ping_uri = new Uri(Path.Combine(game.Data, "missing.txt")).ToString();
        click.Invoke();
        EngineHost.Run(1);
        Assert.Equal((1, 1), (success, failure));
    }

    [Fact]
    public void AParticleHitSplashesTheNearestNodeAndTheSurfaceSettles()
    {
        using var game = Fresh();
        var water = Build(() =>
        {
            var w = new GameObject("Water").AddComponent<Water>();
            for (int i = 0; i < 5; i++)
            {
                var node = new GameObject("Node", typeof(WaterDetector)).transform;
                node.SetParent(w.transform);
                // Five nodes sit at x 0 to 4; the drop at x 2 is nearest to the third node.
                node.localPosition = new Vector3(i, 0, 0);
            }
            return w;
        });
        var drop = new GameObject("Drop");
        drop.transform.position = new Vector3(2, 1, 0);
        water.transform.GetChild(2).gameObject.SendMessage("OnParticleCollision", drop);
        EngineHost.Run(0.1f);
        Assert.NotEqual(0f, water.transform.GetChild(2).localPosition.y);
        // After 30 s every node is back within 0.01 of rest.
        EngineHost.Run(30);
        foreach (Transform node in water.transform) Assert.InRange(node.localPosition.y, -0.01f, 0.01f);
    }

    [Fact]
    public void LiquidFlowNewReusesShrunkBallsFromItsPool()
    {
        using var game = Fresh();
        var flow = Build(() =>
        {
            var f = new GameObject("Flow").AddComponent<LiquidFlowNew>();
            f.prefabBall = EngineHost.NewPrefab("Ball", typeof(Rigidbody2D)).AddComponent<Ball>();
            return f;
        });
        EngineHost.Frame();
        flow.Flow();
        var first = flow.transform.GetChild(0);
        // A ball shrunk to zero is deactivated on the next frame and returned to the pool.
        first.localScale = Vector3.zero;
        EngineHost.Frame();
        Assert.False(first.gameObject.activeSelf);
        // The next Flow reuses that ball instead of instantiating: still one child, active again,
        // starting at a scale between 0.1 and 0.25.
        flow.Flow();
        Assert.Equal(1, flow.transform.childCount);
        Assert.True(first.gameObject.activeSelf);
        Assert.InRange(first.localScale.x, 0.1f, 0.25f);
    }

    [Fact]
    public void ClickspawnDropsABrickOnATapForOnePointFourSeconds()
    {
        using var game = Fresh();
        Build(() =>
        {
            new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("Spawner").AddComponent<Clickspawn>().Brick = EngineHost.NewPrefab("Brick", typeof(Rigidbody2D));
            // Build needs a class result, so an empty string is returned.
            return "";
        });
        Input.Press(new Vector2(640, 960));
        EngineHost.Frame();
        var brick = EngineHost.ActiveObjects().Single(g => g.name == "Brick(Clone)");
        // The brick's mass is its x scale times its y scale times 5.
        Assert.Equal(brick.transform.localScale.x * brick.transform.localScale.y * 5, brick.GetComponent<Rigidbody2D>().mass, 3);
        // 1.45 s passes the 1.4 s lifetime, so the brick has been destroyed.
        EngineHost.Run(1.45f);
        Assert.False(brick);
    }

    [Fact]
    public void SceneLoadButtonLoadsItsSceneOncePerClickAfterReEnabling()
    {
        using var game = Fresh();
        int loads = 0;
        SceneManager.Register("Scenes/Sample", () => loads++);
        var button = Build(() =>
        {
            var b = new GameObject("Load", typeof(RectTransform)).AddComponent<SceneLoadButton>();
            b.sceneName = "Scenes/Sample";
            UnityEngine.Object.DontDestroyOnLoad(b);
            return b;
        });
        // A handler added while the button is off runs a frame, so a handler stacked before it
        // would load the scene there and once more after it.
        var click = button.GetComponent<Button>().onClick;
        button.gameObject.SetActive(false);
        click.AddListener(EngineHost.Frame);
        button.gameObject.SetActive(true);
        click.Invoke();
        EngineHost.Frame();
        // Exactly one load, even though the added handler ran a frame during the click.
        Assert.Equal(1, loads);
    }

    [Fact]
    public void PlayAndWaitEndsWhenTheStateHasPlayedOnce()
    {
        using var game = Fresh();
        var animator = Build(() =>
        {
            var a = new GameObject("Panel").AddComponent<Animator>();
            // The Show clip lasts 0.5 s: not done at 0.3 s, done by 0.6 s.
            a.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip("Show", 0.5f) } };
            return a;
        });
        bool done = false;
        IEnumerator Wait() { yield return animator.PlayAndWait("Show"); done = true; }
        // The Hint is added only to run the coroutine, with a CanvasGroup set as its group.
        animator.gameObject.AddComponent<Hint>().group = animator.gameObject.AddComponent<CanvasGroup>();
        animator.GetComponent<Hint>().StartCoroutine(Wait());
        EngineHost.Run(0.3f);
        Assert.False(done);
        EngineHost.Run(0.3f);
        Assert.True(done);
    }
}
