using UnityEngine;

public class BouleQuiTourne : MonoBehaviour
{
    public float force;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // FixedUpdate is called once per physics step
    void FixedUpdate()
    {
        // Overwrites velocity every physics step, so collisions and gravity never change it; the
        // ball moves at -force on x only.
        GetComponent<Rigidbody>().velocity = new Vector3(-force, 0, 0);
    }
}
