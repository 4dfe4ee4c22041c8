using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Признак годности закэшированных данных: годен, пока не запрошена перезагрузка
	/// </summary>
	public class LocalCacheItem : ICachedItem
	{
		/// <summary>
		/// Наименьшее время жизни закэшированных данных (настройка MinimalCachedItemLiveTime, по умолчанию минута)
		/// </summary>
		public static readonly TimeSpan MinimalCachedItemLiveTime =
			AppSettingsHelper.GetAppSettingsTimeSpan("MinimalCachedItemLiveTime", TimeSpan.FromMinutes(1));

		private volatile bool _reloadRequested;

		public bool IsValid
		{
			get { return !_reloadRequested; }
		}

		public void RequestReload()
		{
			_reloadRequested = true;
		}
	}
}
