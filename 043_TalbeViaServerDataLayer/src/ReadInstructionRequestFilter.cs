using System.Reflection;
using log4net;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Post-processing of a READ of INSTRUCTION (see PostprocessingDataRequestFilter). No column of
    /// that read is filled afterwards, so the receiver is kept as it is.
    /// </summary>
    internal static class ReadInstructionRequestFilter
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal static IServerDataReceiver Wrap(DataRequest request, IServerDataReceiver receiver, IDataRequestFilter nextFilter, IServerRepository repository)
        {
            log.DebugFormat("Wrap: {0}, no post-processing", request.Query.Entity.Name);
            return receiver;
        }
    }
}
