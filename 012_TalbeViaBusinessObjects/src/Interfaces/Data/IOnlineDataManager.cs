using System;
using TalbeVia.Common.Interfaces.Discovery;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    /// <summary>
    /// Менеджер данных, использующий сервер приложений
    /// </summary>
    public interface IOnlineDataManager : IDataManager, IDisposable
    {
        /// <summary>
        /// Возвращает логин из данных токена, если это токен, иначе null
        /// </summary>
        byte[] GetLoginToken();

        /// <summary>
        /// Возвращает адрес сервиса указанного контракта для данного менеджера
        /// </summary>
        /// <param name="contract">тип контракта сервиса</param>
        EndpointMetadata GetServiceAdress(Type contract);
    }
}
