/*
 * Passes the client's signature bytes to the external data subsystem's CertifySignature call and
 * returns that call's result as the request's Response. The bytes are stored unchanged by the
 * constructor, and no checks run here.
 */
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public sealed class CertifySignatureRequest : WriteRequest
	{
		private readonly byte[] _clientSignature;

		private static readonly ILog log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public CertifySignatureRequest(IObjectContainer container, IUserData user, byte[] clientSignature)
			: base(container, user)
		{
			_clientSignature = clientSignature;
		}

		public override void Execute()
		{
			Response = Container.DataManager.ExternalDataSubsystem.CertifySignature(_clientSignature);
		}
	}
}
