// One test for each thing the game does, then tests of the rules they rest on; each runs the
// scripts in the example's scene (Game.Build) on the stand-in engine, from an empty scene.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test. It clears the
    /// engine's static scene and puts timeScale back to 1, since the ball sets it to 0.7.
    /// </summary>
    public JobTests()
    {
        Engine.Clear();
        Time.timeScale = 1;
    }

    static GameObject Get(string name) => GameObject.Find(name);
    /// <summary>
    /// Looked up by name on every use, so after scene 0 loads again this returns the new guy.
    /// </summary>
    static MoveAround Guy => Get("GuyCube").GetComponent<MoveAround>();
    static ChangeSpriteOrientation Sprite => Get("GuySprite").GetComponent<ChangeSpriteOrientation>();
    static T[] All<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>();
    static Vector3 At(string name) => Get(name).transform.position;
    static void Put(string name, Vector3 position) => Get(name).transform.position = position;

    /// <summary>
    /// done is checked before each step, so this returns 0 when done already holds, and otherwise
    /// the number of steps taken. Reaching limit fails the test.
    /// </summary>
    static int Until(System.Func<bool> done, int limit = 3000)
    {
        int frames = 0;
        for (; !done(); frames++)
        {
            Assert.True(frames < limit, "never happened");
            Engine.Step(1);
        }
        return frames;
    }

    /// <summary>
    /// Compares by straight-line distance, so tolerance bounds the whole gap, not each axis.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) => Assert.True(Vector3.Distance(expected, actual) < tolerance, $"{expected} != {actual}");

    // The scene without the ball, so time runs at 1 and the guy stays frozen.
    static void Scene()
    {
        Game.Build();
        Get("Ball").SetActive(false);
    }

    static MoveAround Landed()
    {
        Scene();
        // The guy's AudioSource starting to play is taken as the sign that he has landed.
        Until(() => Guy.GetComponent<AudioSource>().isPlaying);
        return Guy;
    }

    static void Click(float x, float y)
    {
        Input.Click(new Vector3(x, y, 0));
        Engine.Step(1);
    }

    static void RemoveGround()
    {
        foreach (var sol in All<Sol>())
            UnityEngine.Object.Destroy(sol.gameObject);
        Engine.Step(1);
    }

    [Fact]
    public void LandingThenWandering()
    {
        UnityEngine.Random.InitState(1); // fixes the walks' random points
        var guy = Landed();
        // 0.5 is the ground's top at y 0 plus half the unit box.
        Assert.Equal(0.5f, guy.transform.position.y, 2);
        Put("GuyCube", guy.transform.position + Vector3.up); // a bounce lands him again
        // After landing again he waits about 150 frames before his first walk.
        Assert.InRange(Until(() => guy.moving), 149, 151);
        var start = guy.transform.position;
        Until(() => !guy.moving);
        var end = guy.transform.position;
        Assert.InRange(end.x - start.x, -2.1f, 19.1f);
        Assert.InRange(end.z, -9.1f, 8.1f);
        Assert.InRange(Until(() => guy.moving), 49, 101);
    }

    [Fact]
    public void ClickWalksToTheGround()
    {
        var guy = Landed();
        guy.freeze = false;
        Engine.Step(5);
        // The expected point comes from the same ray and ground mask as the click, and is taken
        // before the click.
        Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(600, 300, 0)), out var hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("ground"));
        Click(600, 300);
        Assert.True(guy.moving);
        Until(() => !guy.moving);
        Near(new Vector3(hit.point.x, 0.5f, hit.point.z), guy.transform.position, 0.15f);
    }

    [Fact]
    public void ClickIsIgnoredWhenFrozenOnAutopilotTooCloseOrOffTheGround()
    {
        var guy = Landed();
        // Each click here is blocked by one condition in turn: freeze, autopilot, a
        // minimumDistance of 100, and then a screen point whose ray misses the ground.
        Click(600, 300);
        Assert.False(guy.moving);
        guy.freeze = false;
        guy.autopilot = true;
        Click(600, 300);
        Assert.False(guy.moving);
        guy.autopilot = false;
        guy.minimumDistance = 100;
        Click(600, 300);
        Assert.False(guy.moving);
        guy.minimumDistance = 1;
        Click(400, 599);
        Assert.False(guy.moving);
    }

    [Fact]
    public void ClickDuringAWalkOrLosingTheGroundStopsIt()
    {
        var guy = Landed();
        guy.freeze = false;
        Click(600, 300);
        Engine.Step(10);
        // A click off the ground in mid-walk must stop him where he stands, so x must not change
        // over the next 10 frames.
        Click(400, 599);
        var x = guy.transform.position.x;
        Engine.Step(10);
        Assert.False(guy.moving);
        Assert.Equal(x, guy.transform.position.x);
        Click(600, 300);
        Engine.Step(10);
        // Removing every patch in mid-walk must also leave him in place.
        RemoveGround();
        x = guy.transform.position.x;
        Engine.Step(10);
        Assert.Equal(x, guy.transform.position.x);
    }

    [Fact]
    public void WalkCallsStartStopInterruptAndFaceTheCamera()
    {
        var guy = Landed();
        guy.startMoveTo(new Vector3(0, 0, 5));
        Until(() => !guy.moving);
        // The target's y of 0 is not followed; he keeps his height of 0.5.
        Near(new Vector3(0, 0.5f, 5), guy.transform.position, 0.15f);
        guy.startMoveTo(new Vector3(0, 0, -5));
        Engine.Step(20);
        guy.stopMoveTo();
        var z = guy.transform.position.z;
        Engine.Step(10);
        Assert.Equal(z, guy.transform.position.z);
        guy.StartCoroutine(guy.moveTo(new Vector3(5, 0, 0)));
        Engine.Step(10);
        // interruptWalking, run as a coroutine, must end the walk started by moveTo within 2
        // frames.
        guy.StartCoroutine(guy.interruptWalking());
        Engine.Step(2);
        Assert.False(guy.moving);
        guy.faceCamera();
        Near((At("Main Camera") - guy.transform.position).normalized, guy.transform.forward, 0.01f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void RockComingNearSendsTheGuyToZ8ToWatchIt(bool duringAWalk)
    {
        UnityEngine.Random.InitState(2); // fixes the walks' random points
        var guy = Landed();
        Until(() => guy.moving);
        if (!duringAWalk)
            Until(() => !guy.moving);
        // The rock goes 31 units ahead along x. He must then reach z above 7.8 with x unchanged,
        // face the rock, and walk again within 10 frames once it is more than 30 away.
        Put("Roche", guy.transform.position + new Vector3(31, 0.5f, 0));
        Engine.Step(2);
        var x = guy.transform.position.x;
        Until(() => !guy.moving && guy.transform.position.z > 7.8f);
        Assert.Equal(x, guy.transform.position.x, 2);
        Engine.Step(10);
        var toRock = At("Roche") - guy.transform.position;
        Near(new Vector3(toRock.x, 0, toRock.z).normalized, guy.transform.forward, 0.02f);
        Until(() => Vector3.Distance(At("Roche"), guy.transform.position) > 30);
        Assert.InRange(Until(() => guy.moving), 0, 10);
    }

    [Fact]
    public void FallingBelowMinus20EndsWanderingAndFacesMinusZ()
    {
        var guy = Landed();
        Until(() => guy.moving);
        RemoveGround();
        Until(() => guy.transform.position.y < -20);
        Engine.Step(1);
        var x = guy.transform.position.x;
        Engine.Step(200);
        Assert.Equal(x, guy.transform.position.x);
        Near(new Vector3(0, 0, -1), guy.transform.forward, 0.01f);
    }

    [Fact]
    public void ScreenFadesInThenOutWithTheTitleAndSceneZeroLoadsAgain()
    {
        // Registering Build lets the reload rebuild the scene; the test ends when a new guy object
        // appears.
        Engine.Scenes[0] = Game.Build;
        Game.Build();
        var fader = Get("Fader").GetComponent<UnityEngine.UI.Graphic>();
        // The fade-in takes about 200 frames, until alpha drops below 0.
        Assert.InRange(Until(() => fader.color.a < 0), 199, 202);
        var ball = Get("Ball").GetComponent<AudioSource>();
        Until(() => Guy.freeze == false);
        var guy = Guy;
        // -41 is well below -20. One frame later the title must be 20 below him and 10 further
        // along z.
        Put("GuyCube", new Vector3(0, -41, 0));
        Engine.Step(1);
        Near(At("GuyCube") + new Vector3(0, -20, 10), At("Title"));
        Engine.Step(110);
        Assert.True(ball.volume <= 0);
        Until(() => fader.color.a > 0.99f);
        // Until the fade-out completes, the guy is the same object and only one Title exists.
        Assert.Same(guy, Guy);
        Assert.Single(All<Transform>(), t => t.name == "Title");
        Assert.InRange(Get("Main Camera").GetComponent<AudioSource>().volume, 0, 0.02f);
        // Within 20 frames scene 0 is rebuilt, and the new guy starts near (0, 5, 0).
        Until(() => Guy != guy, 20);
        Near(new Vector3(0, 5, 0), At("GuyCube"), 0.5f);
    }

    [Fact]
    public void SpriteTakesTheViewsCycleAndStepsWhileMoving()
    {
        var guy = Landed();
        var anim = Sprite;
        var look = Get("GuySprite").GetComponent<Renderer>().material;
        Engine.Step(10);
        // Standing still, he shows the last of the 12 back frames, index 11.
        Assert.Same(anim.walkBack, anim.currentAnim);
        Assert.Same(anim.walkBack[11], look.mainTexture);
        anim.hardStep = anim.leavingfootsteps = true;
        guy.transform.LookAt(guy.transform.position + new Vector3(1, 0, 0));
        guy.moving = true;
        Until(() => anim.curFrame == 4);
        Assert.Same(anim.walkRight, anim.currentAnim);
        Assert.Same(anim.walkRight[4], look.mainTexture);
        Assert.Same(anim.footstepSFX[4], Get("GuySprite").GetComponent<AudioSource>().clip);
        Assert.NotNull(Get("Footprint"));
    }

    [Fact]
    public void SideCyclesRunFasterAndElectrocutedOverridesTheView()
    {
        var guy = Landed();
        var anim = Sprite;
        // Counts frame changes over 50 steps: about 10 when facing front or back, and about 17 for
        // a side view.
        int Advances()
        {
            int count = 0;
            for (int i = 0, last = anim.curFrame; i < 50; i++, last = anim.curFrame)
            {
                Engine.Step(1);
                count += anim.curFrame != last ? 1 : 0;
            }
            return count;
        }
        guy.moving = true;
        Assert.InRange(Advances(), 9, 11);
        guy.transform.LookAt(guy.transform.position + new Vector3(1, 0, 0));
        Assert.InRange(Advances(), 16, 18);
        guy.moving = false;
        anim.electrocuted = true;
        // Electrocution keeps the slower rate and its own cycle even while he stands still.
        Assert.InRange(Advances(), 9, 11);
        Assert.Same(anim.electrocute, anim.currentAnim);
    }

    [Fact]
    public void EnteringATriggerFreezesTheSpriteOnItsIdleFrame()
    {
        var guy = Landed();
        var anim = Sprite;
        guy.moving = true;
        Engine.Step(10);
        var trigger = new GameObject("Trigger").AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // A trigger placed on the guy must stop the animation on frame 11 of the current cycle.
        trigger.transform.position = guy.transform.position;
        Engine.Step(10);
        Assert.False(anim.animate);
        Assert.Same(anim.currentAnim[11], Get("GuySprite").GetComponent<Renderer>().material.mainTexture);
    }

    [Fact]
    public void BallSlowsTimeUntilItMeetsTheGuyThenTalksToTheCamera()
    {
        Game.Build();
        var ball = Get("Ball").GetComponent<BallScript>();
        var audio = ball.GetComponent<AudioSource>();
        Engine.Step(1);
        // While the ball rolls, time runs at 0.7; its hit restores 1 and unfreezes the guy.
        Assert.Equal(0.7f, Time.timeScale);
        Until(() => ball.touchedplayer);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Guy.freeze);
        Assert.Same(ball.ballhit, audio.clip);
        Assert.True(audio.isPlaying);
        // The second clip replaces the hit sound about 100 frames after the hit.
        Assert.InRange(Until(() => audio.clip == ball.snowwhite), 99, 101);
        Engine.Step(5);
        Assert.Equal(0, ball.rb.velocity.magnitude);
        Near((At("Main Camera") - At("Ball")).normalized, ball.transform.forward, 0.01f);
    }

    [Fact]
    public void BallHitsOnceTrimsItsSpeedAndFadesInTheCatcher()
    {
        Game.Build();
        var ball = Get("Ball").GetComponent<BallScript>();
        var audio = ball.GetComponent<AudioSource>();
        Until(() => ball.touchedplayer);
        ball.rb.velocity = new Vector3(40, 0, 0);
        Engine.Step(1);
        // 36 is 40 × 0.9, and 29.16 is 40 × 0.9 × 0.9 × 0.9.
        Assert.Equal(36, ball.rb.velocity.magnitude, 3);
        Engine.Step(3);
        Assert.Equal(29.16f, ball.rb.velocity.magnitude, 3);
        Until(() => audio.clip == ball.snowwhite);
        audio.clip = null;
        // Sitting on the guy for 120 frames must not play a clip again, so the hit counts only
        // once.
        Put("Ball", At("GuyCube"));
        Engine.Step(120);
        Assert.Null(audio.clip);
        // From y -25 the ball falls into the catcher, which spans y -31 to -29; its volume then
        // fades to 0 over about 150 frames.
        Put("Ball", new Vector3(0, -25, 0));
        Until(() => audio.volume < 1);
        Assert.InRange(Until(() => audio.volume <= 0), 145, 155);
    }

    [Fact]
    public void FollowersAndBillboards()
    {
        var guy = Landed();
        var billboard = new GameObject("Billboard").AddComponent<FaceCam>().transform;
        billboard.position = new Vector3(3, 1, 3);
        guy.startMoveTo(new Vector3(5, 0, 5));
        Until(() => !guy.moving);
        Engine.Step(1);
        var g = guy.transform.position;
        var cam = At("Main Camera");
        // The sprite sits 1.1 above the guy's centre, and the spotlight, sprite and billboard each
        // face their target.
        Near(g + new Vector3(0, 1.1f, 0), At("GuySprite"));
        Near((g - At("Spotlight")).normalized, Get("Spotlight").transform.forward, 0.01f);
        Near((cam - At("GuySprite")).normalized, Get("GuySprite").transform.forward, 0.01f);
        Near((cam - billboard.position).normalized, billboard.forward, 0.01f);
    }

    [Fact]
    public void RockRollsAtMinusForceAlongX()
    {
        Scene();
        var rock = Get("Roche").GetComponent<Rigidbody>();
        // This (3, 3, 3) velocity is overridden: after 50 frames the rock has moved -4 along x and
        // nothing else.
        rock.velocity = new Vector3(3, 3, 3);
        var start = At("Roche");
        Engine.Step(50);
        Near(start + new Vector3(-4, 0, 0), At("Roche"), 0.01f);
    }

    [Fact]
    public void CameraClosesHalfTheGapEachFrameUntilTheGuyIsBelowMinus100()
    {
        var guy = Landed();
        Engine.Step(20);
        var offset = At("Main Camera") - guy.transform.position;
        var cam = At("Main Camera");
        // A 4-unit jump in x moves the camera 2 the next frame, half the gap; 30 more frames close
        // it to the earlier offset.
        Put("GuyCube", guy.transform.position + new Vector3(4, 0, 0));
        Engine.Step(1);
        Near(cam + new Vector3(2, 0, 0), At("Main Camera"));
        Engine.Step(30);
        Near(guy.transform.position + offset, At("Main Camera"));
        // Below -100 the camera must hold still.
        Put("GuyCube", new Vector3(0, -101, 0));
        cam = At("Main Camera");
        Engine.Step(5);
        Near(cam, At("Main Camera"), 0.001f);
    }

    [Fact]
    public void PatchesNearTheGuyGrowATuftOnEachVertex()
    {
        Scene();
        Engine.Step(2);
        var tufts = All<Touffe>();
        // Seven patches near the guy, with four vertices each. Every corner offset (±4, 0, ±6)
        // from the patch centred at x 0 must carry a tuft.
        Assert.Equal(7 * 4, tufts.Length);
        foreach (var corner in new[] { new Vector3(4, 0, 6), new Vector3(-4, 0, 6), new Vector3(4, 0, -6), new Vector3(-4, 0, -6) })
            Assert.Contains(tufts, t => Vector3.Distance(t.transform.position, corner) < 0.01f);
    }

    [Fact]
    public void PatchesGoUngrownOnceTheRockIsPastAndGrownWithTheirTuftsBeyond40()
    {
        Landed();
        Assert.Equal(15, All<Sol>().Length);
        // Moving the rock here leaves 7 of the 15 patches; then moving the guy to x 25 leaves 5,
        // with four tufts each.
        Put("Roche", new Vector3(-1, 1, 20));
        Engine.Step(2);
        Assert.Equal(7, All<Sol>().Length);
        Put("GuyCube", new Vector3(25, 0.5f, 0));
        Engine.Step(2);
        Assert.Equal(5, All<Sol>().Length);
        Assert.Equal(5 * 4, All<Touffe>().Length);
    }

    [Fact]
    public void TuftsTakeATextureFaceTheCameraUprightAndSleepFarFromGuyAndRock()
    {
        Landed();
        var tufts = All<Touffe>();
        Assert.All(tufts, t => Assert.Contains(t.TouffeMesh.material.mainTexture, t.TouffeTextures));
        Assert.True(tufts.Select(t => t.TouffeMesh.material.mainTexture).Distinct().Count() > 1);
        // The tuft at x 4 is on the centre patch, 4 from the guy. The one at -34 is the -4 corner
        // of the patch at -30, so it is 34 away, beyond AwakeDistance 20.
        var near = tufts.First(t => t.transform.position.x == 4);
        var far = tufts.First(t => t.transform.position.x == -34);
        Assert.True(near.TouffeMesh.enabled);
        Assert.False(far.TouffeMesh.enabled);
        Near((At("Main Camera") - near.transform.position).normalized, near.transform.forward, 0.01f);
        Assert.Equal(0, (near.transform.rotation * new Vector3(1, 0, 0)).y, 3);
        // A rock one unit away wakes a far tuft just as the guy would.
        Put("Roche", far.transform.position + new Vector3(0, 0, 1));
        Engine.Step(1);
        Assert.True(far.TouffeMesh.enabled);
    }
}
