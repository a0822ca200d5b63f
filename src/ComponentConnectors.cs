/*
 * Connector is the base for block components that attach other blocks. It owns the connected,
 * disconnected and connecting-aborted events, with protected helpers that subclasses use to raise
 * them. By default it allows every connect and disconnect, and Connect and Disconnect do nothing.
 * BlockConnector inherits all of this unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockConnector : Connector
{

}

public class Connector : BaseBlockComponent
{
    #region Events

    public event System.Action<Connector, IEnumerable<Block>> OnConnected;
    protected void DoConnected(IEnumerable<Block> blocks)
    {
        OnConnected?.Invoke(this, blocks);
    }

    public event System.Action<Connector, IEnumerable<Block>> OnDisconnected;
    protected void DoDisconnected(IEnumerable<Block> blocks)
    {
        OnDisconnected?.Invoke(this, blocks);
    }

    public event System.Action<Connector, IEnumerable<Block>> OnConnectingAbort;
    protected void DoConnectingAbort(IEnumerable<Block> blocks)
    {
        OnConnectingAbort?.Invoke(this, blocks);
    }

    #endregion

    #region Methods

    protected virtual bool CanConnect(Block block)
    {
        return true;
    }

    protected virtual bool CanDisconnect(Block block)
    {
        return true;
    }

    public virtual void Connect(Block block)
    {

    }

    public virtual void Disconnect(Block block)
    {

    }

    #endregion
}
