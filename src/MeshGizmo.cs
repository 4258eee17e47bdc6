/*
 * Runs in edit mode and draws debug gizmos for a character when its object is selected. Start
 * bakes the body's skinned mesh once into a private mesh. OnDrawGizmosSelected then draws every
 * vertex as a red cube and its normal as a green ray. It does this for that baked mesh and for the
 * head's shared mesh, each in its own object's local-to-world space.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshGizmo : MonoBehaviour {

    public GameObject body;
    public GameObject head;

    public float normalLen = 0.5f;
    public Vector3 cubeSize = new Vector3(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Holds a single snapshot from Start, so later pose changes of the skinned body are not
    /// reflected in the gizmos.
    /// </summary>
    private Mesh skinnedMesh = new Mesh();

	// Use this for initialization
	void Start () {
        // use the local bone transformation
        body.GetComponent<SkinnedMeshRenderer>().BakeMesh(skinnedMesh);
	}
	
    void OnDrawGizmosSelected()
    {
        // Vertices are in each object's local space, so the gizmo matrix must be switched before
        // drawing each mesh.
        Gizmos.matrix = body.transform.localToWorldMatrix;

        ShowNormals(skinnedMesh);
        ShowVertices(skinnedMesh);

        Gizmos.matrix = head.transform.localToWorldMatrix;

        ShowNormals(head.GetComponent<MeshFilter>().sharedMesh);
        ShowVertices(head.GetComponent<MeshFilter>().sharedMesh);
    }

    void ShowNormals(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;

        for (int i = 0; i < vertices.Length; i++)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawRay (vertices[i],  mesh.normals[i]*normalLen);
        }
    }
    void ShowVertices(Mesh mesh) 
    {
        Vector3[] vertices = mesh.vertices;

        for (int i = 0; i < vertices.Length; i++)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawCube(vertices[i], cubeSize);
        }
    }

}
