using System;
using System.Runtime.Serialization;

namespace TalbeVia.CommonTypes.Authorization
{
    /// <summary>
    /// Итог входа: сессия и пользователь или код ошибки (FaultCode, FaultSubCode, FaultMessage)
    /// </summary>
    [Serializable]
    [DataContract]
    public class LoginResult
    {
        [DataMember]
        public Guid OnlineSessionId { get; set; }

        [DataMember]
        public long UserId { get; set; }

        [DataMember]
        public FaultCodes FaultCode { get; set; }

        [DataMember]
        public string FaultSubCode { get; set; }

        [DataMember]
        public string FaultMessage { get; set; }
    }
}
