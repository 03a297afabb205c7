/*
 * Memoizes an abstract per-key loader: the first Get for a key calls load and stores the result,
 * and later calls return the stored value.
 */
using System.Collections.Generic;

public abstract class CachedLoader<K, V> {
    private Dictionary<K, V> cache = new Dictionary<K,V>();

    protected abstract V load(K key);

    public V Get(K key) {
        V value;
        if (cache.TryGetValue(key, out value)) {
            return value;
        }

        value = load(key);
        // A null result is cached too, so load is not called again for that key.
        cache[key] = value;
        return value;
    }
}
