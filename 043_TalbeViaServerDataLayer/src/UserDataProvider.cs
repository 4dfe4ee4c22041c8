/*
 * Serves user data from the data manager's cache, keyed by user ID. RegisterCacheService hooks
 * LoadUserData into the cache under the "USER" name, so entries can be filled from authentication
 * data. GetUser asks the cache once more when a cached entry is null or invalid, and SetUserData
 * overwrites an entry directly.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils.Cache;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using log4net;
using System.Reflection;
using TalbeVia.Common.Interfaces.Data;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Server.DataLayer
{
	/// <summary>
	/// Получает данные пользователя
	/// </summary>
	public class UserDataProvider : IUserDataProvider
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// The same flag is passed when the service is registered and when entries are set, so all
		/// user entries share one lifetime setting.
		/// </summary>
		const bool longLiving = false;
		private readonly IDataManagerEx _dataManager;

		public UserDataProvider(IDataManagerEx dataManager)
		{
			_dataManager = dataManager;
		}

		public IUserData GetUser(long id)
		{
			IUserData fromCache;
			// A failed first lookup returns null after a warning, without a second attempt.
			if (!_dataManager.Cache.GetItem<IUserData, long>(id, out fromCache))
			{
				Log.WarnFormat("GetUser. Сотрудник с идентификатором {0} не найден.", id);
				return null;
			}

			// Ненадежные кэши списка сотрудников и данных каждого сотрудника
			if (fromCache == null || !fromCache.IsValid)
			{
				// An entry that is present but null or no longer valid is removed and requested
				// once more. The result of that second lookup is returned even when the lookup
				// reports failure.
				_dataManager.Cache.RemoveItem<IUserData, long>(id);
				bool cached = _dataManager.Cache.GetItem<IUserData, long>(id, out fromCache);
				if (!cached)
				{
					Log.WarnFormat("GetUser. Сотрудник с идентификатором {0} не найден. Только что был.", id);
				}
			}
			return fromCache;
		}

		public void SetUserData(IUserData freshData)
		{
			_dataManager.Cache.SetItem(freshData.ID, longLiving, freshData);
		}

		public static void RegisterCacheService(IDataManagerEx dataManager)
		{
			dataManager.Cache.RegisterCacheService<IUserData, long>(
				(x => LoadUserData(x, dataManager)), longLiving, "USER");
		}

		/// <summary>
		/// Returns the loaded data paired with true. An AuthenticationException yields a null
		/// value, still paired with true, while any other exception is logged and rethrown.
		/// </summary>
		private static KeyValuePair<IUserData, bool> LoadUserData(long userId, IDataManagerEx dataManager)
		{
			// Проверять условие неактуальности (IsVerifyUnactual), не имеет смысла, 
			// так как если результат - Unactual это означает только то, что его поля AccountExpireDate 
			// MustChangePasswordDate, LastPasswordChangeDate, NegativeAuthAttemptsCount PasswordAge не будут заполнены
			// однако по факту они не заполняются и не проверяются
			var auth = new Authentication(dataManager);
			try
			{
				var result = auth.RecoverUserData(userId, userId, false);
				return new KeyValuePair<IUserData, bool>(result, true);
			}
			catch (AuthenticationException e)
			{
				Log.WarnFormat("Отсутсвуют данные сотрудника {0}: {1}", userId, e);
				return new KeyValuePair<IUserData, bool>(null, true);
			}
			catch (Exception e)
			{
				Log.ErrorFormat("Ошибка загрузки данных сотрудника {0}: {1}", userId, e);
				throw;
			}
		}
	}
}
