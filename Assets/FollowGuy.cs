using UnityEngine;

[System.Serializable]
public class FollowGuy : MonoBehaviour
{
    public Transform FollowTarget;
    // Use this for initialization
    public virtual void Start() { }

    // Update is called once per frame
    public virtual void Update()
    {
        // Sits 1.1 units above the target on every frame.
        transform.position = FollowTarget.position;
        transform.position = new Vector3(transform.position.x, transform.position.y + 1.1f, transform.position.z);
    }
}
