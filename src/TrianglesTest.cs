/*
 * Rebuilds a mesh from vertices and triangle indices edited in the inspector when U is pressed,
 * using an empty mesh assigned at Start.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class TrianglesTest : MonoBehaviour {
    [SerializeField] List<Vector3> vertices;
    [SerializeField] int[] triangles;
    Mesh mesh;

    void Start () {
        mesh = new Mesh {name = "InstancedMesh"};
        GetComponent<MeshFilter>().mesh = mesh;
    }

    void Update () {
        if (Input.GetKeyDown(KeyCode.U)) {
            // Clearing first means the old triangles never index past a shorter new vertex list.
            mesh.Clear();
            mesh.SetVertices(vertices);
            mesh.triangles = triangles;
        }
    }
}
