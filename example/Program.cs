// Does the host's part for the scripts. It builds the scene that they expect (art and
// sounds are blank placeholders), registers it as build index 0, feeds the clicks given as
// FRAME:X:Y, runs frames on the stand-in engine (stubs/UnityEngine) and prints what happens.
using System;
using System.Linq;
using UnityEngine;

int loads = 0;
Engine.Scenes[0] = () =>
{
    loads++;
    Game.Build();
};
Engine.Scenes[0]();
// Each argument becomes a float array: "120:600:300" gives frame 120 and screen point (600, 300);
// a part that is not a number makes float.Parse throw here.
var clicks = args.Select(a => a.Split(':').Select(float.Parse).ToArray()).ToList();
float clock = 0, nextStatus = 0;
for (int frame = 1; loads < 2 && frame <= 20000; frame++)
{
    // Clicks match by exact frame number and are fed before the step, so several clicks given for
    // one frame all go into that frame.
    foreach (var click in clicks.Where(c => c[0] == frame))
        Input.Click(new Vector3(click[1], click[2], 0));
    // Summed from Time.deltaTime before each step, so the clock is game time, not a frame count.
    clock += Time.deltaTime;
    Engine.Step(1);
    // nextStatus starts at 0, so frame 1 prints. After that, one line prints each time the clock
    // passes the next whole number, and nextStatus rises by 1.
    if (clock >= nextStatus && loads < 2)
    {
        nextStatus += 1;
        var guy = GameObject.Find("GuyCube");
        Console.WriteLine($"t={clock:F1} frame={frame} guy={guy.transform.position} moving={guy.GetComponent<MoveAround>().moving} rock.x={GameObject.Find("Roche").transform.position.x:F1} fader={GameObject.Find("Fader").GetComponent<UnityEngine.UI.Graphic>().color.a:F2} tufts={UnityEngine.Object.FindObjectsOfType<Touffe>().Length}");
    }
}
Console.WriteLine(loads > 1 ? "Scene 0 loaded again." : "Frame limit reached.");

// The scene, as the host builds it.
public static class Game
{
    /// <summary>
    /// Every GameObject joins the scene when constructed, so each call adds a full set. Objects are
    /// made before the fields that point at them are set.
    /// </summary>
    public static void Build()
    {
        // From y 5 the guy falls onto the patches, whose tops are at y 0 (centre -0.5, height 1),
        // and lands with his centre at 0.5.
        var guy = Box("GuyCube", new Vector3(0, 5, 0), 1, false);
        guy.tag = "guy";
        guy.AddComponent<Rigidbody>();
        var corners = new[] { -0.5f, 0.5f };
        guy.AddComponent<MeshFilter>().mesh = new Mesh { vertices = corners.SelectMany(x => corners.SelectMany(y => corners.Select(z => new Vector3(x, y, z)))).ToArray() };
        guy.AddComponent<AudioSource>().clip = new AudioClip();
        var move = guy.AddComponent<MoveAround>();
        // The four sides at the sprite's height, for the camera's ray to pick the walk cycle.
        foreach (var (side, x, z) in new[] { ("GuyFront", 0f, 0.3f), ("GuyBack", 0f, -0.3f), ("GuyLeft", -0.3f, 0f), ("GuyRight", 0.3f, 0f) })
            Child(Box(side, new Vector3(x, 1.1f, z), 0.6f, true), guy);
        // A drop of -0.6 puts GroundCheck 0.1 below the bottom of the guy's unit box.
        move.groundcheck = Child(new GameObject("GroundCheck"), guy, -0.6f);

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        // Behind and above where the guy lands, looking at his feet.
        camera.transform.position = new Vector3(0, 11, -16);
        // From (0, 11, -16), the direction (0, -6, 16) aims the camera at (0, 5, 0).
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -6, 16));
        var cam = camera.AddComponent<Camera>();
        camera.AddComponent<AudioSource>().Play();
        camera.AddComponent<CameraScript>().guy = guy.transform;

        var sprite = new GameObject("GuySprite");
        sprite.AddComponent<Renderer>();
        sprite.AddComponent<AudioSource>();
        var anim = sprite.AddComponent<ChangeSpriteOrientation>();
        anim.cam = cam;
        anim.movescript = move;
        (anim.walkFront, anim.walkBack, anim.walkLeft, anim.walkRight, anim.electrocute) = (Blank(12), Blank(12), Blank(12), Blank(12), Blank(4));
        anim.footstepSFX = Enumerable.Range(0, 5).Select(i => new AudioClip()).ToArray();
        // Both feet share one inactive Footprint prefab, so Find sees only its copies.
        anim.rightfootstepobject = anim.leftfootstepobject = Prefab("Footprint");
        anim.rightfootstepposition = Child(new GameObject("RightFoot"), guy, -0.5f);
        anim.leftfootstepposition = Child(new GameObject("LeftFoot"), guy, -0.5f);
        sprite.AddComponent<FollowGuy>().FollowTarget = guy.transform;
        sprite.AddComponent<LookatCamera>().cam = cam;
        move.orientationScript = anim;
        move.hasFallen = move.freeze = true;
        (move.frontBackSpeed, move.leftRightSpeed) = (4, 5);
        guy.AddComponent<StartFalling>().spriteOrientationScript = anim;

        var spot = new GameObject("Spotlight");
        spot.transform.position = new Vector3(0, 12, -6);
        spot.AddComponent<followspot>().followtarget = guy.transform;

        var rock = Box("Roche", new Vector3(150, 1, 0), 2, false);
        rock.AddComponent<Rigidbody>().useGravity = false;
        rock.AddComponent<BouleQuiTourne>().force = 4;
        move.Roche = rock.transform;

        var touffe = Prefab("Touffe");
        // On the inactive prefab this Touffe is skipped by FindObjectsOfType, so only its copies
        // count as tufts.
        var tuft = touffe.gameObject.AddComponent<Touffe>();
        tuft.TouffeMesh = touffe.gameObject.AddComponent<Renderer>();
        tuft.TouffeTextures = Blank(3);
        tuft.AwakeDistance = 20;
        for (int i = 0; i < 15; i++)
        {
            // Centres run from x -40 (i 0) to 100 (i 14). With the 10 by 20 colliders, the ground
            // spans x -45 to 105 and z -10 to 10, with its top at y 0.
            var patch = Box("Sol", new Vector3(i * 10 - 40, -0.5f, 0), 1, false);
            patch.GetComponent<BoxCollider>().size = new Vector3(10, 1, 20);
            patch.tag = "ground";
            patch.layer = LayerMask.NameToLayer("ground");
            patch.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(-4, 0.5f, -6), new Vector3(4, 0.5f, -6), new Vector3(-4, 0.5f, 6), new Vector3(4, 0.5f, 6) } };
            var sol = patch.AddComponent<Sol>();
            (sol.roche, sol.guy, sol.touffe) = (rock.transform, guy.transform, touffe);
        }

        // A half height of 0.25 sets the ball's bottom on the ground, and 9.7 along +x sends it at
        // the guy, 40 units away.
        var ball = Box("Ball", new Vector3(-40, 0.25f, 0), 0.5f, false);
        ball.AddComponent<Rigidbody>().velocity = new Vector3(9.7f, 0, 0);
        ball.AddComponent<AudioSource>();
        var ballScript = ball.AddComponent<BallScript>();
        (ballScript.ballhit, ballScript.snowwhite) = (new AudioClip(), new AudioClip());

        // This trigger spans y -31 to -29 across 1000 by 1000 units.
        var catcher = Box("CatchBall", new Vector3(0, -30, 0), 1, true);
        catcher.GetComponent<BoxCollider>().size = new Vector3(1000, 2, 1000);
        catcher.tag = "catchball";

        var fader = new GameObject("Fader").AddComponent<UnityEngine.UI.Graphic>();
        fader.color = new Color(0, 0, 0, 1);
        var manager = fader.gameObject.AddComponent<MainManager>();
        (manager.fader, manager.guy, manager.TitleObject) = (fader, guy.transform, Prefab("Title"));
    }

    static GameObject Box(string name, Vector3 position, float size, bool trigger)
    {
        var box = new GameObject(name);
        box.transform.position = position;
        var collider = box.AddComponent<BoxCollider>();
        (collider.size, collider.isTrigger) = (new Vector3(size, size, size), trigger);
        return box;
    }

    // Puts the object in the parent at its own position, or below the parent's centre by drop.
    static Transform Child(GameObject child, GameObject parent, float drop = 0)
    {
        // With no parent yet this position is local, and SetParent with false keeps it as the
        // offset: a drop of -0.6 gives (0, -0.6, 0) from the parent's centre.
        if (drop != 0)
            child.transform.position = new Vector3(0, drop, 0);
        child.transform.SetParent(parent.transform, false);
        return child.transform;
    }

    // A prefab is kept out of the running scene; only its copies run.
    static Transform Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab.transform;
    }

    static Texture2D[] Blank(int count) => Enumerable.Range(0, count).Select(i => new Texture2D()).ToArray();
}
