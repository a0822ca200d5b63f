/*
 * Holds an axis-aligned segment belonging to a Quad, keeping its midpoint in step with either
 * endpoint and deriving its axis and a grid index from it.
 */
using System;
using UnityEngine;

public class Edge
{
    public int Index { get; set;}

    private Vector3 v1, v2;

    public Vector3 V1
    {
        get
        {
            return v1;
        }
        
        set
        {
            v1 = value;
            Middle = (v1 + v2) * 0.5f;
        }
    }

    public Vector3 V2
    {
        get
        {
            return v2;
        }
        set
        {
            v2 = value;
            Middle = (v1 + v2) * 0.5f;
        }
    }

    public Vector3 Middle { get; private set; }
    public Axis3D Axis { get; private set; }

    public Quad Parent { get; private set; }

    public Edge(Quad parent)
    {
        Parent = parent;
    }

    /// <summary>
    /// Axis and Index are set only here, so an edge made with the one-argument constructor has the
    /// default Axis and Index 0 until Assign runs. Throws ArgumentException if the points don't
    /// share two coordinates.
    /// </summary>
    public void Assign(Vector3 v1, Vector3 v2)
    {
        V1 = v1;
        V2 = v2;

        Axis = Utils.GetAxis(v1, v2);
        Index = Middle.GetIndex();
    }

    public Edge(Vector3 v1, Vector3 v2, Quad parent) : this(parent)
    {
        
        Assign(v1, v2);
    }
}
