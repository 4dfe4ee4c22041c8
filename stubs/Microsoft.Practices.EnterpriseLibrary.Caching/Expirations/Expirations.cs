// Stand-in for Microsoft.Practices.EnterpriseLibrary.Caching.Expirations: absolute and sliding time expirations.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
	/// <summary>
	/// Expires at a fixed time, counted from its creation.
	/// </summary>
	[Serializable]
	public class AbsoluteTime : ICacheItemExpiration
	{
		private readonly DateTime _expiresUtc;

		public AbsoluteTime(TimeSpan timeFromNow)
		{
			_expiresUtc = DateTime.UtcNow + timeFromNow;
		}

		public bool HasExpired()
		{
			return DateTime.UtcNow >= _expiresUtc;
		}

		public void Notify()
		{
		}
	}

	/// <summary>
	/// Expires when the item has not been read for the given time.
	/// </summary>
	[Serializable]
	public class SlidingTime : ICacheItemExpiration
	{
		private readonly TimeSpan _expiration;
		private DateTime _lastUsedUtc = DateTime.UtcNow;

		public SlidingTime(TimeSpan slidingExpiration)
		{
			_expiration = slidingExpiration;
		}

		public bool HasExpired()
		{
			return DateTime.UtcNow - _lastUsedUtc >= _expiration;
		}

		public void Notify()
		{
			_lastUsedUtc = DateTime.UtcNow;
		}
	}
}
