/*
 * Fades the screen in from the start, then once the guy falls below a set depth it spawns a title
 * near him, fades the screen to opaque while lowering the camera's audio, and reloads the first
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainManager : MonoBehaviour
{
    bool fadein = false;
    bool fadeout = false;
    bool finale = false;
    public UnityEngine.UI.Graphic fader;
    public Transform guy;
    public Transform TitleObject;

    // Start is called before the first frame update
    void Start()
    {
        fadein = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(fadein)
        {
            // Alpha drops 0.005 per frame, so from 1 it passes below 0 after about 200 frames.
            fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, fader.color.a - 0.005f);
            if(fader.color.a < 0)
            {
                fadein = false;
            }
        }

        if(fadeout)
        {
            // Alpha rises 0.001 per frame, so from 0 it passes 1 after about 1000 frames, and then
            // scene index 0 reloads.
            fader.color = new Color(fader.color.r, fader.color.g, fader.color.b, fader.color.a + 0.001f);
            if (fader.color.a > 1)
            {
                fadeout = false;
                SceneManager.LoadScene(0);
            }
        }

        // The finale flag lets this branch run only once.
        if(guy.position.y < -40 && !finale)
        {
            Transform title = Instantiate<Transform>(TitleObject, guy.position, TitleObject.rotation);
            title.position += new Vector3(0, -20, 10);
            finale = true;
            fadeout = true;
            // The ball reads this to fade its sound with the scene.
            guy.GetComponent<MoveAround>().FadingOutScene = true;
        }

        if(finale)
        {
            Camera.main.GetComponent<AudioSource>().volume -= 0.001f;
        }
    }
}
