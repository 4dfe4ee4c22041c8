using System;
using System.Runtime.Serialization;

namespace TalbeVia.Reporting.Common
{
    /// <summary>
    /// Информация необходимая для инициализации сервера печати.
    /// </summary>
    [DataContract]
    public class InitInfo
    {
        /// <summary>
        /// Срок ожидания ответа от запущенной службы.
        /// </summary>
        [DataMember]
        public TimeSpan WaitingTimeout { get; set; }

        /// <summary>
        /// Логин на sql-сервере.
        /// </summary>
        [DataMember]
        public string ServerLogin { get; set; }

        /// <summary>
        /// Пароль на sql-сервере.
        /// </summary>
        [DataMember]
        public string ServerPassword { get; set; }

        /// <summary>
        /// База данных.
        /// </summary>
        [DataMember]
        public string Database { get; set; }

        /// <summary>
        /// Использовать аутентификацию средствами Windows.
        /// </summary>
        [DataMember]
        public bool WindowsAuthentication { get; set; }
    }
}
