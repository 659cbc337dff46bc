/*
 * Gives a tuft a random texture and turns it to face the main camera. Its renderer is hidden while
 * both the guy and the rock are farther than AwakeDistance, and shown again when either comes
 * closer.
 */
using UnityEngine;

public class Touffe : MonoBehaviour
{
    Transform guy;
    Transform roche;
    public Texture2D[] TouffeTextures;
    public Renderer TouffeMesh;
    bool on = true;
    public float AwakeDistance;

    // Start is called before the first frame update
    void Start()
    {
        guy = GameObject.Find("GuyCube").transform;
        roche = GameObject.Find("Roche").transform;
        // Random.value lies in 0 to 1, so with 4 textures 0.4 times 3 = 1.2 rounds to index 1. The
        // first and last indexes get half the chance of the others.
        int textureIndex = Mathf.RoundToInt(Random.value * (TouffeTextures.Length-1));
        TouffeMesh.material.mainTexture = TouffeTextures[textureIndex];
    }

    // Update is called once per frame
    void Update()
    {
        if (on)
        {
            transform.LookAt(Camera.main.transform, Vector3.up);
            if(Vector3.Distance(transform.position, guy.position) > AwakeDistance && Vector3.Distance(transform.position, roche.position) > AwakeDistance)
            {
                on = false;
                TouffeMesh.enabled = false;
            }
        }
        else
        {
            if(Vector3.Distance(transform.position, guy.position) < AwakeDistance || Vector3.Distance(transform.position, roche.position) < AwakeDistance)
            {
                on = true;
                TouffeMesh.enabled = true;
            }
        }
    }
}
