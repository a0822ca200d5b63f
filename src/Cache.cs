/*
 * Generic multimap from a key to a list of values, filled and emptied by subclass overrides of
 * Build and Clear that take arrays of P.
 */
using System.Collections.Generic;

public class Cache<K, V, P>
{
    protected Dictionary<K, List<V>> dict;

    public List<V> this[K key]
    {
        get
        {
            List<V> result = null;
            // A missing key yields null, not an empty list.
            dict.TryGetValue(key, out result);
            return result;
        }
    }

    public virtual void Build(P[] ps)
    {

    }

    public virtual void Clear(P[] ps)
    {

    }

    public void Update(P[] ps)
    {
        Clear(ps);
        Build(ps);
    }

    public Cache()
    {
        this.dict = new Dictionary<K, List<V>>();
    }

    public Cache(P[] ps)
    {
        // Created before Build, which subclasses override and which runs here before their own
        // constructor bodies.
        this.dict = new Dictionary<K, List<V>>();

        Build(ps);
    }
}
