/*
 * A TalbeVia connection that creates no periodic timer and detaches its session before the base
 * connection is disposed.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Exceptions;
using TalbeVia.Client.Core;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Discovery;
using log4net;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Protocols.WSTrust;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.ServiceModel.Description;

namespace TalbeVia.Connection
{
    public class ServiceTalbeViaConnection : TalbeViaConnectionBase
    {
        #region Dispose
        public override void Dispose()
        {
            // The session is detached before base.Dispose runs, while the base connection is still
            // undisposed.
            this.DetachSession();
            base.Dispose();
        }

        #endregion

        protected override Timer CreateTimer()
        {
            // Null means no timer is created for this connection type.
            return null;
        }
    }
}
