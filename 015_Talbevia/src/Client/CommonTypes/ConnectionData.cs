/*
 * Bundles the server and user details of one connection and copies them by cloning each part that
 * is set; a null part stays null in the copy.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace Talbevia.Client.CommonTypes
{
    public class ConnectionData : ICloneable
    { 
        public ServerData Server { get; set; }
        public AuthenticationData User { get; set; }

        /// <summary>
        /// Routes the interface call to the typed Clone below.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public ConnectionData Clone()
        {
            var res = new ConnectionData();
            if (Server != null)
            {
                res.Server = CommonTools.Cast<ServerData>(Server.Clone());
            }
            if (User != null)
            {
                res.User = CommonTools.Cast<AuthenticationData>(User.Clone());
            }

            return res;
        }
    }
}
