// One test for each job in shared/JOBS.md, then tests of the rules they rest on; each runs the
// scripts in the example's scene (Game.Build) on the stand-in engine, from an empty scene.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    public JobTests()
    {
        Engine.Clear();
        Time.timeScale = 1;
    }

    static GameObject Get(string name) => GameObject.Find(name);
    static MoveAround Guy => Get("GuyCube").GetComponent<MoveAround>();
    static Vector3 At(string name) => Get(name).transform.position;
    static void Put(string name, Vector3 position) => Get(name).transform.position = position;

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

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) => Assert.True(Vector3.Distance(expected, actual) < tolerance, $"{expected} != {actual}");

    // The scene without the ball (so time runs at 1 and the guy stays frozen), the guy landed.
    static MoveAround Landed()
    {
        Game.Build();
        Get("Ball").SetActive(false);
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
        foreach (var sol in UnityEngine.Object.FindObjectsOfType<Sol>())
            UnityEngine.Object.Destroy(sol.gameObject);
        Engine.Step(1);
    }

    [Fact]
    public void LandingThenWandering()
    {
        Random.InitState(1); // fixes the walks' random points
        var guy = Landed();
        Assert.Equal(0.5f, guy.transform.position.y, 2);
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
        Click(400, 599);
        var x = guy.transform.position.x;
        Engine.Step(10);
        Assert.False(guy.moving);
        Assert.Equal(x, guy.transform.position.x);
        Click(600, 300);
        Engine.Step(10);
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
        Near(new Vector3(0, 0.5f, 5), guy.transform.position, 0.15f);
        guy.startMoveTo(new Vector3(0, 0, -5));
        Engine.Step(20);
        guy.stopMoveTo();
        var z = guy.transform.position.z;
        Engine.Step(10);
        Assert.Equal(z, guy.transform.position.z);
        guy.StartCoroutine(guy.moveTo(new Vector3(5, 0, 0)));
        Engine.Step(10);
        guy.StartCoroutine(guy.interruptWalking());
        Engine.Step(2);
        Assert.False(guy.moving);
        guy.faceCamera();
        Near((At("Main Camera") - guy.transform.position).normalized, guy.transform.forward, 0.01f);
    }
}
