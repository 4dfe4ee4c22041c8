/*
 * Groups the types a dialog hands back, with enums that name which dialog to show and which choice
 * the user made, and small result classes that carry that choice to the caller.
 */
namespace TalbeVia.BusinessObjects
{
    using TalbeVia.CommonTypes;

    public static class CustomDialogTypes
    {
        public class DocOperDialogResult
        {
            public DocOperationResultType DocOperationType { get; set; }

            /// <summary>
            /// Untyped payload sent with the choice; callers must cast it, and nothing here ties
            /// its type to DocOperationType.
            /// </summary>
            public object Value { get; set; }
        }

        public class FileAccessDialogResult
        {
            public FileAccessResultType FileAccessType { get; set; }
        }

        public enum DialogType
        {
            NotAllFilesViewed,
            NotAllSignedFilesViewed,
            AllLastVersions,
            NotAllReceversHaveAccessToFiles,
            DeniedReceiversExist,
            RepeatedInstructionsExist,
            AccessListMessage,
            AccessListQuestion
        }

        public enum DocOperationResultType
        {
            DoDocumentOperation,
            ViewLastVersions,
            Cancel
        }
        /// <summary>
        /// Only two outcomes, so a file-access result carries no value, unlike DocOperDialogResult.
        /// </summary>
        public enum FileAccessResultType
        {
            Ok,
            Cancel
        }
    }
}
