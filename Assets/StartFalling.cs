using UnityEngine;

[System.Serializable]
public class StartFalling : MonoBehaviour
{
    public ChangeSpriteOrientation spriteOrientationScript;
    // Use this for initialization
    public virtual void Start() { }

    // Update is called once per frame
    public virtual void Update() { }

    public virtual void OnTriggerEnter(Collider other)
    {
        // Entering any trigger freezes the sprite on its idle frame.
        spriteOrientationScript.animate = false;
    }
}
