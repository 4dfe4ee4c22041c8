/*
 * Repository names and numbers: task and registered-document type names, the full-text search
 * table and column, log and state numbers typed Int32, and one decimal id.
 */
using System;

using System.Collections.Concurrent;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.Constants
{
    public static class  RepositoryConstants
    {
        public const string TaskState = "TASKSTATE";

        public const string RegisteredDocumentTypePrefix = "REGISTEREDDOCUMENT";

        public const string MaxFullTextSearchLimit = "MaxFullTextSearch";
        public const string FullTextSearchTableName = "FullText";
        public const string FullTextSearchColumnName = "Text";

        public const Int32 LogBeforeAfter = 3;
        public const Int32 LogAfter = 2;
        public const Int32 ClosedStateID = 5;
        /// <summary>
        /// Same numbers as MiscConstants.StateArchived and StateLogicalDeleted, but Int32 instead
        /// of decimal.
        /// </summary>
        public const Int32 LogicallyDeletedID = 6; //состояние документа- на удаление

        public const string TaskId = "TASK";
        public const decimal ViewDolumentList = 513;
    }
}
