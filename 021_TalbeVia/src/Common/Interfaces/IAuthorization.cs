using System;
using System.ServiceModel;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.Faults;
using System.Security.Cryptography.X509Certificates;

namespace TalbeVia.Common.Interfaces {
    /// <summary>
    /// Контракт для сервиса идентификации сессии.
    /// </summary>
    [ServiceContract(Namespace = "http://services.jallevel.ru/talbevia")]
    public interface IAuthorization
    {
        /// <returns>открытый ключ</returns>
        [OperationContract]
        X509Certificate GetSTSCertificate();

        /// <summary>
        /// Открыть сессию для пользователя
        /// </summary>
        /// <param name="sessionId">идентификатор сессии</param>
        /// <param name="userID">идентификатор учетной записи</param>
        /// <param name="physicalUserID">идентификатор физически зарегистрированного</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        LoginResult OpenUserSession(Guid sessionId, long userID, long physicalUserID, Version clientVersion, ClientType clientType);

        /// <summary>
        /// Расшифрует полученный токен и вернёт непосредственно информацию, закодированную в нём
        /// </summary>
        /// <param name="tokenXml">Токен безопасности в формате Xml</param>
        /// <returns>Информация, закодированная в токене</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        LoginResult DecryptToken(string tokenXml);

        /// <summary>
        /// Метод предназначен для смены пароля пользователя. 
        /// </summary>
        /// <exception cref="ArgumentException">Один из переданных параметров 
        /// неверного формата</exception>
        /// <exception cref="AccountInfoFormatException">Параметр имеет не верный формат</exception>
        /// <exception cref="AccessDeniedException">Отказано в доступе</exception>
        /// <exception cref="UserSessionException">Необходимо прервать сессию пользователя</exception>
        /// <exception cref="ArgumentNullException">Один из переданных параметров равен null</exception>
        /// <param name="sessionId">Идентификатор сессии текущего пользователя</param>
        /// <param name="userName">Логин пользователя</param>
        /// <param name="oldPassword">Старый пароль пользователя</param>
        /// <param name="newPassword">Новый пароль пользователя</param>
        /// <returns>true - в случае успешной смены пароля</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        bool ChangeUserPassword(Guid sessionId, string userName, string oldPassword,
            string newPassword);
    }
}
