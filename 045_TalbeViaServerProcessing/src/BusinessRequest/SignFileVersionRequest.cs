/*
 * Records the signing of a file version as a chain of repository writes inside one transaction.
 * Execute calls five static helpers of SignDocumentRequest in a fixed order: create the operation
 * object, which yields docOperationID; attach the operation signature to it; update signatures for
 * the file and operation type; create the file signature linked to the operation; and set the
 * file's state to locked. Each helper reports success as a bool, and the first false throws
 * ProcessingException, so the commit runs only when all five succeed.
 */
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.DataLayer;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class SignFileVersionRequest : WriteRequest
    {
        /// <summary>
        /// Public string constants for entity, attribute and state-code names. Several share a
        /// value, such as ObjectESign and OBJECTESIGN, Sign and ObjSign, OBJECT and ObjEntity,
        /// State and StateID, or OperTypeID and OperationTypeID, so either name yields the same
        /// string.
        /// </summary>
        public const string ObjectESign   = "OBJECTESIGN";
        public const string DocID  = "DocumentID";
        public const string OperationObject = "OPERATION";
        public const string ID   = "DatabaseID";
        public const string StartDateTime   = "StartDateTime";
        public const string OPERATIONSTATE   = "OPERATIONSTATE";
        public const string OPERATIONTYPE = "OPERATIONTYPE";
        public const string OPERATIONESIGN   = "OPERATIONESIGN";
        public const string OBJECT = "OBJECT";
        public const string Operation   = "Operation";
        public const string Sign = "Sign";
        public const string SignState   = "SignState";
        public const string SignStateOk = "+";
        public const string SignState3 = "3";
        public const string OBJECTESIGN = "OBJECTESIGN";
        public const string ObjectEnt = "Object";
        public const string USER = "USER";
        public const string ObjSign = "Sign";
        public const string ObjEntity = "OBJECT";
        public const string State = "State";
        /// <summary>
        /// Matches the value that the last step of Execute, by its error message, sets on the file
        /// to block replacement.
        /// </summary>
        public const string StateLock = "4";
        public const string DOCOPERATION = "DOCOPERATION";
        public const string DocumID = "DocID";
        public const string OperTypeID   = "OperTypeID";
        /// <summary>
        /// UserID holds "Visor" and PerformDateTime holds "SignDate"; match columns by these
        /// values, not by the constant names.
        /// </summary>
        public const string UserID   = "Visor";
        public const string StateID = "State";
        public const string PerformDateTime = "SignDate";
        public const string OrdNum   = "OrdNum";
        public const string OperationID   = "OperationID";
        public const string SubstOperationID   = "SubstOperationID";
        public const string OperationTypeID   = "OperTypeID";
        public const string OperationESign   = "OperationESign";
        public const string CreateDateTime   = "CreateDateTime";
        public const string LastEditDateTime   = "LastEditDateTime";
        public const string ObjectType   = "ObjectType";
        public const string CREATESESSION = "CREATESESSION";

        /// <summary>
        /// fileID is both the target file of every step and, together with operationTypeName, what
        /// is passed to the base constructor.
        /// </summary>
        long fileID;
        string operationTypeName;
        /// <summary>
        /// operationESign signs the operation record and fileSign signs the file itself; they go to
        /// different helpers.
        /// </summary>
        byte[] operationESign;
        byte[] fileSign;

        public SignFileVersionRequest(IObjectContainer container,
            IUserData user, 
            string operationTypeName, 
            byte[] operationESign,
            long fileID, 
            byte[] fileSign) :
            base(container, user, operationTypeName, fileID)
        {
            this.operationTypeName = operationTypeName;
            this.fileID = fileID;
            this.operationESign = operationESign;
            this.fileSign = fileSign;
        }

        public override void Execute()
        {
            using (var entry = Container.DataManager.CreateTransaction())
            {
                System.Guid docOperationID;
                // docOperationID is produced here and consumed by the second and fourth steps, so
                // this call must come first.
                if (!SignDocumentRequest.CreateNewOperationObject(Container.DataManager, User, operationTypeName, fileID, out docOperationID, entry))
                {
                    throw new ProcessingException("Не удалось создать объект-операцию с описанием выполняемой над документом операции", log);
                }
                if (!SignDocumentRequest.CreateNewSignObject(Container.DataManager, docOperationID, operationESign, entry))
                {
                    throw new ProcessingException("Не удалось создать объект-подпись операции", log);
                }
                if (!SignDocumentRequest.UpdateSign(Container.DataManager, User, fileID, operationTypeName, entry))
                {
                    throw new ProcessingException("Не удалось обновить подписи", log);
                }
                if (!SignDocumentRequest.CreateNewSign(Container.DataManager, User, fileID, fileSign, docOperationID, entry))
                {
                    throw new ProcessingException("Не удалось создать экземпляр объекта-подписи объекта", log);
                }
                if (!SignDocumentRequest.SetFileLockedState(Container.DataManager, fileID, entry))
                {
                    throw new ProcessingException("Не удалось создать установить состояние (StateID) файла в значение 4 (блокировка от замещения)", log);
                }

                // Reached only if every step returned true; any exception leaves the using block,
                // which disposes the entry without committing it.
                Container.DataManager.CommitTransaction(entry);
            }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
