/*
 * Groups quads by their exact runtime type in the dict of the base Cache class. A subclass
 * instance is listed under its own type, not its base type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuadsByTypeCache : Cache<Type, Quad, Quad>
{
    public override void Clear(Quad[] quads)
    {
        for (int i = 0; i < quads.Length; i++)
        {
            Type type = quads[i].GetType();

            if (dict.ContainsKey(type))
            {
                dict[type].Remove(quads[i]);

                // An emptied list is removed, so every key present has at least one quad.
                if (dict[type].Count == 0)
                    dict.Remove(type);
            }
        }
    }

    public override void Build(Quad[] quads)
    {
        for (int i = 0; i < quads.Length; i++)
        {
            // Only quads with no parent are grouped.
            if (quads[i].Parent == null)
            {
                Type type = quads[i].GetType();

                if (!dict.ContainsKey(type))
                    dict.Add(type, new List<Quad>());

                dict[type].Add(quads[i]);
            }
        }
    }

    public QuadsByTypeCache(Quad[] quads) : base(quads) { }
}
