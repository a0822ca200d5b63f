/*
 * Groups every edge of the given quads by an index computed from the edge's Middle, so edges from
 * different quads that meet at the same spot share one list.
 */
using System.Collections.Generic;

public class EdgesByIndexCache : IndexCache<Edge>
{
    public override void Clear(Quad[] quads)
    {
        for (int i = 0; i < quads.Length; i++)
        {
            for (int j = 0; j < quads[i].Edges.Length; j++)
            {
                Edge edge = quads[i].Edges[j];
                // Clear relies on the Index written by the last Build, so it still finds an edge
                // after its quad has moved. Empty lists are dropped so that lookups return null.
                if (dict.ContainsKey(edge.Index))
                {
                    dict[edge.Index].Remove(edge);

                    if (dict[edge.Index].Count == 0)
                    {
                        dict.Remove(edge.Index);
                    }
                }
            }
        }
    }

    public override void Build(Quad[] quads)
    {
        for (int i = 0; i < quads.Length; i++)
        {
            for (int j = 0; j < quads[i].Edges.Length; j++)
            {
                Edge edge = quads[i].Edges[j];
                // Index is recomputed here, which overwrites the stored value that Clear uses.
                edge.Index = edge.Middle.GetIndex();

                if (dict.ContainsKey(edge.Index) == false)
                {
                    dict.Add(edge.Index, new List<Edge>());
                }
                dict[edge.Index].Add(edge);
            }
        }
    }

    public EdgesByIndexCache(Quad[] quads) : base(quads)
    {

    }
}
