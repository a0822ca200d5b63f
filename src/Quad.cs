/*
 * Face of a Block that derives a world-space plane, four edges and a grid index from its mesh's
 * first four vertices. Start caches the mesh, parent Block and collider, creates the edges, then
 * calls UpdateEdges. UpdateEdges transforms the vertices to world space and derives Plane,
 * SpecialPoint (half a unit out along the normal) and Index. It can be called again after the quad
 * moves.
 */
using UnityEngine;

public class Quad : MonoBehaviour
{
    private Block parent;
    private Mesh mesh;

    public int Index { get; private set; }
    public Edge[] Edges { get; private set; }
    public Block Parent => parent;
    public Plane Plane { get; private set; }
    public Collider Collider { get; private set; }
    public Vector3 SpecialPoint { get; private set; }

    private void SetupEdges()
    {
        Edges = new Edge[4];
        for (int i = 0; i < Edges.Length; i++)
        {
            Edges[i] = new Edge(this);
        }
        UpdateEdges();
    }

    public Vector3 GetRelativeSpecialPoint(Vector3 blockPos)
    {
        // Gives the same half-normal offset as SpecialPoint, but with the parent placed at
        // blockPos instead of its current position.
        return transform.position - parent.transform.position + blockPos + (Plane.normal / 2);
    }

    public void UpdateEdges()
    {
        // Mesh.vertices returns a copy, so transforming these entries leaves the mesh itself
        // unchanged.
        Vector3[] verts = mesh.vertices;
        for (int i = 0; i < verts.Length; i++)
        {
            verts[i] = transform.TransformPoint(verts[i]);
        }

        // Vertex order 0, 2, 1 sets the winding and therefore the normal's direction; any other
        // order could flip Plane and move SpecialPoint to the other side.
        Plane = new Plane(verts[0], verts[2], verts[1]);

        SpecialPoint = transform.position + 0.5f * Plane.normal;
        Index = SpecialPoint.GetIndex();

        Edges[0].Assign(verts[0], verts[2]);
        Edges[1].Assign(verts[0], verts[1]);
        Edges[2].Assign(verts[3], verts[2]);
        Edges[3].Assign(verts[3], verts[1]);

        // The edges are sorted after assignment, so Edges[0..3] need not keep the vertex pairing
        // used above.
        Edges.SortByAxis();
    }

    protected virtual void Awake()
    {
        
    }

    protected virtual void Start()
    {
        mesh = GetComponent<MeshFilter>().mesh;
        parent = GetComponentInParent<Block>();
        Collider = GetComponent<Collider>();
        SetupEdges();
    }


}
