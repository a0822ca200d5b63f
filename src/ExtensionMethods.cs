/*
 * Vector and collection helpers for the grid: they find the axis of a vector, turn positions into
 * integer indices, put edge endpoints in order, and look up moves or blocks that match quads. All
 * checks use the 0.01 tolerance of Utils.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class ExtensionMethods {

    /// <summary>
    /// Returns the first coordinate within 0.01 of zero, checked in x, y, z order, so (0, 0, 5)
    /// gives X.
    /// </summary>
    public static Axis3D GetZeroAxis(this Vector3 v)
    {
        if (Utils.IsZero(v.x))
            return Axis3D.X;

        if (Utils.IsZero(v.y))
            return Axis3D.Y;

        if (Utils.IsZero(v.z))
            return Axis3D.Z;

        throw new ArgumentException(string.Format("Ни одна из координат вектора {0} не является нулем.", v));
    }

    /// <summary>
    /// Finds the axis a vector lies along, meaning the other two coordinates are near zero. A zero
    /// vector passes the first check and gives Z.
    /// </summary>
    public static Axis3D GetAxis(this Vector3 v)
    {
        if (Utils.IsZero(v.x) && Utils.IsZero(v.y))
            return Axis3D.Z;

        if (Utils.IsZero(v.x) && Utils.IsZero(v.z))
            return Axis3D.Y;

        if (Utils.IsZero(v.y) && Utils.IsZero(v.z))
            return Axis3D.X;

        throw new ArgumentException(string.Format("Ни какие из двух координат вектора {0} не являются нулем", v));
    }

    public static Vector3 ToVector(this Axis3D axis)
    {
        switch (axis)
        {
            case Axis3D.X:
                return Vector3.right;
            case Axis3D.Y:
                return Vector3.up;
            default:
                // Any value other than X and Y maps to forward.
                return Vector3.forward;
        }
    }

    /// <summary>
    /// Doubling puts half-unit points on whole numbers, so edge midpoints get indices too. E.g.
    /// (0.5, 0, 0) becomes x = 251, y = 250, z = 250, giving 500 * (250 * 500 + 250) + 251 =
    /// 62,625,251. Indices stay distinct while x and z stay within -125..124.5.
    /// </summary>
    public static int GetIndex(this Vector3 v)
    {
        int boundX = 250, 
            boundY = 250,
            boundZ = 250,
            mulX = 500, 
            mulY = 500;

        v *= 2f;

        int x = Mathf.RoundToInt(v.x + boundX),
            y = Mathf.RoundToInt(v.y + boundY),
            z = Mathf.RoundToInt(v.z + boundZ);

        return mulX * (y * mulY + z) + x;
    }

    /// <summary>
    /// Swaps endpoints so that V1 has the smaller coordinate along the edge's axis. The midpoint is
    /// unchanged, so Axis and Index still hold.
    /// </summary>
    public static void SortByAxis(this Edge[] edges)
    {
        for (int i = 0; i < edges.Length; i++)
        {
            Vector3 v1 = edges[i].V1, v2 = edges[i].V2;
            bool reorder = false;

            // check for reordering
            switch (Utils.GetAxis(v1, v2))
            {
                case Axis3D.Z:
                    reorder = v1.z > v2.z;
                    break;
                case Axis3D.Y:
                    reorder = v1.y > v2.y;
                    break;
                case Axis3D.X:
                    reorder = v1.x > v2.x;
                    break;
            }

            if (reorder)
            {
                edges[i].V1 = v2;
                edges[i].V2 = v1;
            }
        }
    }

    /// <summary>
    /// The break adds each move at most once, even if it lists the quad several times.
    /// </summary>
    public static List<Move> GetMovesByQuad(this List<Move> moves, Quad target)
    {
        List<Move> result = new List<Move>();

        for (int i = 0; i < moves.Count; i++)
        {
            for (int j = 0; j < moves[i].Quads.Count; j++)
                if (moves[i].Quads[j] == target)
                {
                    result.Add(moves[i]);
                    break;
                }
        }

        return result;
    }
    
    /// <summary>
    /// Prefers a move whose rotation axis lies in the quad's plane. If none qualifies, it returns
    /// the last move containing the quad, or null.
    /// </summary>
    public static Move GetMoveByQuad(this List<Move> moves, Quad target)
    {
        Move result = null;

        // определяем нормаль таргетного quad-а
        Vector3 normal = target.Plane.normal;

        for (int i = 0; i < moves.Count; i++)
        {
            for (int j = 0; j < moves[i].Quads.Count; j++)
                if (moves[i].Quads[j] == target)
                {
                    result = moves[i];

                    // если скалярное произведение нормали и оси вращения = 0, значит так и есть
                    if (Utils.IsZero(Vector3.Dot(normal, result.Rotation.Axis)) == true)
                        return result;
                }
        }

        return result;
    }

    /// <summary>
    /// Same preference as GetMoveByQuad, but a quad matches when its SpecialPoint equals the
    /// destination, and the plane check uses that quad's normal.
    /// </summary>
    public static Move GetMoveByDestination(this List<Move> moves, Vector3 destination)
    {
        Move result = null;

        for (int i = 0; i < moves.Count; i++)
        {
            for (int j = 0; j < moves[i].Quads.Count; j++)
            {
                Quad q = moves[i].Quads[j];

                if (Utils.VectorsEqual(q.SpecialPoint, destination))
                {
                    result = moves[i];

                    if (Utils.IsZero(Vector3.Dot(q.Plane.normal, result.Rotation.Axis)) == true)
                        return result;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// A quad whose Index matches several blocks is added under each of them. Blocks with no match
    /// get no key.
    /// </summary>
    public static Dictionary<Block, List<TeleportQuad>> MatchToBlocks(this IEnumerable<TeleportQuad> quads, Blocks blocks)
    {
        Dictionary<Block, List<TeleportQuad>> dict = new Dictionary<Block, List<TeleportQuad>>();

        foreach (var quad in quads)
            foreach (var block in blocks)
                if (quad.Index == block.Index)
                {
                    if (!dict.ContainsKey(block))
                        dict.Add(block, new List<TeleportQuad>());

                    dict[block].Add(quad);
                }

        return dict;
    }
}
