using UnityEngine;

[System.Serializable]
public class LookatCamera : MonoBehaviour
{
    // Use this for initialization
    public virtual void Start() { }
    public Camera cam;
    public Transform guyposition;
    // Update is called once per frame
    public virtual void Update()
    {
        // Turns toward the camera each frame so the billboard faces the viewer.
        transform.LookAt(cam.transform);
    }
}
