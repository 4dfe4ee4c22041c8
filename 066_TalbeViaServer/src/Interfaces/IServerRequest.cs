/*
 * Declares a server request that receives data and exposes its identifier, state and accumulator,
 * and that can be cancelled.
 */
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.Interfaces
{
    public interface IServerRequest : IServerDataReceiver
    {
        long ID { get; }
        RequestStates State { get; }
        IDataExtractor Accumulator { get; }

        void Cancel();
    }
}
