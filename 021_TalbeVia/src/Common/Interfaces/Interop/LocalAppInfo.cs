using System;

namespace TalbeVia.Common.Interfaces.Interop
{
    /// <summary>
    /// Describes the client application running on this machine.
    /// </summary>
    public class LocalAppInfo
    {
        /// <summary>
        /// Версия приложения
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Папка на компьютере пользователя, в которой запускается приложение
        /// </summary>
        public string LocalPath { get; set; }

        /// <summary>
        /// Запущен ли Click Once вариант приложения
        /// </summary>
        public bool IsClickOnce { get; set; }

        /// <summary>
        /// ClickOnce-адрес приложения. Может быть null
        /// </summary>
        public string ActivationUrl { get; set; }
    }
}
