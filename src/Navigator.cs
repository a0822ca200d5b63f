/*
 * Finds where the group of blocks in Components.Blocks can go and how far it slides. GetMoves
 * takes static edges that touch the blocks' edges as pivots and tries quarter and half turns about
 * each. It rejects a turn when integer points sampled across the area the blocks sweep land on
 * static edge indices, and turns each accepted block position into a Move onto the static quads
 * found there. The other public methods look up quads beneath given positions through the
 * CacheManager's index caches, which must be current and are found in Start.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class Navigator : BaseBlockComponent
{
    private CacheManager cache;

    /// <summary>
    /// Shared buffer filled by GetIntegerCoordsInSector. Only the first intCoordLength entries are
    /// valid, and at most 50 points fit.
    /// </summary>
    private Vector2[] intCoords = new Vector2[50];
    private int intCoordLength;

    public ExitQuad ExitQuad
    {
        get;
        private set;
    }

    private HashSet<Quad> GetBlocksQuads()
    {
        // Every quad belonging to the moving blocks, used to exclude them from static lookups.
        return new HashSet<Quad>(Components.Blocks.SelectMany(b => b.Quads));
    }

    private HashSet<int> GetStaticEdges(HashSet<Quad> blocksQuads)
    {
        // Indices of the edges of every quad outside the moving blocks; a swept point on one of
        // these blocks a rotation.
        HashSet<int> result = new HashSet<int>();

        for (int i = 0; i < cache.Quads.Length; i++)
        {
            Quad quad = cache.Quads[i];
            if (blocksQuads.Contains(quad) == false)
            {
                for (int j = 0; j < quad.Edges.Length; j++)
                {
                    result.Add(quad.Edges[j].Index);
                }
            }
        }

        return result;
    }

    private Dictionary<int, List<Quad>> GetStaticQuads(HashSet<Quad> blocksQuads)
    {
        Dictionary<int, List<Quad>> result = new Dictionary<int, List<Quad>>();

        for (int i = 0; i < cache.Quads.Length; i++)
        {
            Quad quad = cache.Quads[i];

            // A landing quad must be outside the moving blocks, not impassable, and at an index
            // with no moving block on it. Quads that share an index are grouped together.
            if (blocksQuads.Contains(quad) == false && !(quad is ImpassableQuad))
            {
                if (Components.Blocks.GetBlockByIndex(quad.Index) == null)
                {
                    if (result.ContainsKey(quad.Index) == false)
                    {
                        result.Add(quad.Index, new List<Quad>());
                    }

                    result[quad.Index].Add(quad);
                }
            }
        }

        return result;
    }

    private List<Vector3> GetStaticBlocksPositions()
    {
        // Positions of scene blocks outside the moving group.
        List<Vector3> result = new List<Vector3>();

        for (int i = 0; i < cache.Blocks.Length; i++)
        {
            if (Components.Blocks.Contains(cache.Blocks[i]) == false)
            {
                result.Add(cache.Blocks[i].transform.position);
            }
        }
        return result;
    }

    private List<Edge> GetRotationEdges(Blocks blocks, HashSet<Quad> blocksQuads)
    {
        List<Edge> result = new List<Edge>();
        HashSet<Edge> blocksEdges = new HashSet<Edge>(blocks.SelectMany(b => b.Edges));
        HashSet<int> visited = new HashSet<int>();

        // For each block edge index, the first edge in the cache list at that index that is not a
        // block edge becomes a pivot. The visited set keeps one pivot per index, and an index with
        // no such edge gives none.
        foreach (Edge edge in blocksEdges)
        {
            if (!visited.Contains(edge.Index))
            {
                List<Edge> edges = cache.EdgesByIndex[edge.Index];

                if (edges != null)
                {
                    for (int j = 0; j < edges.Count; j++)
                    {
                        if (blocksEdges.Contains(edges[j]) == false)
                        {
                            visited.Add(edges[j].Index);
                            result.Add(edges[j]);
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// result[0] is the closest edge middle and result[1] the farthest.
    /// </summary>
    private Vector3[] GetNearAndFarEdges(Block block, Vector3 middle)
    {
        Vector3[] result = new Vector3[2];
        // float.MinValue is the most negative float, so the first edge always sets both extremes.
        float farSqrMagnitude = float.MinValue;
        float nearSqrMagnitude = float.MaxValue;

        for (int j = 0; j < block.Edges.Length; j++)
        {
            // Strict comparisons keep the first edge on ties, and a block with no edges returns
            // two zero vectors.
            float sqr = (middle - block.Edges[j].Middle).sqrMagnitude;

            if (sqr > farSqrMagnitude)
            {
                result[1] = block.Edges[j].Middle;
                farSqrMagnitude = sqr;
            }
            if (sqr < nearSqrMagnitude)
            {
                result[0] = block.Edges[j].Middle;
                nearSqrMagnitude = sqr;
            }
        }
        return result;
    }

    private Vector3 RotatePoint(Vector3 point, Vector3 center, Vector3 axis, float angle)
    {
        // angle is in degrees, as Quaternion.AngleAxis takes it.
        Vector3 v = point - center;
        v = Quaternion.AngleAxis(angle, axis) * v;
        return center + v;
    }

    private float Angle360(float x, float y)
    {
        // Atan2 receives x then y, so angles run from the +y axis toward +x: (0,1) gives 0, (1,0)
        // gives 90, (0,-1) gives 180, and (-1,0) gives 270 after wrapping from -90.
        float angle = Mathf.Atan2(x, y) * Mathf.Rad2Deg;
        return angle < 0 ? angle + 360 : angle;
    }

    private bool InsideSector(float a1, float a2, Vector2 p, bool is90, bool clockwise)
    {
        // r is the Angle360 angle of p. Clockwise means the sweep runs toward larger angles from
        // a1 to a2, and branches that cross 0/360 use OR instead of AND. Bounds are strict, so
        // points exactly on either ray are outside, and a combination that no branch matches
        // returns false. Example: clockwise, is90, a1 = 0, a2 = 90 and p = (1,1) give r = 45,
        // which is inside.
        float r = Angle360(p.x, p.y);
        bool inside = false;

        if (clockwise)
        {
            if (is90 == false)
            {
                if (a1 >= 0f && a1 <= 180f && a2 >= 180f && a2 < 360f)
                {
                    inside = r > a1 && r < a2;
                }
                else if (a1 == 180f && a2 == 0f)
                {
                    inside = r > a1 && r < 360;
                }
                else if ((a1 >= 180f && a1 <= 270) && (a2 >= 0f || a2 <= 90f))
                {
                    inside = r > a1 || r < a2;
                }
                else if (a1 >= 270f && a1 < 360 && a2 >= 90 && a2 <= 180)
                {
                    inside = r > a1 || r < a2;
                }
            }
            else
            {
                if (a1 >= 0f && a1 < 270 && a2 < 360f)
                {
                    inside = r > a1 && r < a2;
                }
                else if (a1 >= 270f && a1 < 360 && a2 >= 0 && a2 <= 90)
                {
                    inside = r > a1 || r < a2;
                }
            }
        }
        else
        {
            if (is90 == false)
            {
                if (a1 == 0f && a2 == 180f)
                {
                    inside = r < 360f && r > 180f;
                }
                else if (a1 < 360 && a1 >= 180 && a2 <= 180 && a2 >= 0)
                {
                    inside = r < a1 && r > a2;
                }
                else if ((a1 <= 180 && a1 >= 90) && (a2 >= 0f || a2 >= 270f))
                {
                    inside = r < a1 || r > a2;
                }
                else if (a1 <= 90 && a1 >= 0 && a2 <= 270 && a2 >= 180)
                {
                    inside = r < a1 || r > a2;
                }
            }
            else
            {
                if (a1 < 360 && a1 >= 90 && a2 >= 0)
                {
                    inside = r < a1 && r > a2;
                }
                else if (a1 <= 90 && a2 >= 270)
                {
                    inside = r < a1 || r > a2;
                }
            }
        }
        return inside;
    }

    private Vector2[] GetIntegerCoordsInSector(Vector2 v1, Vector2 v2, float r1, float r2, bool is90, bool clockwise)
    {
        // edge is the ceiling of the squared far radius, which is never below the radius itself,
        // so the square grid covers the far circle.
        int edge = Mathf.CeilToInt(r1);
        intCoordLength = 0;

        // r1 and r2 are the squared far and near radii, and the 0.001 margins keep only points
        // strictly between the two rings. Example: r1 = 4 and r2 = 1 give edge = 4; (1,1) with m =
        // 2 is kept, while (2,0) with m = 4 and (1,0) with m = 1 are dropped.
        float d1 = r1 - 0.001f;
        float d2 = r2 + 0.001f;

        float s1 = Angle360(v1.x, v1.y);
        float s2 = Angle360(v2.x, v2.y);

        for (int i = -edge; i <= edge; i++)
        {
            for (int j = -edge; j <= edge; j++)
            {
                // The origin, which maps to bc, is skipped.
                if (i != 0 || j != 0)
                {
                    Vector2 coord = new Vector2(j, i);
                    float m = coord.sqrMagnitude;

                    if (m >= d2)
                    {
                        if (m < d1)
                        {
                            if (InsideSector(s1, s2, coord, is90, clockwise) == true)
                            {
                                intCoords[intCoordLength] = coord;
                                intCoordLength++;
                            }
                        }
                    }
                }
            }
        }

        return intCoords;
    }

    public List<Move> GetMoves()
    {
        List<Move> result = new List<Move>();

        Blocks blocks = Components.Blocks;

        HashSet<Quad> blocksQuads = GetBlocksQuads();

        Dictionary<int, List<Quad>> staticQuads = GetStaticQuads(blocksQuads);
        HashSet<int> staticEdges = GetStaticEdges(blocksQuads);

        List<Edge> rotationEdges = GetRotationEdges(blocks, blocksQuads);

        // One near/far pair per block, recomputed for each pivot.
        Vector3[][] rotationData = new Vector3[blocks.Count][];

        for (int e = 0; e < rotationEdges.Count; e++)
        {
            Edge rotationEdge = rotationEdges[e];
            Vector3 rotationPoint = rotationEdge.Middle;
            Axis3D axis = rotationEdge.Axis;
            Vector3 axisVec = axis.ToVector();

            for (int j = 0; j < blocks.Count; j++)
            {
                //Calculatin near and far edges for circle rotation
                rotationData[j] = GetNearAndFarEdges(blocks[j], rotationPoint);
            }

            // Tries -180, -90, 90 and 180 degrees. Both half turns are tried because they end in
            // the same orientation but sweep opposite sides.
            for (int angle = -180; angle <= 180; angle += 90)
            {
                if (angle != 0)
                {
                    bool valid = true;
                    bool is90 = Mathf.Approximately(Mathf.Abs(angle), 90f);
                    bool clockwise = angle > 0;

                    // With the X and Y projections below, a positive angle moves a point to a
                    // larger Angle360 value, but with the (x, y) projection for Z it moves it to a
                    // smaller one. For example, rotating (1,0,0) by 90 about Z gives (0,1,0),
                    // whose angle falls from 90 to 0, so the direction is flipped.
                    if (axis == Axis3D.Z)
                    {
                        clockwise = !clockwise;
                    }

                    for (int i = 0; i < blocks.Count; i++)
                    {
                        Block block = blocks[i];
                        Vector3 bc = Vector3.zero;

                        // bc is the pivot moved along the axis into the block's own plane, the
                        // centre of that block's circular sweep.
                        switch (axis)
                        {
                            case Axis3D.X:
                                bc = new Vector3(block.transform.position.x, rotationPoint.y, rotationPoint.z);
                                break;
                            case Axis3D.Y:
                                bc = new Vector3(rotationPoint.x, block.transform.position.y, rotationPoint.z);
                                break;
                            case Axis3D.Z:
                                bc = new Vector3(rotationPoint.x, rotationPoint.y, block.transform.position.z);
                                break;
                        }

                        var near_far = rotationData[i];

                        Vector3 n = near_far[0];
                        // f is the far edge middle relative to bc, and r is where it lands after
                        // the turn. Their 2D projections bound the sector, and the near and far
                        // squared distances bound its ring.
                        Vector3 f = near_far[1] - bc;
                        Vector3 r = RotatePoint(f, Vector3.zero, axisVec, angle);

                        Vector2 f2 = Vector2.zero;
                        Vector2 r2 = Vector2.zero;

                        switch (axis)
                        {
                            case Axis3D.X:
                                f2 = new Vector2(f.z, f.y);
                                r2 = new Vector2(r.z, r.y);
                                break;
                            case Axis3D.Y:
                                f2 = new Vector2(f.x, f.z);
                                r2 = new Vector2(r.x, r.z);
                                break;
                            case Axis3D.Z:
                                f2 = new Vector2(f.x, f.y);
                                r2 = new Vector2(r.x, r.y);
                                break;
                        }

                        float sqrmaxR = f.sqrMagnitude;
                        float sqrminR = (n - bc).sqrMagnitude;

                        Vector2[] bcrs = GetIntegerCoordsInSector(f2, r2, sqrmaxR, sqrminR, is90, clockwise);

                        // Each sampled point is lifted back into 3D in the plane perpendicular to
                        // the axis, offset by bc, and indexed. A hit on any static edge index
                        // rejects the whole turn for all blocks.
                        for (int j = 0; j < intCoordLength; j++)
                        {
                            Vector3 bcr = bcrs[j];

                            switch (axis)
                            {
                                case Axis3D.X:
                                    bcr = new Vector3(0f, bcrs[j].y, bcrs[j].x);
                                    break;
                                case Axis3D.Y:
                                    bcr = new Vector3(bcrs[j].x, 0f, bcrs[j].y);
                                    break;
                                case Axis3D.Z:
                                    bcr = new Vector3(bcrs[j].x, bcrs[j].y, 0f);
                                    break;
                            }

                            bcr += bc;

                            int bcrh = bcr.GetIndex();

                            if (staticEdges.Contains(bcrh) == true)
                            {
                                valid = false;
                                break;
                            }
                        }

                        if (valid == false)
                        {
                            break;
                        }
                    }

                    // Each block whose pivoted position lands on an index with static quads yields
                    // its own Move, so one turn can produce several Moves with the same Rotation.
                    if (valid == true)
                    {
                        for (int i = 0; i < blocks.Count; i++)
                        {
                            int eqh = RotatePoint(blocks[i].transform.position, rotationPoint, axisVec, angle).GetIndex();

                            if (staticQuads.ContainsKey(eqh) == true)
                            {
                                Move move = new Move(new Rotation(rotationPoint, axisVec, angle), staticQuads[eqh]);
                                result.Add(move);
                            }
                        }
                    }
                }
            }
        }
        return result;
    }

    public Vector3 GetOffsetAlongSlippyQuad(SlippyQuad startQuad)
    {
        Vector3 result = Vector3.zero;

        HashSet<Quad> blocksQuads = GetBlocksQuads();
        // steps counts the remaining moves, and the loop runs until it reaches -1. So Steps = 2
        // with nothing in the way tests offsets 0, 1 and 2 and returns 2 × Direction.
        int steps = Mathf.Abs(startQuad.Steps);
        int i = 0;

        while (steps != -1)
        {
            result = i * startQuad.Direction;

            List<Vector3> blocksPosition = new List<Vector3>();

            for (int j = 0; j < Components.Blocks.Count; j++)
            {
                Vector3 bp = Components.Blocks[j].transform.position + result;
                blocksPosition.Add(bp);
            }

            var blocksQuadsOnPositions = GetQuadsOnPositionsByType(blocksPosition, blocksQuads);
            var qs = blocksQuadsOnPositions.Values.SelectMany(v => v).ToList();

            for (int j = 0; j < qs.Count; j++)
            {
                // A quad whose plane normal is opposite the direction, under Unity's approximate
                // Vector3 equality, stops the slide at the current offset.
                if (qs[j].Plane.normal + startQuad.Direction == Vector3.zero)
                {
                    return result;
                }
            }

            // Keys are exact runtime types, so only quads whose type is exactly SlippyQuad are
            // checked here.
            if (blocksQuadsOnPositions.ContainsKey(typeof(SlippyQuad)))
            {
                var slippyQuads = blocksQuadsOnPositions[typeof(SlippyQuad)].Cast<SlippyQuad>().ToList();

                for (int j = 0; j < slippyQuads.Count; j++)
                {
                    // Another launcher pointing the same way extends the slide by its own step
                    // count, while one pointing elsewhere stops it.
                    if (slippyQuads[j] != startQuad && slippyQuads[j].IsLauncher == true)
                    {
                        if (slippyQuads[j].Direction == startQuad.Direction)
                        {
                            steps += Mathf.Abs(slippyQuads[j].Steps);
                        }
                        else
                        {
                            return result;
                        }
                    }
                }
            }
            steps--;
            i++;
        }
        return result;
    }

    public HashSet<Quad> GetQuadsUnderBlocks()
    {
        HashSet<Quad> result = new HashSet<Quad>();
        HashSet<Quad> blocksQuads = GetBlocksQuads();

        for (int i = 0; i < Components.Blocks.Count; i++)
        {
            // Looks up the quads sharing each block's Index and drops the blocks' own quads. The
            // index cache must have been rebuilt after the last move for this to reflect current
            // positions.
            var blockQuads = cache.QuadsByIndex[Components.Blocks[i].Index];

            if (blockQuads != null)
            {
                for (int j = 0; j < blockQuads.Count; j++)
                {
                    if (blocksQuads.Contains(blockQuads[j]) == false)
                    {
                        result.Add(blockQuads[j]);
                    }
                }
            }
        }
        return result;
    }

    public Dictionary<System.Type, List<Quad>> GetQuadsUnderBlocksByType()
    {
        Dictionary<System.Type, List<Quad>> result = new Dictionary<System.Type, List<Quad>>();
        HashSet<Quad> blocksQuads = GetBlocksQuads();

        for (int i = 0; i < Components.Blocks.Count; i++)
        {
            var blockQuads = cache.QuadsByIndex[Components.Blocks[i].Index];

            if (blockQuads != null)
            {
                for (int j = 0; j < blockQuads.Count; j++)
                {
                    if (blocksQuads.Contains(blockQuads[j]) == false)
                    {
                        // GetType gives the exact runtime type, so subclasses are grouped under
                        // their own keys.
                        System.Type type = blockQuads[j].GetType();

                        if (result.ContainsKey(type) == false)
                        {
                            result.Add(type, new List<Quad>());
                        }
                        result[type].Add(blockQuads[j]);
                    }
                }
            }
        }
        return result;
    }

    public Dictionary<System.Type, List<Quad>> GetQuadsOnPositionsByType(List<Vector3> positions, HashSet<Quad> blocksQuads)
    {
        Dictionary<System.Type, List<Quad>> result = new Dictionary<System.Type, List<Quad>>();

        for (int i = 0; i < positions.Count; i++)
        {
            // Same lookup as above, but for arbitrary positions indexed through GetIndex, with
            // blocksQuads supplying the quads to exclude.
            var blockQuads = cache.QuadsByIndex[positions[i].GetIndex()];

            if (blockQuads != null)
            {
                for (int j = 0; j < blockQuads.Count; j++)
                {
                    if (blocksQuads.Contains(blockQuads[j]) == false)
                    {
                        System.Type type = blockQuads[j].GetType();

                        if (result.ContainsKey(type) == false)
                        {
                            result.Add(type, new List<Quad>());
                        }
                        result[blockQuads[j].GetType()].Add(blockQuads[j]);
                    }
                }
            }
        }

        return result;
    }

    protected override void Start()
    {
        base.Start();

        // Both lookups return the first matching object found, or null when none exists.
        cache = FindObjectOfType<CacheManager>();
        this.ExitQuad = FindObjectOfType<ExitQuad>();
    }
}
