using System.ServiceModel;

namespace TalbeVia.Reporting.Common
{
    /// <summary>
    /// Контракт инициализации сервера печати.
    /// </summary>
    [ServiceContract]
    public interface IElbeRenInit
    {
        /// <summary>
        /// Проверяет факт инициализации сервера печати.
        /// </summary>
        [OperationContract]
        bool IsInitialized();

        /// <summary>
        /// Инициализирует сервер печати.
        /// </summary>
        [OperationContract]
        void Initialize(InitInfo info);
    }
}
