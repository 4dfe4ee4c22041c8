using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.BusinessRequest;

namespace TalbeVia.Server
{
    /// <summary>
    /// Runs business requests through Request.ExecuteRequest (operation journal, hand-off to a
    /// replacing request, change notices) with the server's object container.
    /// </summary>
    internal sealed class BusinessRequestManager : IBusinessRequestManager
    {
        private readonly IObjectContainer _container;
        private readonly IRequestLogger _requestLogger = new DatabaseRequestLogger();

        public BusinessRequestManager(IObjectContainer container)
        {
            _container = container;
        }

        public void Execute(IRequest request)
        {
            Processing.Request.ExecuteRequest(request, _container, _requestLogger);
        }

        /// <summary>
        /// Hands the running request over to another: ExecuteRequest catches the hand-off and
        /// goes on with the new request.
        /// </summary>
        public void TransferToRequest(IRequest request)
        {
            throw new TransferRequestException(request);
        }

        /// <summary>
        /// Runs another request for the current one and gives the current one its response.
        /// </summary>
        public void ReturnTransferToRequest(IRequest currentRequest, IRequest nextRequest)
        {
            Execute(nextRequest);
            currentRequest.Response = nextRequest.Response;
        }
    }
}
