/*
 * Setup scans the scene once for every Block and Quad, flattens the quads' edges, and builds the
 * by-type and by-index caches that other components query. All properties stay null until Setup
 * runs.
 */
using UnityEngine;
using System.Linq;

public class CacheManager : MonoBehaviour
{
    public Block[] Blocks
    {
        get;
        private set;
    }

    public Quad[] Quads
    {
        get;
        private set;
    }

    public Edge[] Edges
    {
        get;
        private set;
    }

    public EdgesByIndexCache EdgesByIndex
    {
        get;
        private set;
    }

    public QuadsByIndexCache QuadsByIndex
    {
        get;
        private set;
    }

    public QuadsByTypeCache QuadsByType
    {
        get;
        private set;
    }

    public void Setup()
    {
        this.Blocks = FindObjectsOfType<Block>().ToArray();
        this.Quads = FindObjectsOfType<Quad>().ToArray();
        // Only the quads found above contribute edges.
        this.Edges = Quads.SelectMany(q => q.Edges).ToArray();

        QuadsByType = new QuadsByTypeCache(Quads);
        QuadsByIndex = new QuadsByIndexCache(Quads);
        EdgesByIndex = new EdgesByIndexCache(Quads);
    }

    private void Start()
    {

    }
}
