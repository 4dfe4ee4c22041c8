/*
 * Converts between exceptions and fault codes in both directions. ErrorToCode maps a caught
 * license, authentication, access-denied or authorization exception to a FaultCodes value and an
 * optional sub-code. CheckFaultCode turns a code, message and sub-code back into the matching
 * exception and throws it. The sub-code is kept in the exception's Data dictionary under
 * AuthorizationConstants.FaultSubCode: InsertSubCode writes it there and GetSubCode reads it back.
 * CheckFaultCode also records each code it receives in a static field, which LastFault exposes.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Authorization;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    public static class FaultCodeUtils
    {
        /// <summary>
        /// Logger passed to the constructor of each exception that CheckFaultCode creates.
        /// </summary>
        private static readonly ILog log =
         LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by all callers of this static class; it holds the code from the most recent
        /// CheckFaultCode call, including None.
        /// </summary>
        private static FaultCodes _lastFault = FaultCodes.None;

        [Obsolete("Будет удалено как только будут исправлены замечания по ревью кода")]
        public static FaultCodes LastFault
        {
            get { return _lastFault; }
        }

        /// <summary>
        /// The type checks run in order and the first match wins, so an exception that matches
        /// several checks gets the earliest code. For any other exception, and for null (since `is`
        /// is false for null), code is UnexpectedFault, subCode stays null and the method returns
        /// false.
        /// </summary>
        public static bool ErrorToCode(Exception error, out FaultCodes code, out string subCode)
        {
            subCode = null;

            if (error is LicenseManagerException)
            {
                code = FaultCodes.LicenseManagerError;
                subCode = GetSubCode((LicenseManagerException)error);
                return true;
            }
            if (error is LicenceException)
            {
                code = FaultCodes.LicenseError;
                subCode = GetSubCode((LicenceException)error);
                return true;
            }
            if (error is AuthenticationException)
            {
                code = FaultCodes.AuthenticationError;
                subCode = GetSubCode((AuthenticationException)error);
                return true;
            }
            if (error is AccessDeniedException)
            {
                code = FaultCodes.AccessDeniedError;
                subCode = GetSubCode((AccessDeniedException)error);
                return true;
            }
            if (error is AuthorizationException)
            {
                code = FaultCodes.AuthorizationError;
                subCode = GetSubCode((AuthorizationException)error);
                return true;
            }

            code = FaultCodes.UnexpectedFault;
            return false;
        }

        /// <summary>
        /// Returns normally only for None. Each of the five known codes throws its matching
        /// exception, with faultMessage or "Unknown fault" when that is null, and attaches the
        /// sub-code. Any other value, such as UnexpectedFault, throws AuthenticationException
        /// without a sub-code.
        /// </summary>
        public static void CheckFaultCode(FaultCodes fault, string faultMessage, string faultSubCode)
        {
            _lastFault = fault;
            switch (fault)
            {
                case FaultCodes.LicenseError:
                    {
                        var exception = new LicenceException(faultMessage ?? "Unknown fault", log);
                        InsertSubCode(exception,faultSubCode);
                        throw exception;
                    }
                case FaultCodes.LicenseManagerError:
                    {
                        var exception = new LicenseManagerException(faultMessage ?? "Unknown fault", log);
                        InsertSubCode(exception, faultSubCode);
                        throw exception;
                    }
                case FaultCodes.AuthenticationError:
                    {
                        var exception = new AuthenticationException(faultMessage ?? "Unknown fault", log);
                        InsertSubCode(exception,faultSubCode);
                        throw exception;
                    }
                case FaultCodes.AuthorizationError:
                    {
                        var exception = new AuthorizationException(faultMessage ?? "Unknown fault", log);
                        InsertSubCode(exception, faultSubCode);
                        throw exception;
                    }
                case FaultCodes.AccessDeniedError:
                    {
                        var exception = new AccessDeniedException(faultMessage ?? "Unknown fault", log);
                        InsertSubCode(exception,faultSubCode);
                        throw exception;
                    }
                default:
                    throw new AuthenticationException(faultMessage ?? "Unknown fault", log);
                case FaultCodes.None:
                    break;
            }
        }

        /// <summary>
        /// Returns null when the key is absent or when the stored value is not a string.
        /// </summary>
        private static string GetSubCode(Exception ex)
        {
            string code = null;
            if (ex.Data.Contains(AuthorizationConstants.FaultSubCode))
            {
                code = ex.Data[AuthorizationConstants.FaultSubCode] as string;
            }
            return code;
        }

        /// <summary>
        /// A null or empty sub-code is not stored, so GetSubCode later reads it back as null.
        /// </summary>
        private static void InsertSubCode(Exception ex,string faultSubCode)
        {
            if (string.IsNullOrEmpty(faultSubCode))
            {
                return;
            }
            ex.Data.Add(AuthorizationConstants.FaultSubCode, faultSubCode);
        }

    }
}
