/*
 * Animates a flat character sprite by swapping textures on its material. Update casts a ray from
 * the camera toward the object and picks a walk set from the name of the collider it hits, with
 * electrocute taking priority. The AnimateSprites loop advances frames while the movement script
 * reports moving or the electrocuted flag is set, and otherwise shows the last frame as the idle
 * pose. Frame changes drive HandleFootstepAudio, which plays a step sound and, when enabled,
 * spawns a footprint on set frames.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ChangeSpriteOrientation : MonoBehaviour
{
    public Transform rightfootstepobject;
    public Transform leftfootstepobject;

    public Transform rightfootstepposition;
    public Transform leftfootstepposition;

    public Texture2D[] guySprites;
    public Texture2D[] walkRight;
    public Texture2D[] walkLeft;
    public Texture2D[] walkFront;
    public Texture2D[] walkBack;
    public Texture2D[] electrocute;

    public Texture2D[] currentAnim;

    public Camera cam;
    public MoveAround movescript;

    public bool leavingfootsteps = false;

    public bool animate = true;
    public float animationSpeedModifier = 1;
    public AudioClip[] footstepSFX;
    public bool hardStep = false;
    public int curFrame = 0;
    public bool electrocuted = false;
    // Use this for initialization
    public virtual void Start()
    {
        // The coroutine runs up to its first wait immediately, so currentAnim is already assigned
        // before any texture is read.
        StartCoroutine(AnimateSprites());
        currentAnim = walkFront;
    }

    public virtual IEnumerator AnimateSprites()
    {
        while (true)
        {


            // Side-walk sets advance faster, every 0.05 s against 0.081 s, and a larger
            // animationSpeedModifier shortens both waits.
            if (currentAnim == walkRight || currentAnim == walkLeft)
                yield return new WaitForSeconds(0.05f / animationSpeedModifier);
            else
                yield return new WaitForSeconds(0.081f / animationSpeedModifier);

            if (animate)
                if (movescript.moving || electrocuted)
                {
                    // Frames cycle from 0 to Length-2 and the last frame is kept for standing
                    // still, e.g. a 12-frame set loops 0..10 and rests on 11.
                    if (curFrame < currentAnim.Length - 2) curFrame += 1;
                    else
                    {
                        curFrame = 0;
                    }
                    HandleFootstepAudio();
                }
                else
                    curFrame = currentAnim.Length - 1;
            else
                curFrame = currentAnim.Length - 1;

            GetComponent<Renderer>().material.mainTexture = currentAnim[curFrame];


        }
    }

    // Update is called once per frame
    public virtual void Update()
    {
        RaycastHit hit = new RaycastHit();

        //POUR TESTER SI DOS OU DEVANT
        Vector3 dir = gameObject.transform.position - Camera.main.transform.position;

        // Each side of the character carries a named collider, so whichever the ray hits first
        // tells which side faces the camera; a miss or any other name keeps the previous set.
        if (Physics.Raycast(cam.transform.position, dir, out hit, 1000))
        {
            if (hit.collider.name == "GuyFront")
                currentAnim = walkFront;

            if (hit.collider.name == "GuyBack")
                currentAnim = walkBack;

            if (hit.collider.name == "GuyLeft")
                currentAnim = walkLeft;

            if (hit.collider.name == "GuyRight")
                currentAnim = walkRight;
        }

        // Checked after the raycast so it overrides whatever set the hit chose.
        if (electrocuted)
            currentAnim = electrocute;
    }

    public virtual void HandleFootstepAudio()
    {
        AudioSource aud = GetComponent<AudioSource>();
        int soundIndex;
        if (hardStep)
            soundIndex = 4;
        else
            soundIndex = Random.Range(0, footstepSFX.Length - 1);

        // Front and back sets step on frames 2 and 6, side sets on 4 and 10, and the same
        // soundIndex serves both feet.
        if (currentAnim == walkFront || currentAnim == walkBack)
        {
            if (curFrame == 2)
            {

                if (leavingfootsteps)
                    Instantiate(rightfootstepobject, rightfootstepposition.position, rightfootstepposition.rotation);

                aud.clip = footstepSFX[soundIndex];
                aud.Play();
            }

            if (curFrame == 6)
            {
                if (leavingfootsteps)
                    Instantiate(leftfootstepobject, leftfootstepposition.position, leftfootstepposition.rotation);

                aud.clip = footstepSFX[soundIndex];
                aud.Play();
            }
        }
        else if (currentAnim == walkLeft || currentAnim == walkRight)
        {
            if (curFrame == 4)
            {
                if (leavingfootsteps)
                    Instantiate(rightfootstepobject, rightfootstepposition.position, rightfootstepposition.rotation);

                aud.clip = footstepSFX[soundIndex];
                aud.Play();
            }

            if (curFrame == 10)
            {
                if (leavingfootsteps)
                    Instantiate(leftfootstepobject, leftfootstepposition.position, leftfootstepposition.rotation);

                aud.clip = footstepSFX[soundIndex];
                aud.Play();
            }
        }
    }
}
