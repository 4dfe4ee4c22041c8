/*
 * Serializable holder for connection settings: server, login, password, and flags for Windows
 * authentication and offline support.
 */
using System;

namespace TalbeVia.BusinessObjects
{
    [Serializable]
    public class LoginData
    {
        public string Server { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public bool WindowsAuthentication { get; set; }
        public bool OfflineSupported { get; set; }
    }
}
