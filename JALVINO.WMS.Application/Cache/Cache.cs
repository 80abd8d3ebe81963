/*
 * Puts ICache over the single HttpRuntime.Cache of the application domain, so every instance of
 * this class shares the same entries. Each Add and Insert overload sets at most one expiration and
 * passes the matching "No…Expiration" constant for the other, because the framework cache refuses
 * an entry that has both.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace JALVINO.WMS.Application.Cache
{
    /// <summary>
    /// ICache on the framework's HttpRuntime.Cache. Add keeps an existing entry and returns it;
    /// Insert replaces it.
    /// </summary>
    public class Cache : ICache
    {
        /// <summary>
        /// HttpRuntime.Cache is a single object per application domain, so this field is never
        /// private state of one instance.
        /// </summary>
        private readonly System.Web.Caching.Cache _cache = HttpRuntime.Cache;

        public object this[string key]
        {
            get { return _cache[key]; }
            // The setter replaces any existing entry and sets no expiration, as Insert(key, value)
            // does.
            set { _cache[key] = value; }
        }

        public int Count
        {
            get { return _cache.Count; }
        }

        public object Add(string key, object value)
        {
            // With no expiration, the entry stays until it is removed or the cache evicts it under
            // memory pressure.
            return Add(key, value, System.Web.Caching.Cache.NoAbsoluteExpiration);
        }

        public object Add(string key, object value, DateTime absoluteExpiration)
        {
            // Returns null when the key was free and the value was stored.
            return _cache.Add(key, value, null, absoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
        }

        public object Add(string key, object value, TimeSpan slidingExpiration)
        {
            // Each read of the entry pushes its expiry later by slidingExpiration.
            return _cache.Add(key, value, null, System.Web.Caching.Cache.NoAbsoluteExpiration, slidingExpiration, CacheItemPriority.Normal, null);
        }

        public object Get(string key)
        {
            return _cache.Get(key);
        }

        public void Insert(string key, object value)
        {
            _cache.Insert(key, value);
        }

        public void Insert(string key, object value, DateTime absoluteExpiration)
        {
            _cache.Insert(key, value, null, absoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration);
        }

        public void Insert(string key, object value, TimeSpan slidingExpiration)
        {
            _cache.Insert(key, value, null, System.Web.Caching.Cache.NoAbsoluteExpiration, slidingExpiration);
        }

        public object Remove(string key)
        {
            // Returns the value that was removed, or null when the key was absent.
            return _cache.Remove(key);
        }
    }
}
