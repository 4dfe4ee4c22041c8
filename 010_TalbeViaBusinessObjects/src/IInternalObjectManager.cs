using System;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Internal extension of the object manager that holds the session setup steps: repository,
    /// background loader, user and security context.
    /// </summary>
    internal interface IInternalObjectManager : IObjectManagerEx
    {
        IClientRepositoryManager RepositoryManager { get; set; }

        IBackgroundLoader BackgroundLoader { get; set; }

        /// <summary>
        /// Takes the synchronization context that the manager's later work runs against.
        /// </summary>
        void InitState(ISynchronizationContext syncronizationContext);
        void SetCurrentUser(IAuthenticationLogger logger);
        // Производит аутентификацию пользователя на сервере, получает информацию о пользователе, подключившемуся к системе.
        // Данная информация сохраняется в БД и в файле репликации, который передается на сервер.
        // Результатом работы метода является признак, изменилась ли конфигурация системы.
        bool SetupUser(ConnectionData connectionData, IAuthenticationLogger authenticationLogger, bool updateRepository, Interfaces.Data.IDataManager dataSource, bool isDeputyMode, Action afterImportAction);
        /// <summary>
        /// Sets up the security context for the user chosen by SetupUser.
        /// </summary>
        void SetupSecurityContext();
        void ChangeUserPassword(ChangePasswordData data);
    }
}
