/*
 * Holds the credentials a client presents for sign-in and builds them from application settings.
 * The two factory methods read separate setting keys for server and user sign-in. Each reads its
 * Windows-authentication flag first and reads login and password only when that flag is false, so
 * under Windows authentication both stay empty strings. ToString gives a short label without the
 * password, and Clone makes a shallow copy.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace Talbevia.Client.CommonTypes
{
    public class AuthenticationData : ICloneable
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public bool IsWindowsAuthentication { get; set; }
        public long? DelegatingUserID { get; set; }
        public string DelegatingUserDisplayName { get; set; }
        public bool AuthenticateOnly { get; set; }

        /// <summary>
        /// Creates new AuthenticationData object for server authentication using values from app.config file.
        /// </summary>
        public static AuthenticationData GetServerConfigData()
        {
            bool windows = AppSettingsHelper.GetAppSettingsBool("ServerWindowsAuthentication", false);
            // Starting from empty strings rather than null keeps Login and Password non-null even
            // when Windows authentication skips the settings lookups.
            string login = "";
            string pwd = "";
            if (!windows)
            {
                login = AppSettingsHelper.GetAppSettingsString("ServerUserName", "");
                pwd = AppSettingsHelper.GetAppSettingsString("ServerPassword", "");
            }
            var res = new AuthenticationData
            {
                Login = login,
                Password = pwd,
                IsWindowsAuthentication = windows
            };
            return res;
        }

        /// <summary>
        /// Creates new AuthenticationData object for user authentication using values from app.config file.
        /// </summary>
        public static AuthenticationData GetUserConfigData()
        {
            string login = "";
            string pwd = "";
            
            bool windows = AppSettingsHelper.GetAppSettingsBool("WindowsAuthentication", false);
            if (!windows)
            {
                // it only make sense to supply user name for regular authentication,
                // since for windows authentication it will be ignored anyway.
                login = AppSettingsHelper.GetAppSettingsString("UserName", "");
                pwd = AppSettingsHelper.GetAppSettingsString("Password", "");
            }
            var res = new AuthenticationData
            {
                Login = login,
                Password = pwd,
                IsWindowsAuthentication = windows
            };
            return res;
        }


        public override string ToString()
        {
            var sb = new StringBuilder(64);
            if (IsWindowsAuthentication) sb.Append("[win]");
            // The delegation part is written only when an ID is present, e.g. Windows auth, ID 5,
            // display name "Admin", login "svc" gives "[win][5:Admin]svc"; a null display name
            // leaves "[5:]".
            if (DelegatingUserID!=null) {
                sb.Append('[').Append(DelegatingUserID.Value).Append(':').Append(DelegatingUserDisplayName).Append(']');
            }
            sb.Append(Login);
            return sb.ToString();
        }

        public object Clone()
        {
            // MemberwiseClone copies every property value; the strings are shared rather than
            // duplicated, which is harmless because strings are immutable.
            return MemberwiseClone();
        }

    }
}
