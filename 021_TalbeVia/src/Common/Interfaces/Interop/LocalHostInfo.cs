using System;

namespace TalbeVia.Common.Interfaces.Interop
{
    /// <summary>
    /// Plain data holder; every property is null until set.
    /// </summary>
    public class LocalHostInfo
    {
        /// <summary>
        /// Текущий endpoint
        /// </summary>
        public string Endpoint
        {
            get; 
            set;
        }
        /// <summary>
        /// Версия чтения кэша
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Полное имя пользователя
        /// </summary>
        public string LoginName { get; set; }
    }
}
