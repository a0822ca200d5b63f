/*
 * Re-indexes moved blocks. Setup wires this to every update requester, and each request then
 * detaches all blocks from their parents, rebuilds the shared quad and edge index caches for
 * blocks marked Changed, and raises OnUpdated.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class BlocksUpdater : MonoBehaviour
{
    [SerializeField]
    private CacheManager cacheManager;

    private List<Block> blocks;

    public event Action OnUpdated;

    public void UpdateBlocks()
    {
        // Requires Setup to have run, or blocks is null, and CacheManager.Setup to have built the
        // index caches.
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].transform.SetParent(null);
            if (blocks[i].Changed)
            {
                // Entries are removed before UpdateBlock so they are found under the indices
                // stored at the last build, and then re-added under the new ones.
                cacheManager.QuadsByIndex.Clear(blocks[i].Quads);
                cacheManager.EdgesByIndex.Clear(blocks[i].Quads);
                blocks[i].UpdateBlock();
                cacheManager.QuadsByIndex.Build(blocks[i].Quads);
                cacheManager.EdgesByIndex.Build(blocks[i].Quads);
            }
        }

        if (OnUpdated != null)
        {
            OnUpdated();
        }
    }

    public void Setup()
    {
        blocks = FindObjectsOfType<Block>().ToList();

        FindObjectsOfType<MonoBehaviour>()
            .OfType<IBlocksUpdateRequester>()
            .ToList()
            .ForEach(bup => bup.OnSendRequest += sender => UpdateBlocks());
    }

    private void Start()
    {

    }
}
