/*
 * Keeps block groups as a list of top-level Shape trees and moves blocks between them; Setup must
 * run first. Connect and Disconnect change the trees and build a map from each affected block to
 * the master it now links to, null when alone. RebuildHierarchy then rewrites each block's
 * Connected and its root's Components.Blocks from the trees, and the map drives the chosen
 * visualization. With Full, the completion event waits until every started ConnectionVisualizer
 * reports. GetConnectableBlocks and GetDisconnectableBlocks build the same map without changing
 * any tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class ShapeManager : MonoBehaviour
{
    /// <summary>
    /// None reports completion at once, EndPoint draws the final links and then reports, and Full
    /// animates over CONNECTING_BLOCK_DURATION and reports when the last visualizer finishes.
    /// </summary>
    public enum VisualizationType
    {
        None,
        Full,
        EndPoint
    }

    /// <summary>
    /// Top-level trees only; nested groups live in their Subshapes, and a block's root is found
    /// through the root's UnitedBlocks.
    /// </summary>
    private List<Shape> shapes;
    /// <summary>
    /// Visualizers still running in the current batch; each start replaces the list and the
    /// completion handlers empty it.
    /// </summary>
    private List<ConnectionVisualizer> visualizers;

    public event Action<ShapeManager> OnDisconnectionComplete;
    public event Action<ShapeManager> OnConnectionComplete;

    /// <summary>
    /// Refreshes every stored UnitedBlocks from Children, then flattens each tree into two levels
    /// on the blocks. Every block of the tree, nested masters included, gets Connected set to the
    /// root master and an empty Components.Blocks, and the root lists them all. Blocks that are in
    /// no tree are not touched here.
    /// </summary>
    private void RebuildHierarchy()
    {
        for (int i = 0; i < shapes.Count; i++)
        {
            var shape = shapes[i];
            var subshapes = shape.GetSubshapesRecursively(true);
            for (int j = 0; j < subshapes.Count; j++)
            {
                subshapes[j].UnitedBlocks = subshapes[j].GetUnitedBlocksRecursively();
            }

            // The root is cleared before its list is refilled, so blocks that left the tree do not
            // stay listed.
            shape.Master.Connected = null;
            shape.Master.Components.Blocks.Clear();

            foreach (var child in shape.GetUnitedBlocksRecursively())
            {
                if (child != shape.Master)
                {
                    child.Connected = shape.Master;
                    child.Components.Blocks.Clear();
                    shape.Master.Components.Blocks.Add(child);
                }
            }
        }
    }

    /// <summary>
    /// Detaches the given blocks completely. Disconnect calls this before RebuildHierarchy because
    /// blocks that left every tree would otherwise keep their old Connected link.
    /// </summary>
    private void MakeFlatHierarchy(IEnumerable<Block> blocks)
    {
        foreach(var block in blocks)
        {
            block.Connected = null;
            block.Components.Blocks.Clear();
        }
    }

    /// <summary>
    /// Depth-first search of the list and its nested Subshapes for the shape led by master. The
    /// result comes back through shape, which stays null when nothing matches; once it is set,
    /// further calls return at once.
    /// </summary>
    private void FindShapeByMaster(Block master, List<Shape> shapes, ref Shape shape)
    {
        if (shape != null) return;

        for (int k = 0; k < shapes.Count; k++)
        {
            if (shapes[k].Master == master)
            {
                shape = shapes[k];
                return;
            }
            else
            {
                FindShapeByMaster(master, shapes[k].Subshapes, ref shape);
            }
        }
    }

    /// <summary>
    /// Same search over Children sets: master receives the Master of the first shape, in
    /// depth-first order, whose direct Children contain block.
    /// </summary>
    private void FindMasterByBlock(Block block, List<Shape> shapes, ref Block master)
    {
        if (master != null) return;

        for (int k = 0; k < shapes.Count; k++)
        {
            if (shapes[k].Children.Contains(block))
            {
                master = shapes[k].Master;
                return;
            }
            else
            {
                FindMasterByBlock(block, shapes[k].Subshapes, ref master);
            }
        }
    }

    /// <summary>
    /// Maps the blocks leaving fromShape when block is detached to the master each keeps following,
    /// or to null. Starting from block alone, each pass asks Graph.GetDisconnectedBlocks about the
    /// current keys and adds what it returns. Passes repeat until one adds no key.
    /// </summary>
    private Dictionary<Block, Block> GetAllDisconnectedBlocks(Block block, Shape fromShape)
    {
        Block master = null;

        FindMasterByBlock(block, shapes, ref master);

        var units = new Dictionary<Block, Block>()
        {
            { block, master }
        };

        int n;
        do
        {
            n = units.Count;

            var disconnected = Graph.GetDisconnectedBlocks(units.Keys, fromShape.Master, fromShape.UnitedBlocks);


            for (int i = 0; i < disconnected.Count; i++)
            {
                // A master that drops out takes its whole nested tree with it, so every block of
                // that tree is added, still mapped to its own master.
                if (disconnected[i].IsMaster)
                {
                    Shape subshape = null;

                    FindShapeByMaster(disconnected[i], shapes, ref subshape);

                    if(subshape != null)
                    {
                        var set = subshape.GetUnitedBlocksRecursively();
                        foreach(var b in set)
                        {
                            if (!units.ContainsKey(b))
                            {
                                units.Add(b, subshape.Master);
                            }
                        }
                    }
                }

                Block newOwner = null;

                FindMasterByBlock(disconnected[i], shapes, ref newOwner);

                if (!units.ContainsKey(disconnected[i]))
                {
                    if(newOwner != null)
                    {
                        // A block keeps its owner only when the owner is leaving too. A block
                        // owned by M maps to M when M is already a key, and to null when M stays
                        // behind.
                        units.Add(disconnected[i], units.ContainsKey(newOwner) ? newOwner : null );
                    }
                    else
                    {
                        units.Add(disconnected[i], null);
                    }
                }
                else if(newOwner != null)
                {
                    // An existing entry is reset to null when its owner is not leaving; when the
                    // owner leaves too, the earlier value stays.
                    if(!units.ContainsKey(newOwner))
                    {
                        units[disconnected[i]] = null;
                    }
                } else
                {
                    units[disconnected[i]] = null;
                }
            }
        }
        while (units.Count != n);

        return units;
    }

    /// <summary>
    /// A known block's whole shape is moved under the master as a subshape. A loose block becomes a
    /// direct child, and a block already in the master's shape stays where it is. The master gets a
    /// new top-level shape if it has none.
    /// </summary>
    private Dictionary<Block, Block> Connect_Internal(Block master, Block block)
    {
        Shape masterShape = null;
        Shape blockShape = null;

        for (int i = 0; i < shapes.Count; i++)
        {
            if (master == shapes[i].Master)
            {
                masterShape = shapes[i];
                break;
            }
        }

        if (masterShape == null)
        {
            masterShape = new Shape(master);

            shapes.Add(masterShape);
        }

        // Already in this group: nothing moves, and the map holds just this block.
        if (masterShape.UnitedBlocks.Contains(block))
        {
            return new Dictionary<Block, Block>() { { block, master } };
        }

        // The block matches either as a root master or inside a root's UnitedBlocks, so connecting
        // any block of a group moves its whole root tree.
        for (int i = 0; i < shapes.Count; i++)
        {
            if (block == shapes[i].Master)
            {
                blockShape = shapes[i];
                break;
            } else if(shapes[i].UnitedBlocks.Contains(block))
            {
                blockShape = shapes[i];
                break;
            }
        }

        if (blockShape != null)
        {
            // The tree leaves the top-level list before it is nested, so only one root reaches it.
            shapes.Remove(blockShape);
            masterShape.Subshapes.Add(blockShape);
            masterShape.UnitedBlocks.UnionWith(blockShape.UnitedBlocks);

            // Every block of the moved tree maps to the new master for the visualization.
            return blockShape.UnitedBlocks.ToDictionary(b => b, b => master);
        }
        else
        {
            masterShape.UnitedBlocks.Add(block);
            masterShape.Children.Add(block);

            return new Dictionary<Block, Block>()
            {
                { block, master }
            };
        }
    }

    /// <summary>
    /// Detaches disconnectableBlock from fromShape and records each affected block in all;
    /// fromShape's own master is left in place. The first loop drops leaving blocks from Children
    /// and marks them null. The second lifts split-off nested trees to the top level and then
    /// overwrites their blocks' entries with that tree's master, so the loop order decides the
    /// final values.
    /// </summary>
    private void Disconnect_Internal(Block disconnectableBlock, Shape fromShape, Dictionary<Block, Block> all)
    {
        if (disconnectableBlock == fromShape.Master) return;

        var disconnectedList = GetAllDisconnectedBlocks(disconnectableBlock, fromShape);

        foreach (var key in disconnectedList.Keys)
        {
            if(!all.ContainsKey(key))
            {
                // Add keeps the value from the first call that recorded a block; later changes
                // come only from the assignments below.
                all.Add(key, disconnectedList[key]);
            }

            if(fromShape.Children.Remove(key))
            {
                all[key] = null;
            }
            // A block left on its own also leaves the nested subshape that held it.
            else if (disconnectedList[key] == null)
            {
                fromShape.GetSubshapesRecursively(false).ForEach(s => s.Children.Remove(key));
                all[key] = null;
            }
        }

        foreach (var block in disconnectedList.Keys)
        {
            if (block.IsMaster)
            {
                var disconnectedShape = fromShape.Subshapes.Find(s => s.Master == block);
                if (disconnectedShape != null)
                {
                    // A direct subshape whose master leaves becomes a top-level tree of its own.
                    shapes.Add(disconnectedShape);
                    fromShape.Subshapes.Remove(disconnectedShape);

                    var sub = disconnectedShape.GetUnitedBlocksRecursively();
                    // A later lookup finds these blocks in the split-off shape, not in this one.
                    fromShape.UnitedBlocks.ExceptWith(sub);

                    foreach (var b in sub)
                    {
                        if(all.ContainsKey(b))
                        {
                            all[b] = disconnectedShape.Master;
                        }
                    }

                    // When the block being detached lies inside the split-off tree, it is detached
                    // from that tree too, so it ends up alone rather than staying with that tree's
                    // master.
                    if (sub.Contains(disconnectableBlock))
                    {
                        Disconnect_Internal(disconnectableBlock, disconnectedShape, all);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors Disconnect_Internal but only fills all, with no change to Children, Subshapes,
    /// UnitedBlocks or the top-level list, so a disconnection's map can be computed without
    /// applying it. Since nothing is lifted out, the recursive call reads the subshape where it is
    /// still nested.
    /// </summary>
    private void DisconnectWithoutModifies(Block disconnectableBlock, Shape fromShape, Dictionary<Block, Block> all)
    {
        if (disconnectableBlock == fromShape.Master) return;

        var disconnectedList = GetAllDisconnectedBlocks(disconnectableBlock, fromShape);

        foreach (var key in disconnectedList.Keys)
        {

            if (!all.ContainsKey(key))
            {
                all.Add(key, disconnectedList[key]);
            }

            if (fromShape.Children.Contains(key))
            {
                all[key] = null;
            }
        }

        foreach (var block in disconnectedList.Keys)
        {
            if (block.IsMaster)
            {
                var disconnectedShape = fromShape.Subshapes.Find(s => s.Master == block);
                if (disconnectedShape != null)
                {
                    var sub = disconnectedShape.GetUnitedBlocksRecursively();

                    foreach (var b in sub)
                    {
                        if (all.ContainsKey(b))
                        {
                            all[b] = disconnectedShape.Master;
                        }
                    }

                    if (sub.Contains(disconnectableBlock))
                    {
                        DisconnectWithoutModifies(disconnectableBlock, disconnectedShape, all);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the current batch and starts one timed animation per block toward its mapped
    /// master; Connecting_OnComplete raises OnConnectionComplete once all have finished.
    /// </summary>
    public void StartConnecting(Dictionary<Block, Block> all)
    {
        visualizers = new List<ConnectionVisualizer>();

        foreach (var block in all.Keys)
        {
            visualizers.Add(block.Components.ConnectionVisualizer);
            block.Components.ConnectionVisualizer.OnComplete += Connecting_OnComplete;
            block.Components.ConnectionVisualizer.StartVisualize(all[block], true, Constants.CONNECTING_BLOCK_DURATION);
        }
    }

    public void StartDisconnecting(Dictionary<Block, Block> all)
    {
        visualizers = new List<ConnectionVisualizer>();

        foreach (var block in all.Keys)
        {
            var master = all[block];
            block.Components.ConnectionVisualizer.OnComplete += Disconnecting_OnComplete;
            visualizers.Add(block.Components.ConnectionVisualizer);
            // A block left alone has no master to animate toward, so it animates to its first
            // Painter's Samples instead.
            if (master != null)
                block.Components.ConnectionVisualizer.StartVisualize(master, true, Constants.CONNECTING_BLOCK_DURATION);
            else
                block.Components.ConnectionVisualizer.StartVisualize(block.Components.Painter[0].Samples, Constants.CONNECTING_BLOCK_DURATION);
        }

        // An empty map has no visualizer to report, so it completes at once.
        if (all.Count == 0) OnDisconnectionComplete?.Invoke(this);
    }

    /// <summary>
    /// Unsubscribes first so a later run of the same visualizer does not reach this handler again;
    /// the event fires when the last visualizer is removed.
    /// </summary>
    private void Connecting_OnComplete(ConnectionVisualizer sender)
    {
        sender.OnComplete -= Connecting_OnComplete;
        visualizers.Remove(sender);

        if (visualizers.Count == 0)
        {
            OnConnectionComplete?.Invoke(this);
        }
    }

    private void Disconnecting_OnComplete(ConnectionVisualizer sender)
    {
        sender.OnComplete -= Disconnecting_OnComplete;
        visualizers.Remove(sender);

        if (visualizers.Count == 0)
        {
            OnDisconnectionComplete?.Invoke(this);
        }
    }

    /// <summary>
    /// Builds a connection map without changing trees, using the same lookup as Connect_Internal: a
    /// block in a root tree brings every block of that root's UnitedBlocks, each mapped to master,
    /// and a loose block maps alone.
    /// </summary>
    public Dictionary<Block, Block> GetConnectableBlocks(Block block, Block master)
    {
        var connectable = new Dictionary<Block, Block>();

        Shape blockShape = null;

        for (int i = 0; i < shapes.Count; i++)
        {
            if (block == shapes[i].Master)
            {
                blockShape = shapes[i];
                break;
            }
            else if(shapes[i].UnitedBlocks.Contains(block))
            {
                blockShape = shapes[i];
                break;
            }
        }

        if (blockShape != null)
        {
            foreach (var b in blockShape.UnitedBlocks)
            {
                connectable.Add(b, master);
            }
        }
        else
        {
            connectable.Add(block, master);
        }

        return connectable;
    }

    /// <summary>
    /// Previews Disconnect for one block by running DisconnectWithoutModifies on the root tree that
    /// FindShapeByBlock returns.
    /// </summary>
    public Dictionary<Block, Block> GetDisconnectableBlocks(Block block)
    {
        var all = new Dictionary<Block, Block>();

        var shape = FindShapeByBlock(block);

        DisconnectWithoutModifies(block, shape, all);

        return all;
    }

    /// <summary>
    /// The trees change first, the block links are rebuilt from them, and only then does the
    /// visualization start, so completion handlers see the new links.
    /// </summary>
    public void Connect(Block master, Block block, VisualizationType visType)
    {
        var all = Connect_Internal(master, block);

        RebuildHierarchy();

        switch (visType)
        {
            case VisualizationType.None:
                OnConnectionComplete?.Invoke(this);
                break;
            case VisualizationType.Full:

                StartConnecting(all);

                break;
            case VisualizationType.EndPoint:

                foreach (var item in all.Keys)
                {
                    if (all[item] != null)
                        item.Components.ConnectionVisualizer.Visualize(all[item], true);
                    else
                        item.Components.ConnectionVisualizer.Visualize(item.Components.Painter[0].Samples);
                }

                OnConnectionComplete?.Invoke(this);

                break;
        }
    }

    public void Disconnect(Block block, VisualizationType visType)
    {
        var dict = new Dictionary<Block, Block>();

        var shape = FindShapeByBlock(block);

        Disconnect_Internal(block, shape, dict);

        // Detached blocks are reset before the rebuild, which then restores links for any that
        // still belong to a tree, such as blocks of a split-off subshape.
        MakeFlatHierarchy(dict.Keys);
        RebuildHierarchy();

        switch (visType)
        {
            case VisualizationType.None:
                OnDisconnectionComplete?.Invoke(this);
                break;
            case VisualizationType.Full:
                StartDisconnecting(dict);
                break;
            case VisualizationType.EndPoint:
                foreach (var item in dict.Keys)
                {
                    if (dict[item] != null)
                        item.Components.ConnectionVisualizer.Visualize(dict[item], false);
                    else
                        item.Components.ConnectionVisualizer.Visualize(item.Components.Painter[0].Samples);
                }

                OnDisconnectionComplete?.Invoke(this);

                break;
        }
    }

    /// <summary>
    /// Each block is taken from the top-level shape that holds it at its turn, which may be one that
    /// an earlier block of the list split off.
    /// </summary>
    public void Disconnect(List<Block> blocks, VisualizationType visType)
    {
        var dict = new Dictionary<Block, Block>();

        for (int i = 0; i < blocks.Count; i++)
        {
            // All calls share one map, so every block of the list is visualized in a single batch.
            Disconnect_Internal(blocks[i], FindShapeByBlock(blocks[i]), dict);
        }

        MakeFlatHierarchy(dict.Keys);
        RebuildHierarchy();

        switch (visType)
        {
            case VisualizationType.None:
                OnDisconnectionComplete?.Invoke(this);
                break;
            case VisualizationType.Full:
                StartDisconnecting(dict);
                break;
            case VisualizationType.EndPoint:
                foreach (var item in dict.Keys)
                {
                    if (dict[item] != null)
                        item.Components.ConnectionVisualizer.Visualize(dict[item], false);
                    else
                        item.Components.ConnectionVisualizer.Visualize(item.Components.Painter[0].Samples);
                }

                OnDisconnectionComplete?.Invoke(this);

                break;
        }
    }

    /// <summary>
    /// Checks only top-level trees; their UnitedBlocks include nested blocks, so the root of a
    /// grouped block is returned, and null when no tree holds it.
    /// </summary>
    public Shape FindShapeByBlock(Block block)
    {
        for (int i = 0; i < shapes.Count; i++)
        {
            if (shapes[i].UnitedBlocks.Contains(block))
            {
                return shapes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Resets all grouping to a single tree led by the Player found in the scene; shapes is created
    /// here, so this must run before any other call.
    /// </summary>
    public void Setup()
    {
        shapes = new List<Shape>
        {
            new Shape(FindObjectOfType<Player>())
        };
    }

    private void Start()
    {

    }
}
