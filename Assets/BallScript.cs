/*
 * Drives a ball that, once it hits the object tagged guy, plays a hit sound, waits two seconds,
 * then plays a second clip while turning to face the main camera whenever it rests on ground.
 * Physics callbacks set grounded and touchedplayer, and Update reads them each frame. The guy
 * reference taken on contact lets Update start a one-time volume fade when that object begins
 * fading out the scene.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class BallScript : MonoBehaviour
{
    public float speed = 1;
    bool talking = false;
    public AudioClip ballhit;
    public AudioClip snowwhite;
    public Rigidbody rb;
    public bool touchedplayer = false;
    public bool grounded = false;
    public MoveAround guy;

    bool fadingout = false;

    // Use this for initialization
    public virtual void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Slows the whole game until the ball first touches the guy, where OnCollisionEnter
        // restores normal time.
        Time.timeScale = 0.7f;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        if (talking && grounded && fadingout == false)
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            // Determine which direction to rotate towards
            Vector3 targetDir = Camera.main.transform.position - transform.position;

            // speed caps how far, in radians, the facing may turn in one frame.
            Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, speed, 0);

            // Calculate a rotation a step closer to the target and applies rotation to this object
            transform.rotation = Quaternion.LookRotation(newDir);
        }

        if (touchedplayer)
            if (rb.velocity.magnitude > 30)
            {
                Debug.Log("clamping");
                // Shrinks speed by a tenth each frame until it is under 30, e.g. 40 → 36 → 32.4 →
                // 29.16.
                rb.velocity = rb.velocity * 0.9f;
            }

        if (guy != null && guy.FadingOutScene && fadingout == false)
        {
            // Set before the coroutine starts so later frames neither restart the fade nor keep
            // rotating the ball.
            fadingout = true;
            StartCoroutine(fadeOutSound(guy.fadeOutTime));
        }
    }
    public virtual IEnumerator fadeOutSound(float fadeOutTime)
    {
        Debug.Log("Fading out ball sound.");

        // Step length is sampled once, and each step removes yieldTime/fadeOutTime, e.g. 0.02/2 =
        // 0.01, so full volume empties in about 100 steps.
        float yieldTime = Time.deltaTime;

        while (GetComponent<AudioSource>().volume > 0)
        {
            GetComponent<AudioSource>().volume = GetComponent<AudioSource>().volume - (yieldTime / fadeOutTime);
            yield return new WaitForSeconds(yieldTime);
        }
    }

    public virtual void OnCollisionExit(Collision col)
    {
        if (col.collider.gameObject.tag == "ground")
            grounded = false;
    }

    public virtual IEnumerator OnCollisionEnter(Collision col)
    {
        Debug.Log(col.collider.gameObject.tag);
        if (col.collider.gameObject.tag == "ground")
            grounded = true;
        // touchedplayer makes this sequence run only once, and Unity runs this callback as a
        // coroutine, so the two-second gap doesn't block the frame.
        if (col.collider.gameObject.tag == "guy" && !talking && !touchedplayer)
        {
            touchedplayer = true;

            Time.timeScale = 1;

            guy = col.gameObject.GetComponent<MoveAround>();
            guy.freeze = false;

            GetComponent<AudioSource>().clip = ballhit;
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(2);

            talking = true;

            GetComponent<AudioSource>().clip = snowwhite;
            GetComponent<AudioSource>().Play();
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "catchball")
        {
            Debug.Log("Ball fell off the world...");
            StartCoroutine(fadeOutSound(3));
        }
    }
}
