/*
 * Exposes the settings that drive background loading, each read from application settings with a
 * fallback default. Settings fall into three intensity tiers (medium, batch and fast), each with a
 * concurrency count, an initial delay and a delay between tasks, plus refresh, timeout and
 * cache-path values. Most values are read once into static fields when the class is first used.
 * RefreshCacheOnStart and RefreshCacheOnStartDelay are instead read again on every access.
 */
using TalbeVia.CommonTypes.Utils;
using System;
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	public static class BackgroundConfiguration
	{
		public const string CacheFolderName = "BLCache";

		/// <summary>
		/// Static initializers run in textual order, so this field must stay above _fastLoads,
		/// which uses it as its default; placed below, _fastLoads would see 0.
		/// </summary>
		public static readonly int MaxLoads = PreInit.MaxLoads;

		private static readonly TimeSpan _refreshTime = AppSettingsHelper.GetAppSettingsTimeSpan("BackgroundRefreshTime", TimeSpan.FromHours(4));
		private static TimeSpan _jobTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("BackgroundTaskTimeout", TimeSpan.FromMinutes(1));

		private static readonly int _mediumLoads = AppSettingsHelper.GetAppSettingsInt("MediumConcurrentLoads", 1);
		private static readonly TimeSpan _mediumInitialDelay = AppSettingsHelper.GetAppSettingsTimeSpan("MediumInitialDelay", TimeSpan.FromSeconds(5));
		private static readonly TimeSpan _mediumDelayBetweenTasks = AppSettingsHelper.GetAppSettingsTimeSpan("MediumDelayBetweenTasks", TimeSpan.FromSeconds(1));

		/// <summary>
		/// Defaults to one concurrent load per processor, for example 8 on an eight-core machine.
		/// </summary>
		private static readonly int _batchLoads = AppSettingsHelper.GetAppSettingsInt("BatchConcurrentLoads", Environment.ProcessorCount);
		private static readonly TimeSpan _batchInitialDelay = AppSettingsHelper.GetAppSettingsTimeSpan("BatchInitialDelay", TimeSpan.Zero);
		private static readonly TimeSpan _batchDelayBetweenTasks = AppSettingsHelper.GetAppSettingsTimeSpan("BatchDelayBetweenTasks", TimeSpan.Zero);

		/// <summary>
		/// Unless configured, fast loading uses the full MaxLoads ceiling.
		/// </summary>
		private static readonly int _fastLoads = AppSettingsHelper.GetAppSettingsInt("FastConcurrentLoads", MaxLoads);
		private static readonly TimeSpan _fastInitialDelay = AppSettingsHelper.GetAppSettingsTimeSpan("FastInitialDelay", TimeSpan.Zero);
		private static readonly TimeSpan _fastDelayBetweenTasks = AppSettingsHelper.GetAppSettingsTimeSpan("FastDelayBetweenTasks", TimeSpan.Zero);
		
		/// <summary>
		/// A fixed floor that is not read from settings.
		/// </summary>
		private static readonly TimeSpan _minRefreshTime = TimeSpan.FromMilliseconds(100);

		private static readonly TimeSpan _completeListWaitTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("CompleteBackgroundListTimeout", TimeSpan.FromMinutes(1));

		public static TimeSpan RefreshTime { get { return _refreshTime; } }

		public static TimeSpan MinRefreshTime { get { return _minRefreshTime; } }

		public static TimeSpan JobTimeout { get { return _jobTimeout; } }

		public static TimeSpan CompleteListWaitTimeout { get { return _completeListWaitTimeout; } }

		private const string RefreshCacheOnStartKey = "RefreshCacheOnStart";
		/// <summary>
		/// No value is cached in a field; the setting is looked up each time the property is read.
		/// </summary>
		public static bool RefreshCacheOnStart
		{
			get
			{
				return AppSettingsHelper.GetAppSettingsBool(RefreshCacheOnStartKey, true);
			}
		}

		/// <summary>
		/// Only the key name is exposed here; no value is read for it in this class.
		/// </summary>
		public const string BackgroundLoaderType = "BackgroundLoadType";

		private const string RefreshCacheOnStartDelayKey = "RefreshCacheOnStartDelay";
		/// <summary>
		/// Like RefreshCacheOnStart, this is looked up on each read, defaulting to ten minutes.
		/// </summary>
		public static TimeSpan RefreshCacheOnStartDelay { get { return AppSettingsHelper.GetAppSettingsTimeSpan(RefreshCacheOnStartDelayKey, TimeSpan.FromMinutes(10)); } }

		public static int MediumLoads { get { return _mediumLoads; } }

		public static TimeSpan MediumInitialDelay { get { return _mediumInitialDelay; } }

		public static TimeSpan MediumDelayBetweenTasks { get { return _mediumDelayBetweenTasks; } }

		public static int BatchLoads { get { return _batchLoads; } }

		public static TimeSpan BatchInitialDelay { get { return _batchInitialDelay; } }

		public static TimeSpan BatchDelayBetweenTasks { get { return _batchDelayBetweenTasks; } }



		public static int FastLoads { get { return _fastLoads; } }

		public static TimeSpan FastInitialDelay { get { return _fastInitialDelay; } }

		public static TimeSpan FastDelayBetweenTasks { get { return _fastDelayBetweenTasks; } }

		static class PreInit
		{
			/// <summary>
			/// Four loads per processor, capped at 16: 2 processors give 8, while 4 or more give 16
			/// (8 processors would give 32, cut to 16).
			/// </summary>
			public static readonly int MaxLoads = Math.Min(16, Environment.ProcessorCount * 4);
		}
		public static string DefaultCachePath()
		{
			// The cache lives in the BLCache subfolder of the local settings root, which is keyed
			// by product name and application version.
			return Path.Combine(AppSettingsHelper.GetLocalSettingsRootPath(CommonUtils.ProductName, CommonUtils.ApplicationVersion),CacheFolderName);
		}
	}
}
