/*
 * Builds the CommandProperties sets sent with document-server commands. CreateDefaultProperties
 * lays down a common base: client-controller flag off, edit mode off, file type 1 and text-only
 * transfer mode. It adds user, document, version and client-system ids only when they are given.
 * Each command-specific method starts from that base, sets its CommandID and then overrides or
 * adds fields. A later setter call replaces the earlier value for the same key, which is how the
 * overrides work. The nested classes hold the wire constants and a lookup from property name to
 * value type.
 */
using System;

namespace TalbeVia.DocumentServer.Client.Utils
{
    internal class CommandPropertiesFactory : ICommandPropertiesFactory
    {
        private const int DefaultPutFileTypeId = 1514;
        private const string DefaultPutFileName = "WorkaroundFilename.txt";

        /// <summary>
        /// All four ids are optional; an id left null produces no entry at all, not a zero.
        /// </summary>
        public CommandProperties CreateDefaultProperties(int? docId = null, int? versionId = null, int? userId = null, int? clsId = null)
        {
            var props = new CommandProperties();
            props.SetBoolValue("isClientSystemControllerPresent", false);
            if (userId.HasValue)
            {
                props.SetIntValue("UserID", userId.Value);
            }
            if (docId.HasValue)
            {
                props.SetIntValue("DocIDInClientSystem", docId.Value);
            }
            if (versionId.HasValue)
            {
                props.SetIntValue("VerIDInClientSystem", versionId.Value);
            }
            if (clsId.HasValue)
            {
                props.SetIntValue("ClientSystemID", clsId.Value);
            }
            props.SetIntValue("FileTypeID", FileTypeID.Text);
            props.SetBoolValue("isEditMode", false);
            props.SetStringValue(Properties.FileTransferMode, FileTransferMode.Text);
            return props;
        }

        /// <summary>
        /// Put request: CommandID 1, an existing document and version, and a fixed file name. It
        /// uses the caller's file type if positive and DefaultPutFileTypeId otherwise; for example,
        /// fileTypeId 0 or -3 yields 1514.
        /// </summary>
        public CommandProperties CreatePutProperties(int docId, int versionId, int userId, int clsId, int fileTypeId)
        {
            CommandProperties result = CreateDefaultProperties(docId, versionId, userId, clsId);
            result.SetIntValue("CommandID", 1);
            result.SetBoolValue("isNewVersion", false);
            result.SetBoolValue("IsNewDocument", false);
            result.SetStringValue("FileName", DefaultPutFileName);
            if (fileTypeId > 0)
            {
                result.SetIntValue("FileTypeID", fileTypeId);
            }
            else
            {
                result.SetIntValue("FileTypeID", DefaultPutFileTypeId);
            }
            return result;
        }

        /// <summary>
        /// Get request: switches the transfer mode from text-only to normal. The literal
        /// "FileTransferMode" is the same key as Properties.FileTransferMode, so it replaces the
        /// default value.
        /// </summary>
        public CommandProperties CreateGetProperties(int docId, int versionId, int userId, int clsId)
        {
            CommandProperties result = CreateDefaultProperties(docId, versionId, userId, clsId);
            result.SetStringValue("FileTransferMode", FileTransferMode.Normal);
            // CommandID = 2
            result.SetStringValue("CommandID", 2.ToString());
            result.SetIntValue("UserID", userId);
            return result;
        }

        /// <summary>
        /// Query request: only the user and client-system ids come from the base, so no document or
        /// version ids are sent. Results start at 0 and are capped by maxItems, the file type
        /// becomes FileTypeID.Default (0) and the transfer mode is normal.
        /// </summary>
        public CommandProperties CreateQueryProperties(String query, int userId, int maxItems, int clsId)
        {
            CommandProperties result = CreateDefaultProperties(userId: userId, clsId: clsId);
            result.SetIntValue("CommandID", 5);
            result.SetBoolValue("isSearchEnginePresent", false);
            result.SetBoolValue("UseSearchServerEngine", false);
            result.SetIntValue("QueryStartFrom", 0);
            result.SetIntValue("QueryResultsCount", maxItems);
            result.SetIntValue(Properties.FileTypeId, FileTypeID.Default);
            result.SetStringValue(Properties.FileTransferMode, FileTransferMode.Normal);
            return result;
        }

        /// <summary>
        /// Delete request: CommandID "3" on top of the base, keeping the text-only mode and file
        /// type 1.
        /// </summary>
        public CommandProperties CreateDeleteProperties(int docId, int versionId, int userId, int clsId)
        {
            CommandProperties result = CreateDefaultProperties(docId, versionId, userId, clsId);
            result.SetStringValue("CommandID", 3.ToString());
            return result;
        }

        /// <summary>
        /// Values for the FileTransferMode property: CreateDefaultProperties uses Text, while get
        /// and query requests switch to Normal.
        /// </summary>
        internal class FileTransferMode
        {
            internal const string Text = "DS_cTextOnly";
            internal const string Normal = "DS_cNormal";
        }

        /// <summary>
        /// Text (1) is the base file type; Default (0) is what query requests send.
        /// </summary>
        internal class FileTypeID
        {
            internal const int Text = 1;
            internal const int Default = 0;
        }

        internal class Properties
        {
            internal enum PropertyType
            {
                String,
                Bool,
                Int
            }

            /// <summary>
            /// Keys are matched with the dictionary's default case-sensitive comparer, so the exact
            /// casing here matters, e.g. "isNewVersion" but "IsNewDocument".
            /// </summary>
            internal const string CommandId = "CommandID";
            internal const string ClientSystemId = "ClientSystemID";
            internal const string UserId = "UserID";
            internal const string DocIdInClientSystem = "DocIDInClientSystem";
            internal const string DocIdOnServer = "DocIDOnServer";
            internal const string VerIdInClientSystem = "VerIDInClientSystem";
            internal const string VerIdOnServer = "VerIDOnServer";
            internal const string FileTypeId = "FileTypeID";
            internal const string IsEditMode = "isEditMode";
            internal const string FileTransferMode = "FileTransferMode";
            internal const string IsNewVersion = "isNewVersion";
            internal const string IsNewDocument = "IsNewDocument";
            internal const string IsClientSystemControllerPresent = "isClientSystemControllerPresent";
            internal const string IsSearchEnginePresent = "isSearchEnginePresent";
            internal const string UseSearchServerEngine = "UseSearchServerEngine";
            internal const string QueryString = "QueryString";
            internal const string QueryResults = "QueryResults";
            internal const string QueryStartFrom = "QueryStartFrom";
            internal const string QueryResultsCount = "QueryResultsCount";
            internal const string VersionInfo = "VersionInfo";
            internal const string ErrorCode = "ErrorCode";
            internal const string FileName = "FileName";

            /// <summary>
            /// Maps a property name to the type its value is expected to hold. Any name not listed,
            /// FileName among them, falls to the default case and is treated as String, as are
            /// unknown names.
            /// </summary>
            internal static PropertyType GetPropertyType(string cmdName)
            {
                switch (cmdName)
                {
                    case CommandId:
                        return PropertyType.Int;
                    case ClientSystemId:
                        return PropertyType.Int;
                    case UserId:
                        return PropertyType.Int;
                    case DocIdOnServer:
                        return PropertyType.Int;
                    case VerIdInClientSystem:
                        return PropertyType.Int;
                    case VerIdOnServer:
                        return PropertyType.Int;
                    case FileTypeId:
                        return PropertyType.Int;
                    case QueryStartFrom:
                        return PropertyType.Int;
                    case QueryResultsCount:
                        return PropertyType.Int;
                    case ErrorCode:
                        return PropertyType.Int;

                    case IsEditMode:
                        return PropertyType.Bool;
                    case IsNewVersion:
                        return PropertyType.Bool;
                    case IsNewDocument:
                        return PropertyType.Bool;
                    case IsClientSystemControllerPresent:
                        return PropertyType.Bool;
                    case IsSearchEnginePresent:
                        return PropertyType.Bool;
                    case UseSearchServerEngine:
                        return PropertyType.Bool;

                    case QueryString:
                        return PropertyType.String;
                    case QueryResults:
                        return PropertyType.String;
                    case FileTransferMode:
                        return PropertyType.String;
                    case VersionInfo:
                        return PropertyType.String;
                    default:
                        return PropertyType.String;
                }

            }
        }
    }
}
