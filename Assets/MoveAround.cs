/*
 * Moves a character to points on the ground through the moveTo coroutine, which walks it in small
 * steps until it is close or interrupt is set. Walks start from player clicks once hasFallen is
 * true, from the random-walk loop PierreQuiRoule that begins three seconds after the first
 * collision, and from RegardeRoche when the Roche transform comes within 30 units. The moving,
 * interrupt and EndOfDemo flags are shared between these coroutines and Update. The sprite
 * animator also reads moving, and its current set chooses the walking speed.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class MoveAround : MonoBehaviour
{
    public float minimumDistance = 1.25f;
    public float frontBackSpeed;
    public float leftRightSpeed;
    public float boredomSpeedModifier = 0.25f;

    float currentFrontBackSpeed;
    float currentLeftRightSpeed;

    float speed;
    public bool moving = false;
    public bool interrupt = false;   //if we have more than one destination touch, we need to stop
    public bool userInterrupt = false;

    Rigidbody rb;

    public ChangeSpriteOrientation orientationScript;

    public bool hasFallen = false;

    public GameObject mainlight;
    public GameObject followspot;

    Color lightcolor;

    public AudioReverbZone boredomReverbZone;

    public AudioClip lightningaudio;

    public float lightningforce;
    public float lightningStrikeDelayMinimum = 1f;
    public float lightningStrikeDelayRange = 2f;

    public float initialimpulse = 0;

    public bool ReadyToChangeScene = false;

    bool ChangingScene = false;
    public bool FadingOutScene = false;
    public string NextScene;

    public bool autopilot = false;

    bool lightningflag = false;

    bool boredomflag = false;

    public bool freeze = false;
    public UnityEngine.UI.Graphic screenfadeout;
    public float preFadeOutDelay = 2;
    public float fadeOutTime = 2;

    public bool grounded = false;

    public Transform groundcheck;

    bool hitbyball = false;
    bool ProgramStarted = false;
    bool EndOfDemo = false;

    public Transform Roche;
    bool sequenceroche = false;
    bool finale = false;

    // Use this for initialization
    public virtual void Start()
    {
        currentFrontBackSpeed = frontBackSpeed;
        currentLeftRightSpeed = leftRightSpeed;
        rb = GetComponent<Rigidbody>();
    }

    public virtual IEnumerator PierreQuiRoule()
    {
        ProgramStarted = true;
        while (!EndOfDemo)
        {
            // Int ranges: x moves -2 to 19 units from where it stands, while z is an absolute -9
            // to 8, so the walk drifts toward +x.
            float nextX = transform.position.x + Random.Range(-2, 20);
            float nextY = transform.position.y;
            float nextZ = Random.Range(-9, 9);

            Vector3 NextPos = new Vector3(nextX, nextY, nextZ);
            Debug.Log("Programme normal, goto " + NextPos);

            if (!EndOfDemo)
                yield return StartCoroutine(moveTo(NextPos));

            // Random.Range(1, 3) on ints waits 1 or 2 seconds, and the loop checks EndOfDemo only
            // after this wait.
            yield return new WaitForSeconds(Random.Range(1, 3));
        }
        Debug.Log("Prêt à bouger!");
    }

    public virtual IEnumerator OnCollisionEnter(Collision collision)
    {
        if (!ProgramStarted)
        {
            // Set before the three-second wait so collisions during it don't start a second loop.
            ProgramStarted = true;
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(3);
            StartCoroutine(PierreQuiRoule());
        }
    }

    public virtual IEnumerator RegardeRoche()
    {
        // Makes a running moveTo loop exit, then waits until it has cleared moving; with no walk
        // under way, nothing is left set to stop the walk below.
        interrupt = moving;
        while (moving)
            yield return new WaitForSeconds(0.1f);

        float nextX = transform.position.x;
        float nextY = transform.position.y;
        float nextZ = 8;

        Vector3 NextPos = new Vector3(nextX, nextY, nextZ);
        Debug.Log("Programme regarder roche, goto: " + NextPos);

        yield return StartCoroutine(moveTo(NextPos));

        // Turns only on the horizontal plane toward the rock while it stays within 30, then clears
        // the flags and resumes the random walk.
        while (Vector3.Distance(transform.position, Roche.position) < 30)
        {
            yield return new WaitForSeconds(0.1f);
            transform.LookAt(new Vector3(Roche.position.x, transform.position.y, Roche.position.z));
        }
        sequenceroche = false;
        EndOfDemo = false;
        StartCoroutine(PierreQuiRoule());
    }

    // Update is called once per frame
    public virtual void Update()
    {
        if (transform.position.y < -20)
        {
            // Falling below -20 stops any running walk through interrupt, ends the random loop and
            // turns on the finale facing toward -z.
            interrupt = true;
            EndOfDemo = true;
            finale = true;
        }

        if (finale)
        {
            transform.LookAt(transform.position + new Vector3(0, 0, -100));
        }

        // sequenceroche keeps this from restarting RegardeRoche each frame, and EndOfDemo makes
        // the random loop stop at its next check.
        if (Vector3.Distance(transform.position, Roche.position) < 30 && !sequenceroche)
        {
            Debug.Log("roche arrive");
            EndOfDemo = true;
            sequenceroche = true;
            StartCoroutine(RegardeRoche());
        }

        // Ground is detected by a line from the center to groundcheck that only tests the ground
        // layer.
        grounded = Physics.Linecast(transform.position, groundcheck.position, 1 << LayerMask.NameToLayer("ground"));

        if (!grounded)
        {
            moving = false;
            // StopCoroutine by name only ends walks started by name, such as click walks and
            // startMoveTo.
            if (!autopilot && !freeze)
                StopCoroutine("moveTo");
        }

        if (Input.GetMouseButtonDown(0) && moving == true && autopilot == false && !freeze)
        {
            moving = false;
            StopCoroutine("moveTo");
        }

        // Runs after the stop above in the same frame, so a click during a walk both stops it and
        // retargets.
        if (Input.GetMouseButtonDown(0) && hasFallen && autopilot == false && !freeze)
        {

            RaycastHit hit = new RaycastHit();
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            int layerMask = 1 << LayerMask.NameToLayer("ground");

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {

                // Measures from the bottom of the mesh (center lowered by half its height) to the
                // clicked point, so clicks closer than minimumDistance are ignored.
                if (Vector3.Distance(new Vector3(transform.position.x, transform.position.y - GetComponent<MeshFilter>().mesh.bounds.extents.y, transform.position.z), hit.point) > minimumDistance)
                {
                    StartCoroutine("moveTo", hit.point);
                }
            }
        }
    }

    public virtual IEnumerator interruptWalking()
    {
        // moveTo clears this when it ends; if no walk is running, the next moveTo returns at once
        // and clears it.
        interrupt = true;
        yield return new WaitForSeconds(0.01f);
    }

    public virtual void faceCamera()
    {
        transform.LookAt(Camera.main.transform);
    }

    public virtual void stopMoveTo()
    {
        StopCoroutine("moveTo");
    }

    public virtual void startMoveTo(Vector3 destination)
    {
        StartCoroutine("moveTo", destination);
    }

    public virtual IEnumerator moveTo(Vector3 destination)
    {
        moving = true;

        transform.LookAt(new Vector3(destination.x, transform.position.y, destination.z));
        rb.AddRelativeForce(Vector3.forward * initialimpulse, ForceMode.Impulse);

        // Distance ignores height by using the character's own y, so the walk ends within 0.1
        // units horizontally.
        while (Vector3.Distance(transform.position, new Vector3(destination.x, transform.position.y, destination.z)) > 0.1f && interrupt == false)
        {
            transform.LookAt(new Vector3(destination.x, transform.position.y, destination.z));
            transform.Translate(Vector3.forward * Time.deltaTime * speed);

            // Speed is chosen after the step, so each step uses the value from the previous one,
            // and the first step of the first walk moves nothing since speed starts at 0.
            if (orientationScript.currentAnim == orientationScript.walkRight || orientationScript.currentAnim == orientationScript.walkLeft)
                speed = currentLeftRightSpeed;
            else
                speed = currentFrontBackSpeed;

            yield return new WaitForSeconds(0.01f);
        }


        // Velocity is left as is when autopilot, freeze or ReadyToChangeScene is set.
        if (!autopilot && !freeze && !ReadyToChangeScene)
            rb.velocity = Vector3.zero;

        interrupt = false;
        moving = false;
        autopilot = false;
    }
}
