/*
 * Wraps one process-wide MemoryCache keyed by strings, mainly as a get-or-compute helper.
 * GetFromCacheOr returns the cached value or calls the supplier, storing the result unless a
 * filter rejects it, with sliding or absolute expiry in seconds. Null values are never stored, so
 * a supplier returning null is called again on every lookup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using QuavoNia.Core.Dates;
using QuavoNia.Core.Lists;

namespace QuavoNia.Core.Tools
{
	public static class MemoryCacheFunctions
	{
		private static readonly MemoryCache MemoryCache = 
			new MemoryCache("radius-cache");
		
		public static object GetFromCacheOr(
			this string keyName, Func<object> onNotInCache,
			Func<object, bool> fnMustAddToCache = null, int expirySeconds = 3600, CacheExpiryPolicy cacheExpiryPolicy = CacheExpiryPolicy.Sliding)
		{
			// One fetch, so an entry expiring in between a check and the read cannot fail it.
			if (GetValueFromCache(keyName) is CacheItem cacheItem)
				return cacheItem.Value;
			
			// Two callers missing at once both run the supplier, and the later Set overwrites the
			// earlier value.
			var value = onNotInCache();
			if (fnMustAddToCache == null || fnMustAddToCache(value))
				AddToCache(keyName, value, expirySeconds, cacheExpiryPolicy);
			return value;
		}

		public static T GetFromCacheOr<T>(
			this string keyName, Func<object> onNotInCache,
			Func<object, bool> fnMustAddToCache = null, int expirySeconds = 3600, CacheExpiryPolicy cacheExpiryPolicy = CacheExpiryPolicy.Sliding)
		{
			var obj = keyName.GetFromCacheOr(onNotInCache, fnMustAddToCache, expirySeconds, cacheExpiryPolicy);
			// A null result gives default(T); a value of another type throws InvalidCastException.
			return obj == null ? default(T) : (T) obj;
		}
		
		public static void RemoveFromCache(this string keyName)
		{
			MemoryCache.Remove(keyName);
		}
		
		public static void UpdateCache(this string keyName, object value)
		{
			// Keys not already cached are ignored, so this never creates an entry.
			var memoryCacheItem = MemoryCache.GetCacheItem(keyName);
			// Replaces the stored value of an existing entry, which gets the default policy again.
			if (memoryCacheItem != null)
				keyName.AddToCache(value, 3600, CacheExpiryPolicy.Sliding);
		}

		public static void ClearCache(this string keyName)
		{
			var keys = new List<string>();
			
			// Keys are gathered first, then removed, so the cache is not changed while it is being
			// enumerated.
			MemoryCache.Iter<KeyValuePair<string, object>>(cacheItem => { keys.Add(cacheItem.Key); });
			
			keys.Iter<string>(RemoveFromCache);
		}


		private static object GetValueFromCache(this string keyName) =>
			MemoryCache.GetCacheItem(keyName);

		private static void AddToCache(this string keyName, object value, int expirySeconds, CacheExpiryPolicy cacheExpiryPolicy)
		{
			if (value == null)
				return;

			MemoryCache.Set(keyName, value, GetCacheItemPolicy(expirySeconds, cacheExpiryPolicy));
		}

		private static CacheItemPolicy GetCacheItemPolicy(int expirySeconds, CacheExpiryPolicy cacheExpiryPolicy)
		{
			var cachePolicy = new CacheItemPolicy();
			switch (cacheExpiryPolicy)
			{
				case CacheExpiryPolicy.Sliding:
					cachePolicy.SlidingExpiration = TimeSpan.FromSeconds(expirySeconds);
					break;
				case CacheExpiryPolicy.Absolute:
					// Absolute expiry counts from now, e.g. 3600 ends one hour after adding;
					// sliding expiry restarts on each read.
					cachePolicy.AbsoluteExpiration = new DateTimeOffset(ClockFunctions.NowLocal().AddSeconds(expirySeconds));
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(cacheExpiryPolicy), cacheExpiryPolicy, null);
			}

			return cachePolicy;
		}
	}
}
