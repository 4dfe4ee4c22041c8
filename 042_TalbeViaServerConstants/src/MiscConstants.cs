/*
 * Collects names used when calling procedures and reading their results: procedure names,
 * parameter names, state and access-level numbers, entity and attribute names, formula macros and
 * status markers. All are constants, so their values are compiled into every caller. Each string
 * must match the name on the other side exactly, including suffix digits.
 */
using System.Collections.Concurrent;

namespace TalbeVia.Server.Constants
{
    public static class MiscConstants
    {
        public const string CheckOperProc = "LDF_CHECKOPER";
        public const string AddViewerProc = "LDF_ADDVIEWER";
        public const string RemoveViewerProc = "LDF_REMOVEVIEWER";
        public const string NeMailReport = "LDF_NEMAILREPORT30";
        public const string IsUserAViewerProc = "LDF_ISUSERAVIEWER30";
        public const string CheckRightProc = "LDF_CHECKRIGHT";
        public const string CheckFileRightProc = "LDF_CHECKRIGHTEX";
        public const string CheckDocAccessProc = "LDF_CHECKDOCACCESS";
        public const string CheckUserStatusProc = "LDF_CHECKUSERSTATUS30";
        public const string CloseSessionProc = "LDF_CLOSESESSION";
        /// <summary>
        /// The value LDF_CloseExpiredSession differs from the field name's wording.
        /// </summary>
        public const string CloseSessionIfProc = "LDF_CloseExpiredSession";
        public const string CopyRightsProc = "LDF_COPYFILERIGHTS30";
        public const string CreateRightsProc = "LDF_ADDFILERIGHTS30";
        public const string LockProc = "LDF_LOCKOBJECT";
        public const string NewSessionProc = "LDF_NEWSESSION32";
        public const string UnlockAllProc = "LDF_UNLOCKALL30";
        public const string UnlockProc = "LDF_UNLOCK30";
        public const string DocFolderProc = "LDF_NELD30DocFolder";
        public const string MoveDocumentToArchive = "LDF_MOVEDOCTOARCHIVE30";
        public const string RestoreDocumentFromArchive = "LDF_RESTOREDOCFROMARCHIVE30";
        public const string DeleteCascadeM = "LDF_DeleteCascadeM";
        public const string SaveOperToLog = "LDF_SaveOperToLog";
        public const string DeleteVersion = "LDF_DeleteVersion";
        public const string MoveDocument = "LDF_MOVEDOCUMENT";
        public const string NeVisaItem = "LDF_NEVISAITEM";
        public const string NewOperationEx = "LDF_NEWOPERATIONEX";
        /// <summary>
        /// The field name and value differ: DeleteDocument holds LDF_DELETEERC.
        /// </summary>
        public const string DeleteDocument = "LDF_DELETEERC";
        public const string NeSheaf = "LDF_NESheaf";        
        
        /// <summary>
        /// The value LDF_NewEmsMProc shares no wording with the field name.
        /// </summary>
        public const string SendInstructionProjectToMailClient = "LDF_NewEmsMProc";

        public const string GetInstructionsTree = "LDF_GetInstructionsTree";
        
        public const string ResultParam = "result";
        public const string ReturnParm = "@ReturnParm";
        public const string IDParam = "pID";
        public const string DocIDParam = "pDocumentID";
        public const string MailIDParam = "pMailID";
        public const string FileIDParam = "pFileID";
        public const string ObjectIDParam = "pObjectID";
        public const string OperTypeIDParam = "pOperTypeID";
        public const string VersionIDParam = "pVersionID";
        public const string MemberIDParam = "pMemberID";
        public const string SessionIDParam = "pSessionID";
        public const string StateIDParam = "pStateID";
        public const string ErrorParam = "pError";
        public const string TextParam = "pText";
        public const string ViewersParam = "pViewers";
        public const string UserIDParam = "pUserID";
        public const string RealUserIDParam = "pRealUserID";
        public const string UserPhIDParam = "pUserPhID";
        /// <summary>
        /// These four use the same p prefix but drop the Param suffix from their field names.
        /// </summary>
        public const string ParentID = "pParentID";
        public const string ChildID = "pChildID";
        public const string SheafTypeID = "pSheafTypeID";
        public const string Comment = "pComments";
        public const string AgentTypeParam = "AgentType";
        public const string ClientVersionParam = "ClientVersion";
        public const string ServerVersionParam = "ServerVersion";
        public const string ServerNameParam = "ServerName";
        public const string SessionGUIDParam = "SessionGUID";
        public const string LastValidDateTimeParam = "LastValidDateTime";

        /// <summary>
        /// State numbers are decimal, with 4 absent from the set; RepositoryConstants keeps 5 and 6
        /// again as Int32 under other names, so a change to one does not reach the other.
        /// </summary>
        public const decimal StateActive = 1m;
        public const decimal StateSystem = 2m;
        public const decimal StateLock = 3m;
        public const decimal StateArchived = 5m;
        public const decimal StateLogicalDeleted = 6m;

        /// <summary>
        /// These repeat the values of MailIDParam, StateIDParam and MemberIDParam under second
        /// names; both spellings resolve to the same parameter string.
        /// </summary>
        public const string pMailID = "pMailID";
        public const string pStateID = "pStateID";
        public const string pMemberID = "pMemberID";
        public const string pCommandID = "pCommandID";
        public const string pTypeMember = "pTypeMember";

        public const string SessionEntity = "SESSION";
        /// <summary>
        /// DatabaseID here is the same string as RightConstants.ID, while IDAttr4FILESTATUS below
        /// uses plain ID.
        /// </summary>
        public const string IDAttr = "DatabaseID";
        public const string ErrorAttr = "Error";

        public const string ApplicationName = "TalbeVia3";

        /// <summary>
        /// Macros are wrapped in percent signs; the text inside UserVersionsMacro equals
        /// RightFiltersSchema.UserIdWithVersion.
        /// </summary>
        public const string ColumnInFormulaMacro = "%Column%";

        public const string SessionIDInFormulaMacro = "%SessionID%";

        public const string UserVersionsMacro = "%UserIdWithVersion%";

        /// <summary>
        /// DOCUMENTVERSION holds VERSION, not the field's own name.
        /// </summary>
        public const string DOCUMENTVERSION = "VERSION";
        public const string DOCUMENTFILE = "DOCUMENTFILE";
        public const string FILE = "FILE";
        public const string DocumentID = "DocumentID";
        public const string FileID = "FileID";
        public const string StatusFile = "StatusFile";
        public const string FILESTATUS = "FILESTATUS";
        public const string IDAttr4FILESTATUS = "ID";

        /// <summary>
        /// VersionStatusOk and SignatureValid are both the single character +.
        /// </summary>
        public const string VersionStatusOk = "+";
        public const string Versions = "VERSIONS";
        public const string ESigns = "ESIGNS";
        public const string Markands = "MARKANDS";

        /// <summary>
        /// Access levels rise from general 1 to personal 999 to confidential 1000.
        /// </summary>
        public const int OperationCompleted = 2;
        public const int GeneralAccessLevel = 1;
        public const int PersonalAccessLevel = 999;
        public const int ConfidentialAccessLevel = 1000;

        public const int FileVersionTypeID = 21;
        public const int FileTypeID = 53;

        public const string SignatureValid = "+";
        public const string SignatureCanceled = "-";
        /// <summary>
        /// The invalid-signature codes are the strings 1, 2 and 3, not numbers, so they compare as
        /// text against -, + and each other.
        /// </summary>
        public const string SignatureInvalidObjectChanged = "1";
        public const string SignatureInvalidObjectDeleted = "2";
        public const string SignatureInvalidObjectResigned = "3";
        /// <summary>
        /// Typed long, unlike the int type ids above.
        /// </summary>
        public const long DefaultFileStatusID = 1600;

        public const string AllowGetFileContent = "AllowGetFileContent";
    }    
}
