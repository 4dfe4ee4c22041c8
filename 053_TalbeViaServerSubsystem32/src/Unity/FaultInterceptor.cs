using System.Reflection;
using System.ServiceModel;
using log4net;
using Microsoft.Practices.Unity.InterceptionExtension;
using TalbeVia.Server.DataLayer.Interfaces.x86;

namespace TalbeVia.Server.Subsystem32.Unity
{
    /// <summary>
    /// Unity call handler after the watchdog: an error of the subsystem goes back to the server as
    /// the AnyError fault its contract declares; faults pass unchanged.
    /// </summary>
    public class FaultInterceptor : ICallHandler
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FaultInterceptor()
        {
            Order = (int)DefaultOrder.Fault;
        }

        public int Order { get; set; }

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            var result = getNext()(input, getNext);
            if (result.Exception == null || result.Exception is FaultException)
                return result;

            log.Error(input.MethodBase.Name, result.Exception);
            return input.CreateExceptionMethodReturn(
                new FaultException<AnyError>(new AnyError { ErrorMessage = result.Exception.Message }, result.Exception.Message));
        }
    }
}
