using UnityEngine;

[System.Serializable]
public class followspot : MonoBehaviour
{
    // Use this for initialization
    public virtual void Start() { }

    public Transform followtarget;
    // Update is called once per frame
    public virtual void Update()
    {

        // Turns every frame so it keeps aiming at the target.
        transform.LookAt(followtarget.position);
    }
}
