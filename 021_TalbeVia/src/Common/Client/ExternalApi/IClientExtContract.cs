using System;
using TalbeVia.Common.Interfaces.Faults;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.CommonTypes;
using System.Collections.Generic;

namespace TalbeVia.Common.Client.ExternalApi
{
    [ServiceContract(Namespace = "TalbeVia.Common.Client.ExternalApi", Name = "IClientExtApi", ConfigurationName = "TalbeVia.Common.Client.ExternalApi.IClientExtApi")]
    public interface IClientExtContract
    {
        /// <returns>идентификатор процесса</returns>
        [OperationContract]
        int GetProcessId();

        /// <returns>версия из AssemblyInfo.cs</returns>
        [OperationContract]
        string GetVersion();

        /// <returns>состояние клиента (см. <see cref="ClientState"/>)</returns>
        [OperationContract]
        int ClientState();
        
        /// <param name="keepConnection">показывает необходимо ли поддерживать сессию с присланным токеном</param>
        [OperationContract]
        void Ping(bool keepConnection);


        /// <summary>
        /// Отображает внутреннее окно для идентификации пользователя в системе
        /// </summary>
        /// <param name="user">Имя пользователя в системе</param>
        /// <param name="pass">Пароль</param>
        /// <param name="server">Сервер для регистрации</param>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        IAsyncResult BeginAuthenticate(string user, string pass, string server, AsyncCallback callback, object state);

        /// <summary>
        /// Finish the asynchrounous call of BeginAuthenticate
        /// </summary>
        /// <returns>Результат аутентификации: True - пользователь аутентифицирован,
        /// False - пользователь отказался от аутентификации</returns>
        bool EndAuthenticate(IAsyncResult ar);


        /// <summary>
        /// Делает окно активным и выводит поверх родителя.
        /// </summary>
        /// <param name="ownerFormHandle">Дескриптор окна-владельца</param>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginActivateWindow(long ownerFormHandle, AsyncCallback callback, object state);

        /// <summary>
        /// Finish the asynchrounous call of BeginActivateWindow
        /// </summary>
        bool EndActivateWindow(IAsyncResult ar);


        /// <summary>
        /// Выбирает элемент(ы) из системного справочника. Список допустимых 
        /// типов системных справочников
        /// </summary>
        /// <param name="ownerFormHandle">Дескриптор окна-владельца</param>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        IAsyncResult BeginSelectVocabulary(long ownerFormHandle, string[] types,
                                                               VocabularySelectionInfo selectionInfo,
                                                               AsyncCallback callback, object state);

        /// <summary>
        /// Завершает вызванный метод <see cref="BeginSelectVocabulary"/>.
        /// </summary>
        /// <param name="ar">Результат асинхронного вызова.</param>
        /// <returns>Список идентификаторов выбранных элементов.</returns>
        VocabularyResult EndSelectVocabulary(IAsyncResult ar);

        /// <summary>
        /// Вызывает диалоговое окно выбора документа, возвращает код выбранного документа
        /// </summary>
        /// <param name="ownerFormHandle">Дескриптор окна-владельца</param>
        /// <param name="selectionInfo">Аргументы вызова</param>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        IAsyncResult BeginSelectDocument(long ownerFormHandle, VocabularySelectionInfo selectionInfo,
                                                           AsyncCallback callback, object state);

        /// <summary>
        /// Завершает вызванный метод <see cref="BeginSelectDocument"/>.
        /// </summary>
        /// <param name="ar">Результат асинхронного вызова.</param>
        /// <returns>Код выбранного документа, null - если документ не выбирался</returns>
        IList<long> EndSelectDocument(IAsyncResult ar);

        /// <summary>
        /// Вызывает диалоговое окно выбора сотрудника, возвращает код выбранного сотрудника
        /// </summary>
        /// <param name="ownerFormHandle">Дескриптор окна-владельца</param>
        /// <param name="selectionInfo">Аргументы вызова</param>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        IAsyncResult BeginSelectUser(long ownerFormHandle, VocabularySelectionInfo selectionInfo,
                                                       AsyncCallback callback, object state);

        /// <summary>
        /// Завершает вызванный метод <see cref="BeginSelectUser"/>.
        /// </summary>
        /// <param name="ar">Результат асинхронного вызова.</param>
        /// <returns>Код выбранного сотрудника, null - если сотрудник не выбирался</returns>
        IList<long> EndSelectUser(IAsyncResult ar);

        /// <summary>
        /// Вызывает диалоговое окно выбора журнала, возвращает код выбранного журнала
        /// </summary>
        /// <param name="ownerFormHandle">Дескриптор окна-владельца</param>
        /// <param name="selectionInfo">Аргументы вызова</param>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(ValidationFault))]
        IAsyncResult BeginSelectJournal(long ownerFormHandle, VocabularySelectionInfo selectionInfo,
                                                          AsyncCallback callback, object state);

        /// <summary>
        /// Завершает вызванный метод <see cref="BeginSelectJournal"/>.
        /// </summary>
        /// <param name="ar">Результат асинхронного вызова.</param>
        /// <returns>Код выбранного журнала, null - если журнал не выбирался</returns>
        IList<long> EndSelectJournal(IAsyncResult ar);

        /// <summary>
        /// Вывести документ по идентификатору
        /// </summary>
        /// <param name="uri">Идентификатор запрос для документа</param>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        IAsyncResult BeginShowObjectByUrlAsync(string uri, AsyncCallback callback, object state);

        /// <param name="ar">Результат асинхронного вызова.</param>
        void EndShowObjectByUrlAsync(IAsyncResult ar);
    }
}
