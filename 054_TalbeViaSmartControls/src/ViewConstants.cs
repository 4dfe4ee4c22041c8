namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Constants for views
    /// </summary>
    public class ViewConstants
    {
        /// <summary>
        /// Document list bars
        /// </summary>
        public const string ConnectedToolTip = "ConnectedToolTip";
        /// <summary>
        /// Resource keys for the connection state tooltips, looked up by name.
        /// </summary>
        public const string DisconnectedToolTip = "DisconnectedToolTip";

        //Other constants
        /// <summary>
        /// difference height between tabs
        /// </summary>
        public const int diffHeight = 5;

        /// <summary>
        /// difference width between tabs beetween searching manager and search panel
        /// </summary>
        public const int diffWidth = 10;

        /// <summary>
        /// diference form border
        /// </summary>
        public const int diffFormBorder = 10;

        //Icons constants
        /// <summary>
        /// icon document card
        /// </summary>
        public const string DocCardIco = "iconDocCard";

        /// <summary>
        /// change view icon
        /// </summary>
        public const string ChangeViewIco = "ChangeView";

        /// <summary>
        /// status icon duty list
        /// </summary>
        public const string StatusGreenIco = "StatusGreen";

        #region Tab names

        /// <summary>
        /// File tool bar
        /// </summary>
        public const string FilesBar = "barFilesToolbar";

        /// <summary>
        /// Instructions bar
        /// </summary>
        public const string InstructionsBar = "barInstructionsToolbar";

        /// <summary>
        /// Properties bar
        /// </summary>
        public const string PropertiesBar = "barPropertiesToolbar";

        /// <summary>
        /// Shefts bar
        /// </summary>
        public const string SheafsBar = "barSheafsToolbar";

        /// <summary>
        /// Agremnts bar
        /// </summary>
        public const string AgreementsBar = "barAgreementsToolbar";

        /// <summary>
        /// Copies bar
        /// </summary>
        public const string CopiesBar = "barCopiesToolbar";

        /// <summary>
        /// Tasks bar
        /// </summary>
        public const string TasksBar = "barTasksToolbar";

        /// <summary>
        /// Document tree bar
        /// </summary>
        public const string DocumentTreeBar = "barDocumentTree";

        /// <summary>
        /// Instruction tree bar
        /// </summary>
        public const string InstructionTreeBar = "barInstructionTree";

        /// <summary>
        /// Documents menu which is located at main tool bar
        /// </summary>
        public const string DocumentsMenuMain = "DocumentsPageMain";

        /// <summary>
        /// Instructions menu which is located at main tool bar
        /// </summary>
        public const string InstructionsMenuMain = "InstructionsPageMain";

        /// <summary>
        /// Vocabs menu which is located at main tool bar
        /// </summary>
        public const string VocsMenuMain = "VocsPageMain";

        /// <summary>
        /// Tasks menu which is located at main tool bar
        /// </summary>
        public const string TasksMenuMain = "TasksPageMain";

        /// <summary>
        /// "Currently edited Files" menu which is located at main tool bar
        /// </summary>
        public const string CurrentlyEditedFilesMain = "CurrentlyEditedFilesPageMain";

        /// <summary>
        /// Preview tool bar
        /// </summary>
        public const string PreviewBar = "barPreview";

        /// <summary>
        /// Document tool bar
        /// </summary>
        public const string DocumentBar = "barDocumentToolbar";
        #endregion

        /// <summary>
        /// Buttons on panel info
        /// </summary>
        public const string UserInformationButton = "barButtonUserInformation";

        /// <summary>
        /// Bar item names for the info panel buttons; they must match the item names in the bar
        /// layout.
        /// </summary>
        public const string DepartmentInformationButton = "barButtonDepartmentInformation";

        public const string OrgInformationButton = "barButtonOrgInformation";

        public const string CitizenInformationButton = "barButtonCitizenInformation";

        /// <summary>
        /// Kinds of object whose properties can be shown; the member names are lower camel case and
        /// are used as they stand.
        /// </summary>
        public enum PropertiesObject
        {
            /// <summary>
            /// Each member's integer value comes from its position, so inserting or reordering
            /// members changes the values already in use.
            /// </summary>
            journal, documentFolder, instructionFolder, document,
            documentFile, documentFileVersion, documentProject, documentShortcut,
            instruction, documentFileReadOnly, vocabulary, vocabularyElement,
            consolidatedJournal, docOperItem, consolidatedInstructionFolder
        }
    }
}
