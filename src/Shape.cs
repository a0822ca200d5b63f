/*
 * A node in a tree of connected blocks: Master leads it, Children are the blocks attached directly
 * (the master included from construction), and Subshapes nest further trees. UnitedBlocks is a
 * stored set that ShapeManager refreshes from GetUnitedBlocksRecursively.
 */
using System.Collections.Generic;

public class Shape
{
    public Block Master { get; set; }

    public List<Shape> Subshapes { get; set; }

    public HashSet<Block> Children { get; set; }

    public HashSet<Block> UnitedBlocks { get; set; }

    /// <summary>
    /// Recomputed from Children across the whole tree, never from the stored UnitedBlocks sets.
    /// </summary>
    public HashSet<Block> GetUnitedBlocksRecursively()
    {
        var units = new HashSet<Block>(Children);
        for (int i = 0; i < Subshapes.Count; i++)
        {
            units.UnionWith(Subshapes[i].GetUnitedBlocksRecursively());
        }
        return units;
    }

    /// <summary>
    /// With A holding B and C, and B holding D, includeSelf true gives A, B, D, C, while false
    /// gives B, C, D.
    /// </summary>
    public List<Shape> GetSubshapesRecursively(bool includeSelf)
    {
        var allShapes = includeSelf ? new List<Shape>() : new List<Shape>(Subshapes);

        if (includeSelf)
        {
            allShapes.Add(this);
        }

        for (int i = 0; i < Subshapes.Count; i++)
        {
            allShapes.AddRange(Subshapes[i].GetSubshapesRecursively(includeSelf));
        }

        return allShapes;
    }

    public HashSet<Block> GetMastersRecursively(bool includeSelf)
    {
        var masters = new HashSet<Block>();

        if (includeSelf)
        {
            masters.Add(Master);
        }

        for (int i = 0; i < Subshapes.Count; i++)
        {
            masters.UnionWith(Subshapes[i].GetMastersRecursively(includeSelf));
        }

        return masters;
    }

    public Shape(Block master)
    {
        Master = master;
        Subshapes = new List<Shape>();
        Children = new HashSet<Block>() { master };
        UnitedBlocks = new HashSet<Block>() { master };
    }
}
