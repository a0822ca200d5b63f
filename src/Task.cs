/*
 * Serializable description of one scripted step: Type picks Move, Connect or Skip. ConditionalShow
 * ties each other field to the Type value, and for Move also to the Target value, that makes it
 * relevant.
 */
using System;
using UnityEngine;

[Serializable]
public class Task {

    [SerializeField]
    private Block block;

    public Block Block {

        get {

            return block;
        }
    }

    public enum TaskType {

        Move, Connect, Skip
    }

    [SerializeField]
    [ConditionalShow("type", (int)TaskType.Connect)]
    private bool canSkip;

    public bool CanSkip {

        get {

            return canSkip;
        }
    }

    [SerializeField]
    private TaskType type;

    public TaskType Type {

        get {

            return type;
        }
    }

    public enum TargetType {

        Quad, Point
    }

    [SerializeField]
    [ConditionalShow("type", (int)TaskType.Move)]
    private TargetType target;

    public TargetType Target {

        get {

            return target;
        }
    }

    /// <summary>
    /// Read only for Move tasks aimed at a quad.
    /// </summary>
    [SerializeField]
    [ConditionalShow("type", "target", (int)TaskType.Move, (int)TargetType.Quad)]
    private Quad quad;

    public Quad Quad {

        get {

            return quad;
        }
    }

    /// <summary>
    /// Exposed as Point and read for Move tasks aimed at a point.
    /// </summary>
    [SerializeField]
    [ConditionalShow("type", "target", (int)TaskType.Move, (int)TargetType.Point)]
    private Vector3 destination;

    public Vector3 Point {

        get {

            return destination;
        }
    }

    /// <summary>
    /// World position turned into a block index to find the Connect target.
    /// </summary>
    [SerializeField]
    [ConditionalShow("type", (int)TaskType.Connect)]
    private Vector3 position;

    public Vector3 Position {

        get {

            return position;
        }
    }

    /// <summary>
    /// True connects the block to the target, false disconnects it.
    /// </summary>
    [SerializeField]
    [ConditionalShow("type", (int)TaskType.Connect)]
    private bool connect;

    public bool Connect {

        get {

            return connect;
        }
    }
}
