/*
 * Declares a string-keyed object cache whose Add and Insert overloads store values with no,
 * absolute or sliding expiration, while Get, Remove, the indexer and Count read or drop entries.
 */
using System;

namespace JALVINO.WMS.Application.Cache
{
    public interface ICache
    {
        object this[string key] { get; set; }
        int Count { get; }
        object Add(string key, object value);
        object Add(string key, object value, DateTime absoluteExpiration);
        object Add(string key, object value, TimeSpan slidingExpiration);
        object Get(string key);
        void Insert(string key, object value);
        void Insert(string key, object value, DateTime absoluteExpiration);
        void Insert(string key, object value, TimeSpan slidingExpiration);
        object Remove(string key);
    }
}
