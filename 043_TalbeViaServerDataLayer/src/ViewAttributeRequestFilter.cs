/*
 * Picks the receiver that results are delivered to, then hands the request to the base filter on
 * both the plain and the transactional path. Only READ requests with an IReadQuery get a receiver
 * wrapped by SwitchViewAttributeRequestFilter.
 */
using TalbeVia.CommonTypes;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;

namespace TalbeVia.Server.DataLayer
{
    internal sealed class ViewAttributeRequestFilter : EmptyDataRequestFilter
    {
        public override sealed void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            IServerDataReceiver wrappedReceiver = Wrap(request, receiver);
            // If wrapping yields null, the original receiver is passed on instead.
            base.ProcessRequest(request, wrappedReceiver ?? receiver, requestID);
        }

        public override sealed void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID)
        {
            IServerDataReceiver wrappedReceiver = Wrap(request, receiver);
            base.ProcessRequest(transaction, request, wrappedReceiver ?? receiver, requestID);
        }

        private IServerDataReceiver Wrap(DataRequest request, IServerDataReceiver receiver)
        {
            switch (request.Action)
            {
                // String switch matching is ordinal and case-sensitive, so "read" falls to
                // default.
                case "READ":
                    var readQuery = request.Query as IReadQuery;
                    // A null query or a non-read query also leaves the receiver unwrapped.
                    if (readQuery == null)
                        return receiver;

                    var wrappedReceiver = SwitchViewAttributeRequestFilter.Wrap(request, receiver);
                    return wrappedReceiver;
                default:
                    return receiver;
            }
        }
    }
}
