/*
 * Turns callback-based IDataManager calls into calls that return a value. Each wrapper creates a
 * callback that stores the output in a local variable, passes the callback to the manager with the
 * flag true, and returns that local. The returned value reflects the callback only if the manager
 * invokes it before the call returns; otherwise 0 or null comes back. Errors delivered to a
 * callback go through TranslateCommonErrors. A recognised type is rethrown as a new exception of
 * the same type, and anything else is wrapped in BusinessLayerException, thrown from inside the
 * callback.
 */
using System;

using log4net;

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;

using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;

using ILog = log4net.ILog;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
   public static class IDataManangerExtentions
    {
        #region Helper methods

        /// <summary>
        /// Logger named after this class and handed to every exception created here.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public static int GetInstructionsCount(this IDataManager manager, InstructionType instructionType, Int64 documentID, string constraint)
        {
            // Stays 0 unless the callback runs without an error.
            var result = 0;

            var callback = new Callback<int>((output, exception, options) =>
            {

                // The exception is thrown inside the callback, so it reaches the caller only by
                // propagating through the manager's call.
                if (exception != null)
                {
                    var translatedException = TranslateCommonErrors(exception);

                    if (translatedException != null)
                    {
                        throw translatedException;
                    }

                    throw new BusinessLayerException(exception.Message, exception, log);
                }

                result = output;

            });


            // Must complete before the return below, because the result is filled in by the
            // callback.
            manager.GetInstructionsCount(instructionType, documentID, constraint, callback, true);

            return result;
        }

        public static int GetFolderInstructionsCount(this IDataManager manager, Guid folderID, string constraint)
        {
            var result = 0;

            var callback = new Callback<int>((output, exception, options) =>
            {

                if (exception != null)
                {
                    var translatedException = TranslateCommonErrors(exception);

                    if (translatedException != null)
                    {
                        throw translatedException;
                    }

                    throw new BusinessLayerException(exception.Message, exception, log);
                }

                result = output;

            });


            // Same pattern as GetInstructionsCount, keyed by folder instead of instruction type
            // and document.
            manager.GetFolderInstructionsCount(folderID, constraint, callback, true);

            return result;
        }

        public static CallResult CallMethod(this IDataManager manager, string entityName, string methodName, System.Collections.Generic.IDictionary<string, object> arguments)
        {
            CallResult result = null;

            var callback = new Callback<CallResult>((r, e, o) =>
            {
                // Stored before the error check, but an error always throws, so a result only
                // reaches the caller on success.
                result = r;

                if (e != null)
                {
                    var translatedException = TranslateCommonErrors(e);

                    if (translatedException != null)
                    {
                        throw translatedException;
                    }

                    throw new BusinessLayerException(e.Message, e, log);
                }
            }
            );

            // Unlike the count calls, the flag comes before the callback in this signature.
            manager.CallMethod(entityName, methodName, arguments, true, callback);

            return result;
        }

        
        /// <summary>
        /// Преобразует общие (для модуляи манежов) исключения к конкретным типым 
        /// </summary>
        public static Exception TranslateCommonErrors(this Exception source)
        {
            // Извинение используем логирующие обертки над исключениями.

            var loggedException = source as LoggedException;

            // Only LoggedException instances are translated; for anything else, null tells callers
            // to fall back to wrapping in BusinessLayerException.
            if (loggedException == null)
            {
                return null;
            }

            // С учетом ОЧЕНЬ большого количества типов - оставляем цепочку if - как более читабельную.
            // Если выявится задействованность в типовых функциях - па0радигму трансляции нужно учесть в функциях 
            // обертках - специфичных для того или иного домена.


            if(source is AuthenticationException)
            {
                // Checks run in order and the first matching type wins. If one listed type derives
                // from another, the derived one must be tested earlier to keep its type.
                var e = source as AuthenticationException;
                // Rebuilt with the original as inner exception and this class's logger, so the
                // caller sees the same type.
                return new AuthenticationException(e.Message, e, log);
            }


            if(source is LicenseManagerException)
            {
                var e = source as LicenseManagerException;
                return new LicenseManagerException(e.Message, e, log);
            }

            if(source is LicenceException)
            {
                var e = source as LicenceException;
                return new LicenceException(e.Message, e, log);
            }

            if(source is AccessDeniedException)
            {
                var e = source as AccessDeniedException;
                return new AccessDeniedException(e.Message, e, log);
            }

            if(source is DocServerException)
            {
                var e = source as DocServerException;
                return new DocServerException(e.Message, e, log);
            }

            if(source is InternalServerException)
            {
                var e = source as InternalServerException;
                return new InternalServerException(e.Message, e, log);
            }

            if(source is InvalidSessionException)
            {
                var e = source as InvalidSessionException;
                return new InvalidSessionException(e.Message, e, log);
            }

            if(source is LockException)
            {
                var e = source as LockException;
                // Rebuilt from the lock details rather than wrapping the original, so no inner
                // exception is attached.
                return new LockException(e.Message, e.ObjectID, e.UserID, e.EditorID, e.EntityName, log);
            }

            if(source is GetReportParamException)
            {
                var e = source as GetReportParamException;
                // Only the message is carried over.
                return new GetReportParamException(e.Message, log);
            }

            if(source is ValidationException)
            {
                var e = source as ValidationException;
                // Carries over reason, objects and message; this constructor takes the logger
                // first.
                return new ValidationException(log, e.Reason, e.Objects, e.Message);
            }

            if(source is OperationDeniedException)
            {
                var e = source as OperationDeniedException;
                return new OperationDeniedException(e.Message, e, log);
            }
            
            // A LoggedException of an unlisted type also yields null.
            return null;
        }

        #endregion Helper methods
    }
}
