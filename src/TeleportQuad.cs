/*
 * A Quad that links to a destination TeleportQuad and decides which blocks may use it. IsAllowed
 * checks block types and role. Occupy records the block standing on it, and each BlocksUpdater
 * update keeps the quad occupied only while that block's Index still equals the quad's. Every
 * assignment to Occupied raises OnOccupied, even when the value is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TeleportQuad : Quad
{
    [SerializeField]
    private TeleportQuad destination;

    [SerializeField]
    private ObjectType filterByRole;

    [SerializeField]
    private List<Block> allowedTypes;

    private List<Type> _allowedTypes;

    private Block occupier;
    private bool occupied;

    public TeleportQuad Destination => destination;

    public Color Color { get; private set; }

    public bool Occupied
    {
        get => occupied;
        private set
        {
            occupied = value;
            OnOccupied?.Invoke(this);
        }
    }

    public bool JustTeleported { get; set; }

    public enum ObjectType
    {
        All,
        Slaves,
        Masters
    }

    /// <summary>
    /// An empty type list allows every type; otherwise a connected block is judged by the type of
    /// the block it is connected to. The role filter then narrows the result, so a Masters quad
    /// with an empty list accepts any master.
    /// </summary>
    public bool IsAllowed(Block block)
    {
        var r = false;
        if (_allowedTypes.Count == 0)
        {
            r = true;
        }
        else if (block.IsConnected)
        {
            r = _allowedTypes.Contains(block.Connected.GetType());
        }
        else
        {
            r = _allowedTypes.Contains(block.GetType());
        }

        switch(filterByRole)
        {
            case ObjectType.All:
                return r;
            case ObjectType.Masters:
                return r && block.IsMaster;
            case ObjectType.Slaves:
                return r && !block.IsMaster;
            default:
                return true;
        }
    }

    public event Action<TeleportQuad> OnOccupied;

    private void BlocksUpdater_OnUpdated()
    {
        var r = occupier != null && occupier.Index == Index;
        Occupied = r;

        // JustTeleported is only ever cleared here, once the occupier has left.
        if(JustTeleported)
        {
            JustTeleported = r;
        }

        if (!r)
        {
            occupier = null;
        }
    }

    public void Occupy(Block block)
    {
        occupier = block;
        Occupied = true;
    }

    protected override void Awake()
    {
        base.Awake();

        // Child 1 is shown for Masters quads and child 2 for Slaves quads; an All quad shows
        // neither.
        var recBlue = transform.GetChild(1).gameObject;
        var recRed = transform.GetChild(2).gameObject;

        recBlue.SetActive(filterByRole == ObjectType.Masters);
        recRed.SetActive(filterByRole == ObjectType.Slaves);
    }

    protected override void Start()
    {
        base.Start();

        MainComponentsCache.Instance.BlocksUpdater.OnUpdated += BlocksUpdater_OnUpdated;

        var rend = transform.GetChild(0).GetComponent<Renderer>();
        Color = rend.material.GetColor(ShaderIds.EmissionColor);
        // Types are read from the serialized block references here, so IsAllowed needs Start to
        // have run.
        _allowedTypes = allowedTypes.Select(t => t.GetType()).ToList();
    }
}
