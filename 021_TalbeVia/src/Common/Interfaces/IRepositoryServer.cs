using System;
using System.Collections.Generic;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.Faults;

namespace TalbeVia.Common.Interfaces {
    /// <summary>
    /// Контракт сервиса репозитория: версии модулей репозитория и их содержимое.
    /// </summary>
    [ServiceContract(Namespace = "http://services.jallevel.ru/talbevia")]
    public interface IRepositoryServer
    {
        /// <returns>версии модулей репозитория по их именам</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        IDictionary<string, Guid> GetRepositoryVersion(Guid sessionGuid);

        /// <returns>модуль репозитория (XML) по имени</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetRepositoryModule(string name, Guid sessionGuid);
    }
}
