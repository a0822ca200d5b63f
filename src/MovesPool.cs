/*
 * Shows highlight tiles over the quads reachable by a list of moves, using a fixed pool of child
 * Renderers gathered in Start. Show hides every tile, then places one tile per distinct quad in
 * first-seen order. Save snapshots each tile's enabled flag and can also hide them, and Restore
 * applies that snapshot. Show discards any snapshot, so a Restore after it does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MovesPool : MonoBehaviour
{
    [SerializeField]
    private Transform tilesContainer;

    private List<Renderer> tiles;
    private Dictionary<Renderer, bool> stateStorage;

    public void Show(List<Move> moves)
    {
        Hide();
        stateStorage = null;
        HashSet<Quad> quads = new HashSet<Quad>();
        for (int p = 0; p < moves.Count; p++)
        {
            for (int q = 0; q < moves[p].Quads.Count; q++)
            {
                Quad quad = moves[p].Quads[q];
                if (!quads.Contains(quad))
                {
                    // quads.Count equals the number of tiles used so far, so it picks the next
                    // free tile before the quad is recorded.
                    tiles[quads.Count].enabled = true;
                    tiles[quads.Count].transform.rotation = quad.transform.rotation;
                    // The tile takes the quad's rotation and sits a small offset out along the
                    // quad's normal.
                    tiles[quads.Count].transform.position = quad.transform.position + quad.Plane.normal * Constants.MOVE_TILE_OFFSET;
                    quads.Add(quad);
                }
            }
        }
    }

    public void Hide()
    {
        for (int t = 0; t < tiles.Count; t++)
        {
            tiles[t].enabled = false;
        }
    }

    public void Save(bool hide = false)
    {
        stateStorage = new Dictionary<Renderer, bool>();
        for (int i = 0; i < tiles.Count; i++)
        {
            stateStorage.Add(tiles[i], tiles[i].enabled);
        }
        if (hide)
        {
            Hide();
        }
    }

    public void Restore()
    {
        if (stateStorage != null)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                tiles[i].enabled = stateStorage[tiles[i]];
            }
        }
    }

    private void Start()
    {
        tiles = tilesContainer.GetComponentsInChildren<Renderer>().ToList();
    }
}
