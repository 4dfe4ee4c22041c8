/*
 * Holds auto-search settings from two sources. Mode and cache factor are fixed at construction;
 * Default reads them from app settings, with Deny and 2 as defaults. The enabled flag, item limit,
 * minimum text length and start delay are read lazily from Options. Each of their getters calls
 * CheckCache, which reloads all four when its LocalCacheItem sign is missing or invalid. Refresh
 * replaces the shared Default instance.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.AutoSearch
{
	public class AutoSearchConfig
	{
		private static AutoSearchConfig _instance = new AutoSearchConfig();

		private AutoSearchMode _mode;
		private int _сachedItemsFactor;

		private int _maxItems;
		private bool _enabled;
		private LocalCacheItem _cacheSign;
		private int _autoSearchValue;

		private TimeSpan _startDelayTimeout;

		public static AutoSearchConfig Default
		{
			get { return _instance; }
		}

		private AutoSearchConfig()
			: this(AppSettingsHelper.GetAppSettingsEnum("AutoSearchMode", AutoSearchMode.Deny),
				   AppSettingsHelper.GetAppSettingsInt("AutoSearchCacheFactor", 2))
		{ }

		public AutoSearchConfig(AutoSearchMode mode, int сachedItemsFactor)
		{
			_mode = mode;
			// The factor is clamped to at least 1; 0 or -3 becomes 1, and 4 stays 4.
			_сachedItemsFactor = Math.Max(1, сachedItemsFactor);
		}

		public AutoSearchMode Mode
		{
			get { return _mode; }
		}

		public bool SearchEnabled
		{
			get
			{
				CheckCache();

				return _enabled;
			}
		}

		/// <summary>
		/// Максимальное количество возвращаемых данных.
		/// </summary>
		public int MaxItems
		{
			get 
			{
				CheckCache();

				return _maxItems;
			}
		}

		/// <summary>
		/// Минимальная длина строки. При обращении к БД. 
		/// </summary>
		public int MinTextLength
		{
			get
			{
				CheckCache();

				return _autoSearchValue;
			}
		}

		public int СachedItemsFactor
		{
			get { return _сachedItemsFactor; }
		}

		/// <summary>
		/// Задержка перед выполнением запроса к серверу. 
		/// </summary>
		public TimeSpan StartDelayTimeout
		{
			get
			{
				CheckCache();

				return _startDelayTimeout;
			}
		}

		private void CheckCache()
		{
			// The first call has no sign yet, so the values load once before any getter returns.
			if (_cacheSign != null && _cacheSign.IsValid)
				return;

			// One option feeds both MinTextLength and the enabled flag: any positive value enables
			// search, and 0 or below disables it.
			_autoSearchValue = Options.GetValueInt("AutoSearchMode");
			_enabled = _autoSearchValue > 0;

			_maxItems = Options.GetValueInt("AutoSearchRecordCount");

			int delayInterval = Options.GetValueInt("AutoSearchInterval");
			// A non-positive interval falls back to 500 ms; 0 gives a 0.5 s delay, while 250 stays
			// 250 ms.
			if (delayInterval <= 0)
				delayInterval = 500;

			_startDelayTimeout = TimeSpan.FromMilliseconds(delayInterval);

			// The sign is created only after every value is set, marking them current until it
			// turns invalid.
			_cacheSign = new LocalCacheItem();
		}

		/// <summary>
		/// Обновляет кэш параметров системы. 
		/// </summary>
		public static void Refresh()
		{
			// Re-reads mode and factor from app settings and drops the cached option values;
			// callers holding the old instance keep its values.
			_instance = new AutoSearchConfig();
		}
	}
}
