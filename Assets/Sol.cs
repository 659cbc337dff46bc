/*
 * Manages one terrain tile. If the rock has passed the guy on x before the tile generates, the
 * tile is destroyed. Once the guy is within 40 units, a tuft is placed on every mesh vertex. After
 * that, the tile is destroyed when he moves beyond 40 units.
 */
using UnityEngine;

public class Sol : MonoBehaviour
{
    MeshFilter terrain;
    bool generated = false;
    public Transform roche;
    public Transform guy;
    Vector3[] Vertices;
    public Transform touffe;

    // Start is called before the first frame update
    void Start()
    {
        terrain = GetComponent<MeshFilter>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!generated)
        {
            if (roche.position.x < guy.position.x)
            {
                Destroy(this.gameObject);
            }

            if (Vector3.Distance(transform.position, guy.position) < 40)
            {
                GenerateTouffes();
            }
        }
        else
        {
            if (Vector3.Distance(transform.position, guy.position) > 40)
            {
                Debug.Log("destroy");
                Destroy(this.gameObject);
            }
        }
    }

    void GenerateTouffes()
    {
        Vertices = terrain.mesh.vertices;

        foreach(Vector3 vertex in Vertices)
        {
            Transform obj = Instantiate<Transform>(touffe, vertex, transform.rotation);
            // Passing false turns the vertex coordinates into local positions, so each tuft sits
            // on its vertex in the tile's space.
            obj.SetParent(transform, false);
        }
        generated = true;
    }
}
