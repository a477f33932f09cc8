/*
 * Resolves a cache provider from a new service collection and scope on each call, so the tests
 * show what outlives a single provider: a value stored through one instance is seen and removed
 * through others, and past-expiry or blank-key values are not stored at all.
 */
using System;
using Melvimex.Caching;
using Melvimex.Extensions.Caching;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Melvimex.Tests.Foundation
{
	public class CacheTests
	{
		/// <summary>
		/// Every call builds a new container and scope, so anything visible through two results
		/// lives outside any one provider.
		/// </summary>
		private static ICacheProvider NewCache()
		{
			var services = new ServiceCollection();
			services.AddCachingServices();
			return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<ICacheProvider>();
		}

		[Fact]
		public void StoredValueIsSharedAcrossScopesUntilRemoved()
		{
			// A GUID in the key keeps these tests from seeing each other's entries in the shared
			// store.
			var key = "cache-test-" + Guid.NewGuid();
			NewCache().Set(key, "token");

			var other = NewCache();
			Assert.Equal("token", other.Get<string>(key));

			other.Remove<string>(key);
			Assert.Null(NewCache().Get<string>(key));
		}

		[Fact]
		public void PastExpiryAndBlankKeysAreNotStored()
		{
			var cache = NewCache();
			var key = "cache-test-" + Guid.NewGuid();

			// An expiry one minute in the past means Get returns null straight away; a blank key
			// below is not stored either.
			cache.Set(key, "stale", DateTimeOffset.Now.AddMinutes(-1));
			Assert.Null(cache.Get<string>(key));

			cache.Set(key, "fresh", DateTimeOffset.Now.AddMinutes(1));
			Assert.Equal("fresh", cache.Get<string>(key));

			cache.Set(" ", "ignored");
			Assert.Null(cache.Get<string>(" "));
		}
	}
}
