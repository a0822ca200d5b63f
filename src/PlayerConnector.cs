/*
 * Connects and disconnects blocks to the player's block in response to the Selector's start, end
 * and abort events. On start it checks the rule for the chosen block, saves the moves pool and has
 * ShapeManager begin the change. On end it waits for ShapeManager to report completion, then
 * applies the connection or disconnection and raises the matching event. On abort it restores the
 * saved moves and stops the visualizers. The blocks dictionary and the visualizersComplete flag
 * carry state from one event to the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerConnector : Connector
{
    #region Private Fields

    private ShapeManager shapeManager;

    /// <summary>
    /// Blocks taking part in the current operation, as returned by ShapeManager. It is null when no
    /// operation started, which tells the abort handler to skip restoring.
    /// </summary>
    private Dictionary<Block, Block> blocks;

    private bool visualizersComplete;

    #endregion

    #region Private Methods

    private void Selector_OnStartConnecting(Block block)
    {
        blocks = null;

        visualizersComplete = false;

        // A block not yet connected to this player's block starts a connection, and one already
        // connected to it starts a disconnection. EndConnecting repeats this test to pick the same
        // branch.
        if (block.Connected != Components.Block)
        {
            blocks = shapeManager.GetConnectableBlocks(block, Components.Block);

            int cubesCount = MainComponentsCache.Instance.SceneUI.CubesCounter.Count;

            // Connecting costs one cube per block: with 3 cubes left, 4 connectable blocks are
            // refused and 3 are accepted.
            if (CanConnect(block) && cubesCount > 0 && cubesCount >= blocks.Count)
            {
                // The moves pool is saved before anything changes so that an abort can restore it.
                MainComponentsCache.Instance.MovesPool.Save(true);

                // The handler unsubscribes itself, so each started operation listens for one
                // completion only.
                shapeManager.OnConnectionComplete += ShapeManager_OnConnectionComplete;

                shapeManager.StartConnecting(blocks);
            }
            else
            {
                blocks = null;

                MainComponentsCache.Instance.Selector.ForceAbort();
            }
        }
        else
        {
            if (CanDisconnect(block))
            {
                MainComponentsCache.Instance.MovesPool.Save(true);

                blocks = shapeManager.GetDisconnectableBlocks(block);

                shapeManager.OnDisconnectionComplete += ShapeManager_OnDisconnectionComplete;

                shapeManager.StartDisconnecting(blocks);
            }
            else
            {
                MainComponentsCache.Instance.Selector.ForceAbort();
            }
        }
    }

    private void ShapeManager_OnConnectionComplete(ShapeManager sender)
    {
        shapeManager.OnConnectionComplete -= ShapeManager_OnConnectionComplete;
        visualizersComplete = true;
    }

    private void ShapeManager_OnDisconnectionComplete(ShapeManager sender)
    {
        shapeManager.OnDisconnectionComplete -= ShapeManager_OnDisconnectionComplete;
        visualizersComplete = true;
    }

    private IEnumerator EndConnecting(Block block)
    {
        // Polls once per frame until a ShapeManager completion handler sets the flag.
        while (!visualizersComplete)
        {
            yield return 0;
        }

        if (block.Connected != Components.Block)
        {
            // The cube counter is charged only here, after completion, so an aborted connection
            // costs nothing.
            MainComponentsCache.Instance.SceneUI.CubesCounter.Count -= blocks.Count;

            shapeManager.Connect(this.Components.Block, block, ShapeManager.VisualizationType.None);

            DoConnected(blocks.Keys);
        }
        else
        {
            shapeManager.Disconnect(block, ShapeManager.VisualizationType.None);

            DoDisconnected(blocks.Keys);
        }
    }

    private void Selector_OnEndConnecting(Block block)
    {
        StartCoroutine(EndConnecting(block));
    }

    private void Selector_OnConnectionAborted(Block block)
    {
        if (blocks != null)
        {
            // Stops a pending EndConnecting so an aborted operation is never applied.
            StopAllCoroutines();

            MainComponentsCache.Instance.MovesPool.Restore();

            foreach (Block curBlock in blocks.Keys)
            {
                curBlock.Components.ConnectionVisualizer.StopVisualize();
            }

            DoConnectingAbort(blocks.Keys);
        }
    }

    #endregion

    #region Methods

    protected override bool CanConnect(Block block)
    {
        Shape shape = shapeManager.FindShapeByBlock(block);

        List<Vector3> pivots;

        if (shape != null)
        {
            // All block positions in the target's shape count as pivots, or only the block's own
            // position when it has no shape.
            pivots = shape.UnitedBlocks.Select(b => b.transform.position).ToList();
        }
        else
        {
            pivots = new List<Vector3>();
            pivots.Add(block.transform.position);
        }

        // Connection needs one of the player's blocks one unit from any pivot, compared through
        // Approximately with 0.01. A player block at (0,0,0) accepts a pivot at (1,0,0) but not a
        // diagonal one at (1,1,0), which is about 1.41 away.
        for (int i = 0; i < Components.Blocks.Count; i++)
        {
            for (int j = 0; j < pivots.Count; j++)
            {
                if (Vector3.Distance(pivots[j], Components.Blocks[i].transform.position).Approximately(1, 0.01f))
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected override bool CanDisconnect(Block block)
    {
        Shape shape = shapeManager.FindShapeByBlock(block);

        if (shape == null)
        {
            return false;
        }

        // Only a shape whose master is this player's block can be taken apart by it.
        return shape.Master == Components.Block;
    }

    #endregion

    public override void Connect(Block block)
    {

    }

    public override void Disconnect(Block block)
    {

    }

    #region Unity Methods

    protected override void Start()
    {
        MainComponentsCache.Instance.Selector.OnStartConnecting += Selector_OnStartConnecting;
        MainComponentsCache.Instance.Selector.OnEndConnecting += Selector_OnEndConnecting;
        MainComponentsCache.Instance.Selector.OnConnectionAborted += Selector_OnConnectionAborted;
        shapeManager = MainComponentsCache.Instance.ShapeManager;
    }

    private void OnDestroy()
    {
        MainComponentsCache.Instance.Selector.OnStartConnecting -= Selector_OnStartConnecting;
        MainComponentsCache.Instance.Selector.OnEndConnecting -= Selector_OnEndConnecting;
        MainComponentsCache.Instance.Selector.OnConnectionAborted -= Selector_OnConnectionAborted;
        shapeManager = null;
    }

    #endregion
}
