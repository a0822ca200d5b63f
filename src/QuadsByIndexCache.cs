/*
 * Groups quads by their own Index, so every quad sharing an Index value is found through one
 * lookup.
 */
using System.Collections.Generic;

public class QuadsByIndexCache : IndexCache<Quad>
{
    public override void Clear(Quad[] quads)
    {
        for (int i = 0; i < quads.Length; i++)
        {
            // Unlike the edge cache, neither method here computes Index. Clear must run while each
            // quad's Index still equals the key it was built under, and empty lists are removed so
            // lookups return null.
            int index = quads[i].Index;
            if (dict.ContainsKey(index))
            {
                dict[index].Remove(quads[i]);

                if (dict[index].Count == 0)
                {
                    dict.Remove(index);
                }
            }
        }
    }

    public override void Build(Quad[] quads)
    {
        for (int i = 0; i < quads.Length; i++)
        {
            if (dict.ContainsKey(quads[i].Index) == false)
            {
                dict.Add(quads[i].Index, new List<Quad>());
            }
            dict[quads[i].Index].Add(quads[i]);
        }
    }

    public QuadsByIndexCache(Quad[] quads) : base(quads)
    {

    }
}
