using System;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Client.Core;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects
{
	public partial class ObjectManager
	{
		/// <summary>
		/// Вход клиента: соединение с сервером приложений через источник данных текущего контекста,
		/// аутентификация, синхронизация репозитория и загрузка текущего пользователя.
		/// Ошибка показывается через logger, тогда результат false.
		/// </summary>
		public static bool SetupUser(ConnectionData data, IAuthenticationLogger logger, Action importAction)
		{
			ISessionContext context = SessionContext.CurrentContext;
			IDataManager dataSource = context.DataSource;
			try
			{
				dataSource.NewConnection(data.Server.DiscoveryEndpoint.Endpoint.ToString());
				dataSource.Authenticate(data.User);
				dataSource.SynchronizeRepository(context.RepositoryManager);
				var manager = (ObjectManager)Instance;
				if (!manager.Initialized)
					manager.ImportEntityTypes();
				manager.LoadCurrentUser();
			}
			catch (LicenceException ex)
			{
				log.Warn("SetupUser. Ошибка при проверке лицензии пользователя", ex);
				logger.ShowWarningOK("captionAutorizationError", "wrnLicenceAbsent");
				return false;
			}
			catch (Exception ex)
			{
				log.Error("SetupUser. Ошибка входа в систему", ex);
				logger.ShowException(ex);
				return false;
			}
			if (importAction != null)
				importAction();
			return true;
		}

		/// <summary>
		/// Вход в режиме замещения: повторная аутентификация от имени замещаемого пользователя
		/// и загрузка его как текущего. Ошибка показывается через logger, тогда результат false.
		/// </summary>
		public bool SetupDeputyUser(long userId, IAuthenticationLogger logger)
		{
			try
			{
				IDataManager dataSource = SessionContext.CurrentContext.DataSource;
				AuthenticationData user = dataSource.GetConnectionData().Clone().User;
				user.DelegatingUserID = userId;
				dataSource.Authenticate(user);
				LoadCurrentUser();
				return true;
			}
			catch (Exception ex)
			{
				log.Error("SetupDeputyUser. Ошибка входа в режиме замещения", ex);
				logger.ShowException(ex);
				return false;
			}
		}

		/// <summary>
		/// Закрывает при выходе из программы контекст текущего потока и соединения с сервером.
		/// </summary>
		public static void CloseAll()
		{
			try
			{
				SessionContext.CurrentContext.Dispose();
			}
			catch (Exception ex)
			{
				log.Warn("CloseAll. Ошибка при закрытии контекста", ex);
			}
			ServerPool.CloseAll();
		}

		/// <summary>
		/// Присоединяет слой бизнес-объектов к соединению, которое программа (дизайнер, конвертер
		/// карточек) уже открыла: контекст сеанса берёт её источник данных и репозиторий, затем
		/// загружается текущий пользователь. Ошибки передаются вызывающему.
		/// </summary>
		public static void Attach(IAuthenticationLogger logger, IDataManager dataManager, IClientRepositoryManager repositoryManager)
		{
			var context = (BusinessLayerContext)SessionContext.CurrentContext;
			context.RepositoryManager = repositoryManager;
			context.DataSource = dataManager;
			context.ObjectManager = new ObjectManager(repositoryManager, dataManager.SyncronizationContext);
			var manager = (ObjectManager)Instance;
			if (!manager.Initialized)
				manager.ImportEntityTypes();
			manager.LoadCurrentUser();
		}

		private void LoadCurrentUser()
		{
			var user = new CurrentUser();
			user.InitialLoad(GroupAttributes.Full);
			lock (_sync)
				_currentUser = user;
		}
	}
}
