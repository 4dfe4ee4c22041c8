/*
 * Sits in a Unity call-handler chain and turns the exception that the rest of the chain returns
 * into a FaultException with a typed detail. It runs the remaining handlers and the method first,
 * then looks at result.Exception. Faults already shaped as FaultException pass through. Any other
 * exception is logged as a warning under the call's method name and is replaced by a fault whose
 * reason text is the exception's message.
 */
using System;
using System.ServiceModel;
using log4net;
using Microsoft.Practices.Unity.InterceptionExtension;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Faults;

namespace TalbeVia.Common.Services.Unity
{
	/// <summary>
	/// Turns the server's exceptions into the faults its contract declares; an exception of no
	/// known kind goes out as InternalFault.
	/// </summary>
	public class FaultInterceptor : ICallHandler
	{
		private readonly ILog _log;

		public FaultInterceptor(Type serviceType)
		{
			_log = LogManager.GetLogger(serviceType);
		}

		public int Order { get; set; }

		public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
		{
			var result = getNext()(input, getNext);
			var exception = result.Exception;
			// A FaultException already reaches the client as a fault, so it is returned as it is
			// and keeps its own detail. A call with no exception is returned unchanged.
			if (exception == null || exception is FaultException)
				return result;

			_log.Warn(input.MethodBase.Name, exception);
			return input.CreateExceptionMethodReturn(ToFault(exception));
		}

		private FaultException ToFault(Exception e)
		{
			// The checks run in order and the first match wins, so a subclass must be tested
			// before any base class that appears on a later line.
			if (e is InvalidSessionException) return Fault(new InvalidSessionFault((InvalidSessionException)e), e);
			if (e is AccessDeniedException) return Fault(new AccessDeniedFault((AccessDeniedException)e), e);
			if (e is AuthenticationException) return Fault(new AuthenticationFault((AuthenticationException)e), e);
			if (e is OperationDeniedException) return Fault(new OperationDeniedFault((OperationDeniedException)e), e);
			if (e is LockException) return Fault(new LockFault((LockException)e), e);
			if (e is ValidationException) return Fault(new ValidationFault((ValidationException)e), e);
			if (e is DocServerException) return Fault(new DocumentServerFault((DocServerException)e), e);
			if (e is ReportException) return Fault(new ReportFault((ReportException)e), e);
			if (e is LicenceException) return Fault(new LicenseFault((LicenceException)e), e);
			if (e is LicenseManagerException) return Fault(new LicenseManagerFault((LicenseManagerException)e), e);
			// Any other exception becomes InternalFault. If it is not already a LoggedException,
			// it is first wrapped in a ServerException built with this handler's log.
			var logged = e as LoggedException ?? new ServerException(e.Message, e, _log);
			return Fault(new InternalFault(logged), e);
		}

		private static FaultException<T> Fault<T>(T detail, Exception e)
		{
			return new FaultException<T>(detail, e.Message);
		}
	}
}
