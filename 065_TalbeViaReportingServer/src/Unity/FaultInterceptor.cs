/*
 * A Unity interception call handler that runs the intercepted call first and then turns any
 * exception it threw into a WCF FaultException. Every exception is logged as a warning under the
 * method name, and an exception that is already a FaultException is returned unchanged.
 * ArgumentException, ReportingTemplateNotFoundException and ReportingStoreException become faults
 * of the matching ReportingFault type carrying the exception message, through ReturnException and
 * CreateFault. OperationDeniedException becomes an OperationDeniedFault with its Reason copied,
 * and any other exception passes through as thrown.
 */
using System;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.Reporting.Common.Exceptions;
using TalbeVia.Reporting.Common.Faults;
using log4net;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace TalbeVia.Reporting.Server.Unity
{
    public class FaultInterceptor : ICallHandler
    {
        private const string LogRootName = "TalbeVia.Reporting.Server.ElbeRen";

        private static readonly ILog log = LogManager.GetLogger(LogRootName);       

        public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
        {
            // Invokes the rest of the pipeline and the target method before anything else, so the
            // mapping below only inspects the outcome.
            var result = getNext()(input, getNext);

            var exception = result.Exception;

            if (exception != null)
            {
                log.Warn(input.MethodBase.Name, exception);

                if (exception is FaultException)
                    return result;
                
                // A LoggedException gets the method name plus ". " as its message prefix, such as
                // "Prepare. ", whether or not one of the mappings below then matches.
                var loggedException = exception as LoggedException;
                if (loggedException != null)
                    loggedException.SetMessagePrefix(input.MethodBase.Name +  ". ");

                var argumentException = exception as ArgumentException;
                if (argumentException != null)
                    return ReturnException<ReportingFault>(input, argumentException);

                var reportingTemplateNotFoundException = exception as ReportingTemplateNotFoundException;
                if (reportingTemplateNotFoundException != null)
                    return ReturnException<ReportingTemplateNotFoundFault>(input, reportingTemplateNotFoundException);

                var reportingStoreException = exception as ReportingStoreException;
                if (reportingStoreException != null)
                    return ReturnException<ReportingStoreFault>(input, reportingStoreException);
                            
                var operationDeniedException = exception as OperationDeniedException;
                if (operationDeniedException != null)
                {
                    var operationDeniedFault = new OperationDeniedFault(operationDeniedException)
                    {
                        Reason = operationDeniedException.Reason
                    };

                    return input.CreateExceptionMethodReturn(new FaultException<OperationDeniedFault>(operationDeniedFault));
                }
            }

            // Reached when there was no exception or when none of the types above matched, so an
            // unmapped exception propagates as it was thrown.
            return result;
        }

        public int Order { get; set; }

        /// <summary>
        /// The new() constraint lets the fault detail be built with a parameterless constructor,
        /// and only its Message is set.
        /// </summary>
        private FaultException<T> CreateFault<T>(string message)
            where T : ReportingFault, new()
        {
            var t = new T { Message = message };

            var faultException = new FaultException<T>(t);

            return faultException;
        }

        private IMethodReturn ReturnException<T>(IMethodInvocation input, Exception exception)
            where T : ReportingFault, new()
        {
            return input.CreateExceptionMethodReturn(CreateFault<T>(exception.Message));
        }
    }
}
