/*
 * A grid block that snaps its transform to whole units and whole degrees. It keeps a grid Index
 * derived from its position and gathers the edges of its child Quads. UpdateBlock re-snaps the
 * block and refreshes quad edges only when the Index changes, and trigger contacts are passed on
 * through the OnCollisionEnter event.
 */
using System;
using UnityEngine;

public class Block : BaseBlockComponent
{
    #region Private Fields

    [SerializeField]
    private bool isMaster = false;

    #endregion

    #region Events

    public event Action<Block, Collider> OnCollisionEnter;

    #endregion

    #region Properties

    public int Index { get; private set; }

    public bool Changed { get; set; }


    public bool IsMaster
    {
        get { return isMaster; }
    }

    public bool IsConnected
    {
        get { return Connected != null; }
    }

    public Block Connected { get; set; }


    public Quad[] Quads { get; private set; }

    public Edge[] Edges { get; private set; }

    #endregion

    #region Private Methods

    private void UpdateEdges()
    {
        for (int i = 0; i < Quads.Length; i++)
        {
            Quads[i].UpdateEdges();
        }
    }

    private void SetupEdges()
    {
        // The array has a fixed 24 slots, filled in child-quad order. More edges in total would
        // overflow it, and fewer leave trailing nulls.
        Edges = new Edge[24];
        int count = 0;
        for (int i = 0; i < Quads.Length; i++)
        {
            for (int j = 0; j < Quads[i].Edges.Length; j++)
            {
                Edges[count] = Quads[i].Edges[j];
                count++;
            }
        }

        UpdateEdges();
    }

    #endregion

    #region Public Methods

    private void Align()
    {
        Vector3 pos = transform.position;
        Vector3 rot = transform.rotation.eulerAngles;

        transform.localScale = Vector3.one;
        // RoundToInt rounds halves to even, so position (1.49, 2.5, -0.6) becomes (1, 2, -1).
        transform.position = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));
        transform.rotation = Quaternion.Euler(Mathf.RoundToInt(rot.x), Mathf.RoundToInt(rot.y), Mathf.RoundToInt(rot.z));
    }

    public void UpdateBlock()
    {
        Align();

        int index = transform.position.GetIndex();

        // Quad edges are refreshed only when the snapped position maps to a different index, so a
        // rotation alone keeps the old edges.
        if (Index != index)
        {
            Index = index;
            UpdateEdges();
        }

        Changed = false;
    }

    #endregion

    #region Unity Methods

    protected override void Start()
    {
        Index = transform.position.GetIndex();

        Quads = GetComponentsInChildren<Quad>();

        SetupEdges();
    }

    private void OnTriggerEnter(Collider collider)
    {
        OnCollisionEnter?.Invoke(this, collider);
    }


    #endregion
}
