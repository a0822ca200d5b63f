using System;

/// <summary>
/// A cache keyed by integer position index, built from quads.
/// </summary>
public class IndexCache<V> : Cache<Int32, V, Quad>
{
    public IndexCache(Quad[] quads) : base(quads)
    {

    }
}
