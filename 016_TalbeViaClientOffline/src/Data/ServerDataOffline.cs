/*
 * Holds a server's connection data as an IServerData: an address, an application-server address, a
 * token, a password hash and a password, each exposed as a settable property.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline.Data
{
    public class ServerDataOffline : IServerData
    {
        /// <summary>
        /// Starts with empty strings and empty byte arrays, but leaves AppServerAdress null; the
        /// other constructor stores the given arrays by reference, including nulls.
        /// </summary>
        public ServerDataOffline()
        {
            Address = string.Empty;
            Token = new byte[0];
            PasswordHash = new byte[0];
            Password = string.Empty;
        }

        public ServerDataOffline(string address, byte[] token, byte[] passwordHash, string password, string appServerAdress)
        {
            Address = address;
            Token = token;
            PasswordHash = passwordHash;
            Password = password;
            AppServerAdress = appServerAdress;
        }

        #region Implementation of IServerData

        public string Address { get; set; }

        public string AppServerAdress { get; set; }

        public byte[] Token { get; set; }

        public byte[] PasswordHash { get; set; }

        public string Password { get; set; }

        #endregion
    }
}
