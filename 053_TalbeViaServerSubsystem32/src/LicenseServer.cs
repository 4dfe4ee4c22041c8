// Stand-in for the licence server (no licence server runs here): it always refuses.
using System;

namespace TalbeVia.Server.Subsystem32
{
    /// <summary>
    /// Stand-in for the licence server the subsystem asks (InitInfo.LicenseManagerServer): no licence
    /// server runs here, so it grants nothing: the server licence is not valid, the user limit is
    /// exceeded and there is no licence date.
    /// </summary>
    internal sealed class LicenseServer
    {
        public LicenseServer(string server)
        {
            Server = server;
        }

        public string Server { get; private set; }

        public DateTime? LicenseDate
        {
            get { return null; }
        }

        public bool IsLicencedUsersLimitExceeded
        {
            get { return true; }
        }

        public bool IsServerLicenceValid
        {
            get { return false; }
        }
    }
}
