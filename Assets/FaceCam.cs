using UnityEngine;

public class FaceCam : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Turns this object toward the main camera every frame, with no up vector given.
        transform.LookAt(Camera.main.transform);
    }
}
