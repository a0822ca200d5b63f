/*
 * Holds the blocks attached to this object's block, exposed as IList<Block>. The backing list is
 * created in Start by Clear, so members used before Start find it null. Clear never empties the
 * list; it resets it to hold only the owning block, which Master then returns as item 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Blocks : BaseBlockComponent, IList<Block>
{
    #region Private Fields

    private List<Block> list;

    #endregion

    #region Properties

    public Block Master
    {
        // Insert at 0 or RemoveAt(0) changes which block counts as master.
        get { return list[0]; }
    }

    public bool AnyRotating
    {
        // Checks each listed block's Rotator; one rotating block is enough.
        get { return list.Any(b => b.Components.Rotator.Rotating); }
    }


    #endregion

    #region IList implementation

    public int Count
    {
        get
        {
            return list.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    public Block this[int index]
    {
        get
        {
            return list[index];
        }
        set
        {
            list[index] = value;
        }
    }

    public void Add(Block block)
    {
        list.Add(block);
    }

    public void Clear()
    {
        list = new List<Block>() { Components.Block };
    }

    public int IndexOf(Block item)
    {
        return list.IndexOf(item);
    }

    public void Insert(int index, Block item)
    {
        list.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        list.RemoveAt(index);
    }

    public bool Contains(Block item)
    {
        return list.Contains(item);
    }

    public void CopyTo(Block[] array, int arrayIndex)
    {
        list.CopyTo(array, arrayIndex);
    }

    public bool Remove(Block item)
    {
        return list.Remove(item);
    }

    public IEnumerator<Block> GetEnumerator()
    {
        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion


    #region Public Methods

    public Block GetBlockByIndex(int index)
    {
        // A linear search that returns the first block whose Index matches, or null when none
        // does.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Index == index)
            {
                return list[i];
            }
        }

        return null;
    }

    #endregion

    #region Unity Methods

    protected override void Start()
    {
        Clear();
    }


    #endregion
}
