using System;
using System.ServiceModel;
using TalbeVia.Offline.Common.Faults;
using System.Net.Security;

namespace Talbevia.Client.CommonTypes
{    
    /// <summary>
    /// Login returns a session ID. A failure arrives as one of the typed faults listed below, which
    /// clients can catch on their own.
    /// </summary>
    [ServiceContract(Namespace = "http://services.jallevel.ru/talbevia", ProtectionLevel = ProtectionLevel.None)]
    public interface IAsyncAccessAuthorization
    {
        /// <summary>
        /// Сделать вход в систему. Даже если сессия есть - данная процедура должна проверять подключение
        /// к TalbeVia-серверу.
        /// </summary>
        /// <returns>Экс-id сессии</returns>
        [FaultContract(typeof(AASSessionFault))]
        [FaultContract(typeof(AASFromDorvaDorFault))]
        [FaultContract(typeof(AASNotFoundDorvaDorFault))]
        [OperationContract]
        Guid Login();
    }
}
