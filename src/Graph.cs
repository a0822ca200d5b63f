/*
 * Treats blocks or positions as a graph and finds what is connected. Links come either from each
 * block's Connected chain and Components.Blocks, or from grid neighbours exactly one unit apart
 * (±0.01). GetNodes builds the neighbour lists, DeleteConnectionsWith cuts chosen blocks out, and
 * BFS returns what is still reachable from a start block.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class Graph
{
    /// <summary>
    /// Follows Connected links up to the block that has no parent.
    /// </summary>
    static Block FindMaster(Block startBlock)
    {
        Block block = startBlock;

        while (block.Connected != null)
            block = block.Connected;

        return block;
    }

    static void DFS(Block startBlock, List<Block> allBlocks)
    {
        for (int i = 0; i < startBlock.Components.Blocks.Count; i++)
        {
            Block t = startBlock.Components.Blocks[i];

            if (!allBlocks.Contains(t))
            {
                allBlocks.Add(t);

                DFS(t, allBlocks);
            }
        }
    }

    /// <summary>
    /// Requires start to be a key in nodes. The result always includes start.
    /// </summary>
    static HashSet<Block> BFS(Block start, Dictionary<Block, List<Block>> nodes)
    {
        HashSet<Block> visited = new HashSet<Block>() { start };
        Queue<Block> queue = new Queue<Block>();

        queue.Enqueue(start);

        while (queue.Count != 0)
        {
            Block current = queue.Dequeue();

            visited.Add(current);

            foreach (var block in nodes[current])
                if (!visited.Contains(block))
                    queue.Enqueue(block);
        }

        return visited;
    }

    /// <summary>
    /// Removes the block from every other block's neighbour list but keeps its own list. BFS can
    /// therefore never enter it, unless it is the start block.
    /// </summary>
    static void DeleteConnectionsWith(Block disconnectableBlock, Dictionary<Block, List<Block>> nodes)
    {
        foreach (var block in nodes.Keys)
            if (block != disconnectableBlock)
                nodes[block].Remove(disconnectableBlock);
    }

    /// <summary>
    /// Compares every pair of blocks, so building the lists costs n² distance checks.
    /// </summary>
    static Dictionary<Block, List<Block>> GetNodes(IEnumerable<Block> blocks)
    {
        Dictionary<Block, List<Block>> nodes = new Dictionary<Block, List<Block>>();

        foreach (var block1 in blocks)
        {
            if (!nodes.ContainsKey(block1))
                nodes.Add(block1, new List<Block>());

            foreach (var block2 in blocks)
                if (block1 != block2)
                    if (Utils.Approximately(Vector3.Distance(block1.transform.position,
                        block2.transform.position), 1f))
                        nodes[block1].Add(block2);
        }

        return nodes;
    }

    /// <summary>
    /// Splits positions into groups linked by unit steps; e.g. (0,0,0), (1,0,0), (3,0,0) gives
    /// [(0,0,0), (1,0,0)] and [(3,0,0)]. Grouped positions are removed from the list passed in, and
    /// the working copy is rebuilt from it.
    /// </summary>
    public static List<List<Vector3>> GetSubgraphs(List<Vector3> positions)
    {
        List<List<Vector3>> result = new List<List<Vector3>>();
        List<Vector3> positionsCopy = new List<Vector3>(positions);

        while (positionsCopy.Count != 0)
        {
            List<Vector3> subgraph = new List<Vector3>();

            subgraph.Add(positionsCopy[0]);

            Queue<Vector3> queue = new Queue<Vector3>();
            queue.Enqueue(positionsCopy[0]);

            bool[] visited = new bool[positionsCopy.Count];

            visited[0] = true;

            while (queue.Count != 0)
            {
                Vector3 current = queue.Dequeue();

                for (int i = 0; i < positionsCopy.Count; i++)
                    if (!visited[i] && Utils.Approximately(Vector3.Distance(current, positionsCopy[i]), 1f))
                    {
                        visited[i] = true;
                        subgraph.Add(positionsCopy[i]);
                        queue.Enqueue(positionsCopy[i]);
                    }
            }

            result.Add(subgraph);

            // exclude already visited positions
            for (int i = 0; i < subgraph.Count; i++)
                positions.Remove(subgraph[i]);

            positionsCopy = new List<Vector3>(positions);
        }

        return result;
    }

    /// <summary>
    /// Starts from the chain's root, so any member yields the same list, with the root first.
    /// </summary>
    public static List<Block> GetAllBlocksInGraphByBlock(Block block)
    {
        Block master = FindMaster(block);
        List<Block> allBlocks = new List<Block>() { master };

        DFS(master, allBlocks);

        return allBlocks;
    }

    public static List<Block> GetDisconnectedBlocks(Block disconnectableBlock, Block start, IEnumerable<Block> blocks)
    {
        return GetDisconnectedBlocks(new List<Block>() { disconnectableBlock }, start, blocks);
    }

    /// <summary>
    /// Returns the blocks that can't be reached from start once the given blocks are cut out. The
    /// cut blocks themselves are in the result unless one of them is start.
    /// </summary>
    public static List<Block> GetDisconnectedBlocks(IEnumerable<Block> disconnectableBlocks, Block start, IEnumerable<Block> blocks)
    {
        Dictionary<Block, List<Block>> nodes = GetNodes(blocks);

        foreach (var block in disconnectableBlocks)
            DeleteConnectionsWith(block, nodes);

        HashSet<Block> visitedBlocks = BFS(start, nodes);

        return blocks.Except(visitedBlocks).ToList();
    }

    public static List<Block> GetUnreachableBlocks(Block start, Blocks blocks)
    {
        Dictionary<Block, List<Block>> nodes = GetNodes(blocks);
        HashSet<Block> visitedBlocks = BFS(start, nodes);

        return blocks.Except(visitedBlocks).ToList();
    }
}
