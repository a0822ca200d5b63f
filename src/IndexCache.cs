/// <summary>
/// Cache keyed by int and built from Quad arrays; it adds no behaviour of its own.
/// </summary>
public class IndexCache<V> : Cache<int, V, Quad>
{
    public IndexCache(Quad[] quads) : base(quads)
    {

    }
}
