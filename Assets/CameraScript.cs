using UnityEngine;

public class CameraScript : MonoBehaviour
{
    public float speed;
    Vector3 RelativePosition;
    public Transform guy;

    public CameraScript()
    {
        speed = 0.5f;
        RelativePosition = new Vector3();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Stores the starting camera offset from guy; Update eases back toward it.
        RelativePosition = transform.position - guy.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Stops following once guy has fallen far, so the camera stays put.
        if(guy.position.y > -100)
        {
            Vector3 newRelativePosition = transform.position - guy.position;
            // Moves a fraction speed of the offset error per frame; at 0.5, a 2 unit lag becomes
            // 1, then 0.5.
            transform.position = transform.position + (RelativePosition - newRelativePosition) * speed;
        }
    }
}
