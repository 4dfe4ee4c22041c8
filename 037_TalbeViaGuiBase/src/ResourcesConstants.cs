/*
 * Defines, in one static class, the string keys used across the program for resource groups,
 * message and caption texts, button and tooltip labels, images, tabs, states, filter operators and
 * autofill options, plus one colour. Nothing here executes: every member except ImageBackColor is
 * a public const string, so each value is copied into the calling code at compile time, and
 * another assembly sees a changed value only after it is rebuilt. ImageBackColor is static
 * readonly because a Color struct cannot be a compile-time constant, so it is read at run time
 * instead. A constant's name often differs from its value, and only the value ever reaches a
 * caller.
 */
using System.Drawing;

namespace TalbeVia.GuiBase
{
   /// <summary>
   /// The class is static, so it cannot be instantiated or derived from, and members are reached as
   /// ResourcesConstants.Name. Renaming a constant changes only source references, while editing
   /// its string changes the key every caller passes on, so a new key should be added as a new
   /// constant rather than by reusing an old one.
   /// </summary>
   public static class ResourcesConstants
   {
      /// <summary>
      /// ResourceAssembly and ResourceFile each hold exactly their own name as their value, so they
      /// read like field or setting names rather than message keys; nothing inside this class reads
      /// them.
      /// </summary>
      public const string ResourceAssembly = "ResourceAssembly";
      public const string ResourceFile = "ResourceFile";

      /// <summary>
      /// The only non-string member and the reason System.Drawing is imported. Because it is static
      /// readonly rather than const, its value is fixed when the type is first initialized and is
      /// read from this field at run time, so changing it does not require rebuilding code that
      /// uses it.
      /// </summary>
      public static readonly Color ImageBackColor = Color.Magenta;

      /// <summary>
      /// These Group constants form a set separate from the message keys below; each value matches
      /// its name, except that ToolbarsGroup on the next lines carries the singular value
      /// "ToolbarGroup".
      /// </summary>
      public const string FormsGroup = "FormsGroup";

      /// <summary>
      /// Name and value differ by one letter: code must use the value "ToolbarGroup", and matching
      /// on the plural spelling of the name would miss it.
      /// </summary>
      public const string ToolbarsGroup = "ToolbarGroup";
      public const string ToolbarIconsGroup = "ToolbarIconsGroup";

      public const string BusinessObjectsGroup = "BusinessObjectsGroup";

      public const string MessagesGroup = "MessagesGroup";
      public const string FileGroup = "FileGroup";
      public const string PopupMenuGroup = "PopupMenuGroup";

      #region informational messages texts

      /// <summary>
      /// The name suggests an error caption, but the value is "captionStandard", so any lookup
      /// through this constant asks for that key; every constant from here to the class end sits
      /// inside the region opened just above, including the image, tab and state keys further down.
      /// </summary>
      public const string captionErrorMessage = "captionStandard";
      public const string captionAutorizationError = "captionAutorizationError";
      /// <summary>
      /// Value and name differ only in the case of the first letter ("captionQuestion..." against
      /// "Caption..."), as with QstStopCompilaton below; the lower-case value is the exact key
      /// callers pass on.
      /// </summary>
      public const string CaptionQuestionFlexibleCardConverter = "captionQuestionFlexibleCardConverter";
      public const string QstStopCompilaton = "qstStopCompilaton";
     
      public const string ConfigNotAvailable = "configNotAvailable";
      public const string errConfiguration = "errConfiguration";

      /// <summary>
      /// The value adds an "err" prefix that the name lacks, so a search for the key text
      /// "UnsufficientDriveSpace" alone still finds this constant only as a substring.
      /// </summary>
      public const string UnsufficientDriveSpace = "errUnsufficientDriveSpace";
      /// <summary>
      /// errAccessLevelChanged holds its own name as its value and stands apart from the
      /// errWrongAccessLevel family further down, which is a separate key.
      /// </summary>
      public const string errAccessLevelChanged = "errAccessLevelChanged";

      //документ & папки & списки
      public const string wrnUnviewedFiles = "wrnUnviewedFiles";
      /// <summary>
      /// wrnUnviewedFiles and wrnSignedFiles are two separate keys for two separate warnings;
      /// neither value is derived from the other.
      /// </summary>
      public const string wrnSignedFiles = "wrnSignedFiles";

      /// <summary>
      /// The seven wrnDelete...InstructionFolder keys are all distinct strings; the Filter and
      /// FilterOther variants extend the consolidated-folder key by suffix only, so each must be
      /// chosen explicitly rather than built from a shared stem.
      /// </summary>
      public const string wrnDeleteInstructionFolder = "wrnDeleteInstructionFolder";
      public const string wrnDeleteInstructionFolderQuestion = "wrnDeleteInstructionFolderQuestion";
      public const string wrnDeleteUserInstructionFolder = "wrnDeleteUserInstructionFolder";
      public const string wrnDeleteUserArchiveInstructionFolder = "wrnDeleteUserArchiveInstructionFolder";
      public const string wrnDeleteConsolidatedInstructionFolder = "wrnDeleteConsolidatedInstructionFolder";
      public const string wrnDeleteConsolidatedInstructionFolderFilter = "wrnDeleteConsolidatedInstructionFolderFilter";
      public const string wrnDeleteConsolidatedInstructionFolderFilterOther = "wrnDeleteConsolidatedInstructionFolderFilterOther";

      /// <summary>
      /// errReceiveData and errDataReceive, declared much later, use the same words in a different
      /// order and are different keys; choosing one for the other changes which text a caller gets.
      /// </summary>
      public const string errReceiveData = "errReceiveData";
      /// <summary>
      /// The trailing 1 in the name becomes "_1" in the value, so the key is "errReceiveData_1",
      /// not "errReceiveData1".
      /// </summary>
      public const string errReceiveData1 = "errReceiveData_1";
      public const string wrnReportReceiverNoFileViewRights = "wrnReportReceiverNoFileViewRights";

      /// <summary>
      /// UnableToDeleteFile, errUnableDeleteFile and UnableToDeleteUnlockedFile are three separate
      /// keys; the values differ by the "err" prefix and by the missing "To", so none can stand in
      /// for another.
      /// </summary>
      public const string UnableToDeleteFile = "UnableToDeleteFile";
      public const string UnableToDeleteUnlockedFile = "UnableToDeleteUnlockedFile";
      public const string errUnableDeleteFile = "errUnableDeleteFile";
      /// <summary>
      /// UnableToEditUnlockedFile here and errUnableToEditUnlockedFile a few lines below differ
      /// only by the "err" prefix in both name and value, and each is its own key.
      /// </summary>
      public const string UnableToEditUnlockedFile = "UnableToEditUnlockedFile";
      /// <summary>
      /// wrnFileLockedAnotherUser here and wrnFileLockedByAnotherUser further down differ only by
      /// "By"; both exist as separate keys and must not be swapped.
      /// </summary>
      public const string wrnFileLockedAnotherUser = "wrnFileLockedAnotherUser";

      public const string wrnDeniedAddPDFA = "wrnDeniedAddPDFA";

      //контрол стартовой формы
      public const string ErrShowForm = "Извините, невозможно отобразить форму из-за внутренней ошибки";

      /// <summary>
      /// infConvertPDFACancel uses the short "inf" prefix while later PDF/A keys use "info",
      /// "infPDFA..." or "inf"; the value is always exactly the name, so the prefix spelling has to
      /// be copied as it stands.
      /// </summary>
      public const string infConvertPDFACancel = "infConvertPDFACancel";
      public const string errUnableToEditUnlockedFile = "errUnableToEditUnlockedFile";
      public const string TextWasNotFound = "TextWasNotFound";
      public const string errStringHeight = "errStringHeight";

      //подготовка кусочков для языковых файлов
      public const string errCreateDocumentNoRights = "errCreateDocumentNoRights";
      public const string errCreateDocumentNoRightsForJournal = "errCreateDocumentNoRightsForJournal";
      public const string errReregistrateDocumentNoRights = "errReregistrateDocumentNoRights";
      public const string errRegistrateDocumentNoRights = "errRegistrateDocumentNoRights";
      public const string errNoRightToArchiveDocument = "errNoRightToArchiveDocument";
      public const string errDelLogicalArchivedDoc = "errDelLogicalArchivedDoc";
      public const string errLinkedInstruction = "errLinkedInstruction";

      /// <summary>
      /// The name mentions a document file, but the value is "errFileNoViewRights"; it is still
      /// distinct from errFileViewRights and errFileOpenViewRights declared later, so the three
      /// keys do not collide.
      /// </summary>
      public const string errDocumentFileNoViewRights = "errFileNoViewRights";

      public const string errDocumentChangeNumber = "errDocumentChangeNumber";
      public const string errDocumentChangeComment = "errDocumentChangeComment";

      /// <summary>
      /// The constant name starts with a capital E while the value starts with "err"; the
      /// lower-case value is what travels to callers.
      /// </summary>
      public const string ErrSignedDocumentWasDeleted = "errSignedDocumentWasDeleted";

      public const string errJournalNoCreateFileRights = "errJournalNoCreateFileRights";
      public const string errJournalNoCreateFileRightsReregistration = "errJournalNoCreateFileRightsReregistration";

      public const string errNoFileDeleteRight = "errNoFileDeleteRight";

      public const string errReregistrateDocumentFileNoViewRights = "errReregistrateDocumentFileNoViewRights";
      public const string errCreateBasedDocumentFileNoViewRights = "errCreateBasedDocumentFileNoViewRights";
      public const string errFileStatusDenyView = "errFileStatusDenyView";

      public const string errCreateDocumentInternalFailure = "errCreateDocumentInternalFailure";
      public const string errUnableToSaveVocabularyEntry = "errUnableToSaveVocabularyEntry";

      /// <summary>
      /// wrnDifferentCards and textUndoCheckOut show that a value's prefix (wrn, text, err, qst,
      /// str, msg) is part of the key itself, so two constants with the same stem but different
      /// prefixes are unrelated entries.
      /// </summary>
      public const string wrnDifferentCards = "wrnDifferentCards";
      public const string textUndoCheckOut = "textUndoCheckOut";

      /// <summary>
      /// The errSheaf... keys here and errSameSheaf, errSheafNoRight... further down are all
      /// separate; sheaf-related texts are spread across the class rather than kept in one block.
      /// </summary>
      public const string errSheafCoincide = "errSheafCoincide";
      public const string errSheafDocNotDefined = "errSheafDocNotDefined";

      public const string errStopSheafAdding = "errStopSheafAdding";

      /// <summary>
      /// The qst-prefixed keys here name confirmation prompts by value; qstFilterNameChanged and
      /// qstFilterTypeChanged share a stem but each is its own key.
      /// </summary>
      public const string qstFilterNameChanged = "qstFilterNameChanged";
      public const string qstFilterTypeChanged = "qstFilterTypeChanged";

      /// <summary>
      /// errFilterName, the two errSame...NamesFilterParameters keys and errDeleteFilter each hold
      /// their own name as value; the Physical and Displayed variants differ by one word only.
      /// </summary>
      public const string errFilterName = "errFilterName";
      public const string errSamePhysicalNamesFilterParameters = "errSamePhysicalNamesFilterParameters";
      public const string errSameDisplayedNamesFilterParameters = "errSameDisplayedNamesFilterParameters";
      public const string errDeleteFilter = "errDeleteFilter";

      /// <summary>
      /// Each of the seven keys from errPortalCondition to errNoTaskName is a one-to-one
      /// name-equals-value pair with no shared prefix beyond "err".
      /// </summary>
      public const string errPortalCondition = "errPortalCondition";
      public const string errLifeCycle = "errLifeCycle";
      public const string errWord = "errWord";
      public const string errWordFormating = "errWordFormating";
      public const string errNoDocName = "errNoDocName";
      public const string errNoFileName = "errNoFileName";
      public const string errNoTaskName = "errNoTaskName";

      /// <summary>
      /// strDeleteFilter here and errDeleteFilter above are different keys: the value prefix
      /// distinguishes them, so the wrong prefix would fetch the other entry.
      /// </summary>
      public const string strDeleteFilter = "strDeleteFilter";
      public const string strSaveFilterTemplate = "strSaveFilterTemplate";
      public const string strSaveFilterXMLTemplate = "strSaveFilterXMLTemplate";

      public const string errFormatImportFilter = "errFormatImportFilter";
      public const string wrnImportFilter = "wrnImportFilter";

      // резолюции
      public const string strDeleteResolution = "strDeleteResolution";
      public const string strEmptyResolutionName = "strEmptyResolutionName";
      public const string strLongResolutionName = "strLongResolutionName";
      public const string strEmptyResolutionText = "strEmptyResolutionText";
      public const string strLongResolutionText = "strLongResolutionText";
      public const string strResolutionWithSameNameExists = "strResolutionWithSameNameExists";

      public const string errDeleteResolution = "errDeleteResolution";
      public const string errCreateResolution = "errCreateResolution";

      public const string errOpenResolutions = "errOpenResolutions";
      public const string errRenameResolution = "errRenameResolution";
      public const string errChangeResolution = "errChangeResolution";

      /// <summary>
      /// NewResolutionNamePrefix keeps its name as the value, capitalised, unlike the
      /// lower-case-first keys around it.
      /// </summary>
      public const string NewResolutionNamePrefix = "NewResolutionNamePrefix";

      // перемещения карточек
      public const string errMoveDoc = "errMoveDoc";
      /// <summary>
      /// wrnMoveDocType and the later wrnMovingDocumentHasDiffererntCardType are separate keys even
      /// though both concern moving documents of another card type.
      /// </summary>
      public const string wrnMoveDocType = "wrnMoveDocType";

      public const string txtDeleteSheafs = "txtDeleteSheafs";
      public const string txtDeleteSheaf = "txtDeleteSheaf";
      public const string errSameSheaf = "errSameSheaf";
      public const string errSameFilter = "errSameFilter";
      public const string errCheckFilter = "errCheckFilter";
      public const string errSheafNoRightCreate = "errSheafNoRightCreate";
      public const string errSheafNoRightEdit = "errSheafNoRightEdit";
      public const string errSheafNoRightDelete = "errSheafNoRightDelete";

      // Групповое сохранение файлов
      public const string captionInformation = "captionInformation";
      public const string errGroupSaveFileNoAccess = "errGroupSaveFileNoAccess";
      public const string errGroupSaveFileDeleted = "errGroupSaveFileDeleted";
      public const string errGroupSaveFileVersionDeleted = "errGroupSaveFileVersionDeleted";
      public const string errGroupSaveFileStatusProhibeted = "errGroupSaveFileStatusProhibeted";
      public const string errGroupSaveFileNoRights = "errGroupSaveFileNoRights";
      public const string errGroupSaveFileIO = "errGroupSaveFileIO";
      public const string captionSaveFilesAs = "captionSaveFilesAs";
      public const string txtGroupSaveFileSuccess = "txtGroupSaveFileSuccess";
      public const string msgGroupSaveFilesError = "msgGroupSaveFilesError";
      public const string captionGroupSaveFilesErrorList = "captionGroupSaveFilesErrorList";
      public const string msgGroupSaveFilesProgress = "msgGroupSaveFilesProgress";
      public const string msgGroupSaveFilesProgressHint = "msgGroupSaveFilesProgressHint";
      /// <summary>
      /// msgConvertFileProgress and the two msgConvertSeveralFiles... keys below are separate
      /// single-file and multi-file entries; the Hint variant adds "Hint" to the value as well as
      /// the name.
      /// </summary>
      public const string msgConvertFileProgress = "msgConvertFileProgress";

      public const string msgConvertSeveralFilesProgress = "msgConvertSeveralFilesProgress";
      public const string msgConvertSeveralFilesProgressHint = "msgConvertSeveralFilesProgressHint";

      public const string textFilterParameterDeleting = "textFilterParameterDeleting";
      public const string textFilterParameterChanging = "textFilterParameterChanging";
      public const string errIncorrectFilterSQLText = "errIncorrectFilterSQLText";
      public const string errUnableToSaveTypeFilter = "errUnableToSaveTypeFilter";

      /// <summary>
      /// errCheckLastDaysCount stands alone between filter and search-folder keys; its value is
      /// simply its name.
      /// </summary>
      public const string errCheckLastDaysCount = "errCheckLastDaysCount";

      public const string errCheckSearchFolderName = "errCheckSearchFolderName";
      public const string errCheckSearchFolderFilter = "errCheckSearchFolderFilter";
      public const string errSearchFolderName = "errSearchFolderName";
      public const string errSameSearchFolder = "errSameSearchFolder";
      public const string errSearchFolderDeletedFilter = "errSearchFolderDeletedFilter";
      public const string errSearchFolderNonParamFilter = "errSearchFolderNonParamFilter";
      /// <summary>
      /// errNonParametrizedFiltersCanUseOnly and errSearchFolderNonParamFilter cover similar ground
      /// with different wording and are two separate keys.
      /// </summary>
      public const string errNonParametrizedFiltersCanUseOnly = "errNonParametrizedFiltersCanUseOnly";

      public const string errCheckInstructionFolderName = "errCheckInstructionFolderName";
      public const string errCheckInstructionFolderTypes = "errCheckInstructionFolderTypes";
      public const string wrnInstructionFolderTypesChanged = "wrnInstructionFolderTypesChanged";
      public const string wrnInstructionArchiveFolderTypesChanged = "wrnInstructionArchiveFolderTypesChanged";
      public const string errUserFolderTypesNoMatchInstruction = "errUserFolderTypesNoMatchInstruction";
      public const string errCannotMoveToFolder = "errCannotMoveToFolder";
      public const string errInstructionAlreadyExistsInFolder = "errInstructionAlreadyExistsInFolder";
      public const string errInstructionAlreadyExistsInBranch = "errInstructionAlreadyExistsInBranch";
      /// <summary>
      /// The errInstructionAlready... trio differs only in the last word (InFolder, InBranch,
      /// Done), so each value must be chosen by exact text.
      /// </summary>
      public const string errInstructionAlreadyDone = "errInstructionAlreadyDone";

      public const string errCheckConsolidatedInstructionFolderFilter = "errCheckConsolidatedInstructionFolderFilter";
      public const string errConsolidatedFolderName = "errConsolidatedFolderName";
      public const string errCheckForCorrectDatePeriod = "errCheckForCorrectDatePeriod";
      /// <summary>
      /// The names end in Since and Till, but the values end in "Start" and "End":
      /// errCheckForBlankDatePeriodSince is "errCheckForBlankDatePeriodStart", and the same mapping
      /// holds for the next three constants.
      /// </summary>
      public const string errCheckForBlankDatePeriodSince = "errCheckForBlankDatePeriodStart";
      public const string errCheckForBlankDatePeriodTill = "errCheckForBlankDatePeriodEnd";
      public const string errCheckForCorrectDatePeriodSince = "errCheckForCorrectDatePeriodStart";
      public const string errCheckForCorrectDatePeriodTill = "errCheckForCorrectDatePeriodEnd";
      /// <summary>
      /// The Year keys, unlike the DatePeriod ones above, keep Start and End in both name and
      /// value, and errCheckForCorrectYears adds one key for the pair as a whole.
      /// </summary>
      public const string errCheckForBlankYearStart = "errCheckForBlankYearStart";
      public const string errCheckForBlankYearEnd = "errCheckForBlankYearEnd";
      public const string errCheckForCorrectYearStart = "errCheckForCorrectYearStart";
      public const string errCheckForCorrectYearEnd = "errCheckForCorrectYearEnd";
      public const string errCheckForCorrectYears = "errCheckForCorrectYears";

      /// <summary>
      /// The errCheckDocCopy..., errValidateDocCopy... and the single
      /// wrnValidateDocCopyDublicateNumber keys are separate entries; the "err" and "wrn" prefixes
      /// mark different keys, not variants of one.
      /// </summary>
      public const string errCheckDocCopyCount = "errCheckDocCopyCount";
      public const string errCheckDocCopyDateCreate = "errCheckDocCopyDateCreate";
      public const string errCheckDocCopyDateDestroy = "errCheckDocCopyDateDestroy";
      public const string errValidateDocCopyDateDestroy = "errValidateDocCopyDateDestroy";
      public const string errValidateDocCopyDateWriteOff = "errValidateDocCopyDateWriteOff";
      public const string wrnValidateDocCopyDublicateNumber = "wrnValidateDocCopyDublicateNumber";
      public const string errCheckDocCopyDateWriteOff = "errCheckDocCopyDateWriteOff";
      public const string errCheckDocCopyIssueWriteOff = "errCheckDocCopyIssueWriteOff";
      public const string errCheckDocCopyStateForWritingOff = "errCheckDocCopyStateForWritingOff";
      public const string errCheckDocCopyRightForWritingOff = "errCheckDocCopyRightForWritingOff";
      public const string errCheckDocCopyRightForDestroy = "errCheckDocCopyRightForDestroy";
      public const string errCheckDocCopyRightForDelete = "errCheckDocCopyRightForDelete";
      public const string errCheckDocCopySheafsForDelete = "errCheckDocCopySheafsForDelete";

      /// <summary>
      /// The errUnableTo...DocCopy keys name one operation and one copy state each, for example
      /// WriteOff with Deleted or with New, giving separate keys per combination.
      /// </summary>
      public const string errUnableToCreateNewDocCopy = "errUnableToCreateNewDocCopy";
      public const string errUnableToModifyDeletedDocCopy = "errUnableToModifyDeletedDocCopy";
      public const string errUnableToWriteOffDeletedDocCopy = "errUnableToWriteOffDeletedDocCopy";
      public const string errUnableToWriteOffNewDocCopy = "errUnableToWriteOffNewDocCopy";
      public const string errUnableToDestroyDeletedDocCopy = "errUnableToDestroyDeletedDocCopy";
      public const string errUnableToLockDocCopy = "errUnableToLockDocCopy";

      // открытие файлов
      public const string errReregisterDocumentError = "errReregisterDocumentError";

      /// <summary>
      /// wrnFilesStatusView and wrnFileStatusView differ only by the plural "s", and both are
      /// separate keys, as are wrnFileStatusOpen and wrnFileStatusView.
      /// </summary>
      public const string wrnSearchAbort = "wrnSearchAbort";
      public const string wrnFilesStatusView = "wrnFilesStatusView";
      public const string wrnFileStatusView = "wrnFileStatusView";
      public const string wrnFileStatusOpen = "wrnFileStatusOpen";
      public const string errFileSaveViewRights = "errFileSaveViewRights";
      public const string errFileViewRights = "errFileViewRights";
      public const string errDocServerFileNotFound = "errDocServerFileNotFound";
      public const string errFileOpenViewRights = "errFileOpenViewRights";
      public const string errFileOpenError = "errFileOpenError";

      /// <summary>
      /// qstFilesReadAccessDenied is a question key while the two wrnAllFiles... keys are warnings;
      /// wrnAllFilesReadAccessDeniedOp differs from its neighbour only by the "Op" suffix.
      /// </summary>
      public const string qstFilesReadAccessDenied = "qstFilesReadAccessDenied";
      public const string wrnAllFilesReadAccessDeniedOp = "wrnAllFilesReadAccessDeniedOp";
      public const string wrnAllFilesReadAccessDenied = "wrnAllFilesReadAccessDenied";

      // удаление Версий файлов
      public const string wrnVersionStatusDelete = "wrnVersionStatusDelete";
      public const string errVersionDeleteRights = "errVersionDeleteRights";
      public const string errVersionDeleteDocumentDeleted = "errVersionDeleteDocumentDeleted";

      // работа с файлами
      public const string wrnFileStatusDelete = "wrnFileStatusDelete";
      /// <summary>
      /// The Archived and LogicalDeleted keys pair up per operation (Delete, VersionDelete, Add,
      /// EditFor), eight keys in all, each with its own value.
      /// </summary>
      public const string errFileDeleteDocumentArchived = "errFileDeleteDocumentArchived";
      public const string errFileVersionDeleteDocumentArchived = "errFileVersionDeleteDocumentArchived";
      public const string errFileAddDocumentArchived = "errFileAddDocumentArchived";
      public const string errFileEditForDocumentArchived = "errFileEditForDocumentArchived";
      public const string errFileDeleteDocumentLogicalDeleted = "errFileDeleteDocumentLogicalDeleted";
      public const string errFileVersionDeleteDocumentLogicalDeleted = "errFileVersionDeleteDocumentLogicalDeleted";
      public const string errFileAddDocumentLogicalDeleted = "errFileAddDocumentLogicalDeleted";
      public const string errFileEditForDocumentLogicalDeleted = "errFileEditForDocumentLogicalDeleted";

      /// <summary>
      /// The name starts with capital Q and the value with "qst", so the lower-case value is the
      /// exact key.
      /// </summary>
      public const string QstSendToMailClientAgain = "qstSendToMailClientAgain";

      public const string wrnDelFileDocLocked = "wrnDelFileDocLocked";
      public const string wrnDelVersionDocLocked = "wrnDelVersionDocLocked";

      public const string errFileDeleteRights = "errFileDeleteRights";

      public const string wrnFileStatusEdit = "wrnFileStatusEdit";
      public const string wrnDifferentFileExtensions = "wrnDifferentFileExtensions";
      public const string errFileEditRights = "errFileEditRights";
      public const string errFileHasNoContent = "errFileHasNoContent";
      /// <summary>
      /// The ...WasDeleted keys come in File and FileVersion forms for Open, Save, Edit and
      /// Property; the value always equals the name, so adding one operation means adding two
      /// constants.
      /// </summary>
      public const string errFileOpenWasDeleted = "errFileOpenWasDeleted";
      public const string errFileSaveWasDeleted = "errFileSaveWasDeleted";
      public const string errFileEditWasDeleted = "errFileEditWasDeleted";
      public const string errFilePropertyWasDeleted = "errFilePropertyWasDeleted";
      public const string errFileVersionPropertyWasDeleted = "errFileVersionPropertyWasDeleted";
      public const string errFileVersionOpenWasDeleted = "errFileVersionOpenWasDeleted";
      public const string errFileVersionSaveWasDeleted = "errFileVersionSaveWasDeleted";
      public const string errFileVersionEditWasDeleted = "errFileVersionEditWasDeleted";

      public const string errFailedLaunchApp = "errFailedLaunchApp";
      public const string errFileCreationFailed = "errFileCreationFailed";
      public const string errFileAttachDenied = "errFileAttachDenied";
      public const string wrnFileAttachDocLocked = "wrnFileAttachDocLocked";
      public const string wrnMaxFileSize = "wrnMaxFileSize";

      /// <summary>
      /// SheafTypesNotRegistered has no prefix in its value, unlike most message keys in this
      /// region.
      /// </summary>
      public const string SheafTypesNotRegistered = "SheafTypesNotRegistered";


      public const string errChangesNotSaved = "errChangesNotSaved";

      public const string errMoveDocRights = "errMoveDocRights";
      public const string errMoveDocumentsRights = "errMoveDocumentsRights";
      public const string errUnableLockToMoveToJournal = "errUnableLockToMoveToJournal";

      // archiving documents
      public const string qstMoveToArchiveDocument = "qstMoveToArchiveDocument";
      public const string errUnableLockToMoveToArchive = "errUnableLockToMoveToArchive";
      public const string errMoveDocToArchiveRights = "errMoveDocToArchiveRights";
      public const string errMoveToArchiveDocumentAlreadyArchived = "errMoveToArchiveDocumentAlreadyArchived";
      public const string errMoveToArchiveDocumentDeleted = "errMoveToArchiveDocumentDeleted";
      public const string errMoveDocumentArchived = "errMoveDocumentArchived";
      public const string errMoveDocumentDeleted = "errMoveDocumentDeleted";
      public const string errActionDocumentDeleted = "errActionDocumentDeleted";
      public const string errDocumentsAreNotInOneJournal = "errDocumentsAreNotInOneJournal";
      public const string wrnMovingDocumentHasDiffererntCardType = "wrnMovingDocumentHasDiffererntCardType";
      public const string errMovingDocumentsCancelled = "errMovingDocumentsCancelled";
      public const string errDocumentNotFoundInSystem = "errDocumentNotFoundInSystem";
      public const string errUndeleteDocumentAlreadyRestored = "errUndeleteDocumentAlreadyRestored";
      public const string errActionDocumentAlreadyArchived = "errActionDocumentAlreadyArchived";
      public const string qstMoveToArchiveDocumentWithInstruction = "qstMoveToArchiveDocumentWithInstruction";
      public const string msgMoveToArchiveDocumentCompleted = "msgMoveToArchiveDocumentCompleted";
      public const string errMoveToArchiveDocument = "errMoveToArchiveDocument";

      // restoring documents from archive
      public const string qstRestoreDocumentFromArchive = "qstRestoreDocumentFromArchive";
      public const string errRestoreDocumentFromArchiveRights = "errRestoreDocumentFromArchiveRights";
      public const string errRestoreDocumentFromArchiveUnableLock = "errRestoreDocumentFromArchiveUnableLock";
      public const string errRestoreDocumentFromArchiveDeleted = "errRestoreDocumentFromArchiveDeleted";
      public const string errRestoreDocumentFromArchiveAlreadyRestored = "errRestoreDocumentFromArchiveAlreadyRestored";
      public const string msgRestoreDocumentFromArchiveCompleted = "msgRestoreDocumentFromArchiveCompleted";
      public const string errRestoreDocumentFromArchive = "errRestoreDocumentFromArchive";

      // deleting documents
      public const string qstDeleteDocumentFolder = "qstDeleteDocumentFolder";
      public const string qstDeleteSearchFolder = "qstDeleteSearchFolder";
      public const string qstDeleteDocumentCopy = "qstDeleteDocumentCopy";

      public const string qstWriteOffDocCopyInSameIssue = "qstWriteOffDocCopyInSameIssue";
      public const string errUnableToDeleteDocumentCopy = "errUnableToDeleteDocumentCopy";
      public const string errLockDocumentFolder = "errLockDocumentFolder";
      public const string errDeleteVersionWithInstruction = "errDeleteVersionWithInstruction";

      // errors
      public const string errDocumentDeleted = "errDocumentDeleted";

      /// <summary>
      /// errDataReceive is distinct from errReceiveData near the top of the class, even though both
      /// use the same words.
      /// </summary>
      public const string errDataReceive="errDataReceive";


      //ярлык
      public const string captionMoveShortcut = "captionMoveShortcut";
      public const string txtMoveShortcut = "txtMoveShortcut";

      public const string errCaption = "errCaption";

      public const string errDocSignFailed = "errDocSignFailed";
      public const string errWrongSID = "errWrongSID";
      /// <summary>
      /// errDocumentWasDeleted, errDeletedDocument and errDocumentDeleted in the errors block above
      /// are three different keys for similar meanings.
      /// </summary>
      public const string errDocumentWasDeleted = "errDocumentWasDeleted";
      public const string errDeletedDocument = "errDeletedDocument";
      public const string errWriteOffDocDeleted = "errWriteOffDocDeleted";
      public const string errCreateShortCutDocDeleted = "errCreateShortCutDocDeleted";
      public const string errWrongAccessLevel = "errWrongAccessLevel";
      public const string errUnableToOpenDeletedFile = "errUnableToOpenDeletedFile";
      public const string errUnableToOpenDeletedFileVersion = "errUnableToOpenDeletedFileVersion";
      public const string wrnFilePreviewAccessLevel = "wrnFilePreviewAccessLevel";
      public const string errFileSaveWrongAccessLevel = "errFileSaveWrongAccessLevel";
      public const string errFilePropertiesWrongAccessLevel = "errFilePropertiesWrongAccessLevel";
      public const string msgDocOperAlreadySigned = "msgDocOperAlreadySigned";
      public const string errTakeForWork = "errTakeForWork";
      public const string errTakeForWorkNotActive = "errTakeForWorkNotActive";
      public const string errInstructionRecall = "errInstructionRecall";
      public const string errRecallNotActive = "errRecallNotActive";
      /// <summary>
      /// The name says errNoBaseTask, but the value is "msgRelationObj", so the key carries a "msg"
      /// prefix and shares no words with the name.
      /// </summary>
      public const string errNoBaseTask = "msgRelationObj";

      // общие вещи
      public const string errUnableToDeleteLockedDocumentSheafs = "errUnableToDeleteLockedDocumentSheafs";
      /// <summary>
      /// The value uses a "str" prefix ("strShortcutAlreadyExists") although the name uses "err".
      /// </summary>
      public const string errShortcutAlreadyExists = "strShortcutAlreadyExists";

      // словарь
      public const string txtBarButtonVocabularyClose2 = "barButtonVocClose2";
      /// <summary>
      /// This and the txt constant just above share the stem "barButtonVocClose2" and differ only
      /// by the "Hint" suffix; hintBarButtonVocClose below uses the stem without the 2.
      /// </summary>
      public const string hintBarButtonVocabularyClose2 = "barButtonVocClose2Hint";
      public const string hintBarButtonVocClose = "barButtonVocCloseHint";
      /// <summary>
      /// The name adds "err" while the value is "msgVocabularySave".
      /// </summary>
      public const string errMsgVocabularySave = "msgVocabularySave";
      public const string wrnCheckEmptyFields = "wrnCheckEmptyFields";

      public const string errIncorrectPathReportTemplate = "errIncorrectPathReportTemplate";
      public const string errFindReportTemplate = "errFindReportTemplate";

      public const string errUnknownCreateReport = "errUnknownCreateReport";
      public const string errCreateReportCheckRights = "errCreateReportCheckRights";
      public const string errCreateReport = "errCreateReport";
      public const string errCreateReportOpenFile = "errCreateReportOpenFile";
      public const string errCreateReportAborted = "errCreateReportAborted";

      public const string wrnReceiversWithoutAccessToFiles = "wrnReceiversWithoutAccessToFiles";
      public const string captionSendingMessage = "captionSendingMessage";
      /// <summary>
      /// Both names end in Col but the values drop it, and captionFullFileNameCol also drops
      /// "Full": its value is "captionFileName".
      /// </summary>
      public const string captionReceiverNameCol = "captionReceiverName";
      public const string captionFullFileNameCol = "captionFileName";
      public const string errWrongMailFormat = "errWrongMailFormat";

      //папки
      public const string errFolderNotExists = "errFolderNotExists";
      public const string errCreateFolderCheckRights = "errCreateFolderCheckRights";
      public const string errDeleteFolderCheckRights = "errDeleteFolderCheckRights";
      public const string errDeleteFolderCascadeCheckRights = "errDeleteFolderCascadeCheckRights";
      public const string errChangeFolderCheckRights = "errChangeFolderCheckRights";
      public const string errAddShortcutFolderCheckRights = "errAddShortcutFolderCheckRights";
      public const string wrnNeedChooseSearchFolderFilter = "wrnNeedChooseSearchFolderFilter";
      public const string errWrongConsolidatedInstructionFolderFilter = "errWrongConsolidatedInstructionFolderFilter";
      public const string errDeleteShortcutFolderCheckRights = "errDeleteShortcutFolderCheckRights";

      public const string errMoveFolderCheckRights = "errMoveFolderCheckRights";

      //задачи
      public const string errDeleteTaskLock = "errDeleteTaskLock";

      /// <summary>
      /// wrnFileLockedByAnotherUser and qstFileEditLockedByAnotherUser share most of their text but
      /// are a warning key and a question key respectively.
      /// </summary>
      public const string wrnFileLockedByAnotherUser = "wrnFileLockedByAnotherUser";
      public const string qstFileEditLockedByAnotherUser = "qstFileEditLockedByAnotherUser";
      public const string qstFileEditLogicalDeleted = "qstFileEditLogicalDeleted";
      public const string qstFileEditRightDenied = "qstFileEditRightDenied";
      public const string qstFileEditStatusDenied = "qstFileEditStatusDenied";
      public const string qstFileEditArchived = "qstFileEditArchived";
      /// <summary>
      /// QstSaveFileProperties capitalises Q in the name only; the value starts with "qst".
      /// </summary>
      public const string QstSaveFileProperties = "qstSaveFileProperties";
      public const string qstOpenLastVersionsInMessage = "qstOpenLastVersionsInMessage";
      public const string qstOpenLastVersionsInReport = "qstOpenLastVersionsInReport";
      public const string textCheckVersionsInMessage = "textCheckVersionsInMessage";
      public const string textCheckVersionsInReport = "textCheckVersionsInReport";

      /// <summary>
      /// errorCardVersionNotFound uses the full word "error" as its prefix, unlike the "err" used
      /// elsewhere; the value matches the name exactly.
      /// </summary>
      public const string errorCardVersionNotFound = "errorCardVersionNotFound";
      public const string wrnDocumentBlocked = "wrnDocumentBlocked";
      public const string wrnDocumentBlockedArchive = "wrnDocumentBlockedArchive";
      public const string wrnFilesBlocked = "wrnFilesBlocked";
      /// <summary>
      /// The three errRegisterDocumentFromXml... keys are the general case plus NotXml and
      /// WrongFormat, each a separate key.
      /// </summary>
      public const string errRegisterDocumentFromXml = "errRegisterDocumentFromXml";
      public const string errRegisterDocumentFromXmlNotXml = "errRegisterDocumentFromXmlNotXml";
      public const string errRegisterDocumentFromXmlWrongFormat = "errRegisterDocumentFromXmlWrongFormat";
      public const string qstSelectJournal = "qstSelectJournal";

      public const string errDocumentEditRights = "errDocumentEditRights";
      public const string errDocumentBlocked = "errDocumentBlocked";

      public const string errDocumentLockFailed = "errDocumentLockFailed";
      public const string errDocumentLockedByAnotherUser = "errDocumentLockedByAnotherUser";

      // перемещение карточек
      public const string errMovingDocumentWasDeleted = "errMovingDocumentWasDeleted";
      public const string errMovingDocumentWasMovedToArchieve = "errMovingDocumentWasMovedToArchieve";
      public const string errMovingDocumentIsInTargetJournal = "errMovingDocumentIsInTargetJournal";
      public const string errMovingDocumentsFromJournalRights = "errMovingDocumentsFromJournalRights";
      public const string wrnPartOfDocumentsFailedCheck = "wrnPartOfDocumentsFailedCheck";
      public const string wrnPartOfDocumentsHasDifferentRegCardType = "wrnPartOfDocumentsHasDifferentRegCardType";
      public const string msgMovedDocumentsCountProgress = "msgMovedDocumentsCountProgress";
      public const string msgWaitForMovingDocuments = "msgWaitForMovingDocuments";
      public const string errAllOfDocumentsFailedCheck = "errAllOfDocumentsFailedCheck";
      public const string msgMovedDocumentsCountTotal = "msgMovedDocumentsCountTotal";
      /// <summary>
      /// MoveDocumentsCheckForm keeps its capitalised name as its value and has no message prefix.
      /// </summary>
      public const string MoveDocumentsCheckForm = "MoveDocumentsCheckForm";

      // регистрация документа
      public const string errNoFileCreateRight = "errNoFileCreateRight";
      public const string errDocFilesNotFound = "errDocFilesNotFound";
      public const string msgDocumentRegisteredSuccessfully = "msgDocumentRegisteredSuccessfully";
      public const string msgDocumentUpdatedSuccessfully = "msgDocumentUpdatedSuccessfully";
      public const string errJournalNoAnyForDocumentRegistration = "errJournalNoAnyForDocumentRegistration";
      public const string errDocumentUpdateInJournal = "errDocumentUpdateInJournal";

      // контент документа из файла, файл документа из контента
      public const string errDocumentContentExportFailed = "errDocumentContentExportFailed";
      public const string errDocumentContentSaveFailed = "errDocumentContentSaveFailed";
      public const string errDocumentFileSaveFailed = "errDocumentFileSaveFailed";

      public const string ReportFormHeadline="ReportFormHeadline";

      public const string msgWaitFormDistribInstr = "msgWaitFormDistribInstr";

      public const string errUnexpected = "errUnexpected";

      /// <summary>
      /// strSaveDefInstructionValueChanges and strSaveConsolidatedInstructionFolderFilter are "str"
      /// keys, unlike the "qst" prompts further down.
      /// </summary>
      public const string strSaveDefInstructionValueChanges = "strSaveDefInstructionValueChanges";
      public const string strSaveConsolidatedInstructionFolderFilter = "strSaveConsolidatedInstructionFolderFilter";

      public const string wrnImpossibleReplaceInstructionBecauseOfState = "wrnImpossibleReplaceInstructionBecauseOfState";

      public const string errInstructionReplaceLock = "errInstructionReplaceLock";
      public const string errInstructionRedirectLock = "errInstructionRedirectLock";

      public const string errReportRedirectLock = "errReportRedirectLock";
      public const string errReportRepeatLock = "errReportRepeatLock";

      /// <summary>
      /// The Msg and Wrn names start with capitals, but the values start with "msg" and "wrn".
      /// </summary>
      public const string MsgDocNameNotRecognized = "msgDocNameNotRecognized";
      public const string WrnDocNotExistsWasDeleted = "wrnDocNotExistsWasDeleted";
      public const string WrnDocFilesWereRemoved = "wrnDocFilesWereRemoved";

      /// <summary>
      /// ReadOnlyCaption drops "Caption" in its value, which is just "ReadOnly".
      /// </summary>
      public const string ReadOnlyCaption = "ReadOnly";
      public const string WrnSessionInvalidated = "wrnSessionInvalidated";
      /// <summary>
      /// The wrnChangePassword... keys cover each empty field, a mismatch, a wrong old password and
      /// a general error with details, and are followed by one success key.
      /// </summary>
      public const string wrnChangePasswordOldPasswordEmpty = "wrnChangePasswordOldPasswordEmpty";
      public const string wrnChangePasswordNewPasswordEmpty = "wrnChangePasswordNewPasswordEmpty";
      public const string wrnChangePasswordConfigrmPasswordEmpty = "wrnChangePasswordConfigrmPasswordEmpty";
      public const string wrnChangePasswordPasswordNotConfirmed = "wrnChangePasswordPasswordNotConfirmed";
      public const string wrnChangePasswordWrongOldPassword = "wrnChangePasswordWrongOldPassword";
      public const string wrnChangePasswordError = "wrnChangePasswordError";
      public const string wrnChangePasswordErrorDetails = "wrnChangePasswordErrorDetails";
      public const string infoChangePasswordSuccess = "infoChangePasswordSuccess";

      public const string wrnFileNameIsTooLong = "wrnFileNameIsTooLong";

      /// <summary>
      /// Список получателей, для которых была запрещена отправка из-за недостаточных прав
      /// </summary>
      public const string WrnListDeniedReceivers = "wrnListDeniedReceivers";
      /// <summary>
      /// ErrFileAdd capitalises E in the name only; the value is "errFileAdd".
      /// </summary>
      public const string ErrFileAdd = "errFileAdd";

      public const string UsrErrGetFenreMex = "usrErrGetFenreMex";

      public const string UsrErrGetFileFromScanner = "usrErrGetFileFromScanner";

      public const string UsrErrFileScan="usrErrFileScan";

      public const string QstSaveTemlateDirectory = "qstSaveTemlateDirectory";

      public const string InfoSaveTemlateDirectory = "infoSaveTemlateDirectory";

      /// <summary>
      /// QstSave and QstSaveInstructionFolder have "str" values ("strSave",
      /// "strSaveInstructionFolder"), while QstSaveFileVersion and QstSaveDocOperationProperties
      /// below have "qst" values, so the name prefix does not show which prefix the key has.
      /// </summary>
      public const string QstSave = "strSave";

      public const string QstSaveInstructionFolder = "strSaveInstructionFolder";

      public const string QstSaveFileVersion = "qstSaveFileVersion";

      public const string QstSaveDocOperationProperties = "qstSaveDocOperationProperties";

      /// <summary>
      /// The info... keys from here onward are plain name-equals-value pairs; infoViewRightDenied
      /// and errFileViewRights are unrelated keys.
      /// </summary>
      public const string infoViewRightDenied = "infoViewRightDenied";

      public const string infoWasDeleted = "infoWasDeleted";

      public const string infoWasLocked = "infoWasLocked";

      public const string infoUnsuportedFormat = "infoUnsuportedFormat";

      public const string infoPDFATooLarge = "infoPDFATooLarge";

      public const string errFileAlreadyExist = "errFileAlreadyExist";

      public const string infoCannotAddPDFA = "infoCannotAddPDFA";

      public const string infoCancelAdding = "infoCancelAdding";

      public const string infoErrorAdding = "infoErrorAdding";

      /// <summary>
      /// infPDFACreatedSuccesful and infOnePDFACreatedSuccesful differ only by "One", as do the
      /// later error and warning pairs for all or some files.
      /// </summary>
      public const string infPDFACreatedSuccesful = "infPDFACreatedSuccesful";

      public const string infOnePDFACreatedSuccesful = "infOnePDFACreatedSuccesful";

      public const string errOnePDFACreatedError = "errOnePDFACreatedError";

      public const string wrnErrorCreatedAllPDFA = "wrnErrorCreatedAllPDFA";

      public const string wrnErrorCreatedSomePDFA = "wrnErrorCreatedSomePDFA";

      public const string infErrorCreatedSomePDFA = "infErrorCreatedSomePDFA";

      public const string errPDFAConvrersionDeletedFile = "errPDFAConvrersionDeletedFile";

      public const string wrnPDFAConversionLockedFile = "wrnPDFAConversionLockedFile";

      public const string wrnPDFAConversionUnsuportedFormat = "wrnPDFAConversionUnsuportedFormat";

      public const string msgSuportedFormatForConvertion = "msgSuportedFormatForConvertion";

      public const string errDeniedViewFileConvertPDFA = "errDeniedViewFileConvertPDFA";

      public const string wrnSeveralProblemConversionToPDFA = "wrnSeveralProblemConversionToPDFA";

      public const string infoSeveralProblemConversionToPDFA = "infoSeveralProblemConversionToPDFA";

      public const string wrnProblemConversionToPDFA = "wrnProblemConversionToPDFA";

      public const string wrnMSOfficeRequiredForConversionToPDFA = "wrnMSOfficeRequiredForConversionToPDFA";

      public const string wrnMSOfficeRequired = "wrnMSOfficeRequired";

      public const string wrnAddExistingFileNameToDocument = "wrnAddExistingFileNameToDocument";

      public const string captionQuestion = "captionQuestion";

      public const string captionWarning = "captionWarning";

      public const string UsedByAnotherProcessErrMessage = "usedByAnotherProcessErrMessage";

      /// <summary>
      /// ConvertedFileCommentFomat keeps its name as its value, including the spelling "Fomat".
      /// </summary>
      public const string ConvertedFileCommentFomat = "ConvertedFileCommentFomat";
      

      #region Url

      /// <summary>
      /// The Url region holds three errUrlEntity... keys plus copy-related keys; regions affect
      /// only editor folding, so moving a constant across them changes nothing at run time.
      /// </summary>
      public const string errUrlEntityMappingFailed = "errUrlEntityMappingFailed";
      public const string errUrlEntityCardOpeningDeniedById = "errUrlEntityCardOpeningDeniedById";
      public const string errUrlEntityAccessDenied = "errUrlEntityAccessDenied";

      public const string errCopyingDeletedObjectUrl = "errCopyingDeletedObjectUrl";
      public const string txtCopyUrl = "txtCopyUrl";
      public const string txtNoUrl = "txtNoUrl";

      #endregion


      #region Task

      public const string TaskProperties = "TaskProperties";

      /// <summary>
      /// The value is "(32) ObjectType_Task", with a parenthesised prefix and a space before the
      /// word, and the whole string, including that prefix, is the key.
      /// </summary>
      public const string imgProperty_Task = "(32) ObjectType_Task";
      public const string lblObjectType_Task = "lblObjectType_Task";
      public const string txtTaskContainsFormat = "txtTaskContainsFormat";

      #endregion Task

      #region EDS


      /// <summary>
      /// EDSRelpacedSignerFmt is the only member of this first EDS region; a second EDS region
      /// appears further down, since region names need not be unique.
      /// </summary>
      public const string EDSRelpacedSignerFmt = "EDSRelpacedSignerFmt";

      #endregion EDS

      #region SQL фильтры

      /// <summary>
      /// errIncorrectSqlFilter is distinct from errIncorrectFilterSQLText in the filter block
      /// above; the two differ in wording and case.
      /// </summary>
      public const string errIncorrectSqlFilter = "errIncorrectSqlFilter";
      public const string wrnOpenDeletedTask = "wrnOpenDeletedTask";

      #endregion SQL фильтры

      public const string CaptionSelectJournalForm = "captionSelectJournalForm";
      /// <summary>
      /// The name is btnOk, but the value ends in upper-case "OK".
      /// </summary>
      public const string btnOk = "btnOK";
      public const string btnYes = "btnYes";
      public const string btnNo = "btnNo";
      public const string btnDetails = "btnDetails";
      public const string msgNoDoublesFound = "msgNoDoublesFound";
      public const string msgDoubleFindCompleted = "msgDoubleFindCompleted";
      public const string msgDoubleFindInterrupted = "msgDoubleFindInterrupted";
      public const string msgCurrentlyEditFilesOpenError = "msgCurrentlyEditFilesOpenError";
      public const string msgCurrentlyEditFilesOpenErrorDetails = "msgCurrentlyEditFilesOpenErrorDetails";
      public const string captionErrorMakeActiveInstructionList = "captionErrorMakeActiveInstructionList";
      public const string captionErrorMoveArchiveInstructionList = "captionErrorMoveArchiveInstructionList";
      public const string captionErrorMoveToFolderInstructionList = "captionErrorMoveToFolderInstructionList";
      public const string msgErrorMakeActiveFormat = "msgErrorMakeActiveFormat";
      public const string msgErrorMoveToArchiveFormat = "msgErrorMoveToArchiveFormat";
      public const string msgErrorMoveToFolderFormat = "msgErrorMoveToFolderFormat";
      public const string msgSuccessMakeActiveFormat = "msgSuccessMakeActiveFormat";
      public const string msgSuccessMoveToArchiveFormat = "msgSuccessMoveToArchiveFormat";
      public const string msgSuccessMoveToFolderFormat = "msgSuccessMoveToFolderFormat";
      public const string msgSuccessTakeReportFormat = "msgSuccessTakeReportFormat";
      public const string msgErrorTakeReportFormat = "msgErrorTakeReportFormat";
      public const string captionErrorTakeReportInstructionList = "captionErrorTakeReportInstructionList";

      public const string errMailEDSReportNotPointed = "errMailEDSReportNotPointed";

      public const string errUnknownReportTemplate = "errUnknownReportTemplate";
      public const string errTemplateDirNotFound = "errTemplateDirNotFound";
      public const string errTemplateFileNotFound = "errTemplateFileNotFound";

      /// <summary>
      /// InstructionNotice and InstructionTask have the short values "txtNotice" and "txtTask",
      /// without the Instruction part of the name.
      /// </summary>
      public const string InstructionNotice = "txtNotice";
      public const string InstructionTask = "txtTask";


      public const string tabPageInstruction = "tabPageInstruction";

      //Названия кнопок
      public const string Notes = "barButtonInstructionNotes";

      //общие
      public const string ToolTipSuffix = "ToolTip";
      /// <summary>
      /// ToolTipSuffix and this suffix match the ends of keys elsewhere: "takeInWork" plus
      /// "ToolTip" gives takeInWorkToolTip, and plus "ToolTipTitle" gives takeInWorkToolTipTitle,
      /// both declared below.
      /// </summary>
      public const string ToolTipTitleSuffix = "ToolTipTitle";
      public const string Person = "Person";
      public const string PersonalFilters = "PersonalFilters";
      public const string Common = "Common";
      public const string CommonFilters = "CommonFilters";
      public const string Forward = "Forward";
      public const string Back = "Back";
      public const string Everywhere = "Everywhere";
      public const string AllItemsText = "AllItemsText";
      public const string AllVisibleItemsText = "AllVisibleItemsText";
      public const string btnFindFurther = "btnFindFurther";
      public const string btnFindAll = "btnFindAll";
      public const string btnFindAllElem = "btnFindAllElem";

      //для текста в тулбарах форм
      public const string toolTipCollapse = "toolTipCollapse";
      public const string toolTipCollapseTitle = "toolTipCollapseTitle";
      public const string toolTipExpand = "toolTipExpand";
      public const string toolTipExpandTitle = "toolTipExpandTitle";
      public const string toolTipDate = "toolTipDate";
      public const string toolTipDateTitle = "toolTipDateTitle";
      public const string toolTipFilter = "toolTipFilter";
      public const string toolTipFilterTitle = "toolTipFilterTitle";
      public const string toolTipSearch = "toolTipSearch";
      public const string toolTipSearchTitle = "toolTipSearchTitle";

      public const string btnAgain = "btnAgain";
      public const string btnCreateDocCopy = "btnCreateDocCopy";
      public const string btnSaveDocCopy = "btnSaveDocCopy";

      #region Панель фильтров

      /// <summary>
      /// The five filter-panel bar-button keys share the stem "barButtonFilterPanel" and differ
      /// only by the action word.
      /// </summary>
      public const string barButtonFilterPanelFind = "barButtonFilterPanelFind";
      public const string barButtonFilterPanelApplyFilter = "barButtonFilterPanelApplyFilter";
      public const string barButtonFilterPanelRepealFilter = "barButtonFilterPanelRepealFilter";
      public const string barButtonFilterPanelClearFilter = "barButtonFilterPanelClearFilter";
      public const string barButtonFilterPanelCancelFilter = "barButtonFilterPanelCancelFilter";

      #endregion

      #region Перетаскивание документов в журнал

      /// <summary>
      /// barButtonRegDocumentOnProject and barButtonDocumentReregisterHint share the barButton
      /// prefix, but only the second carries the Hint suffix.
      /// </summary>
      public const string barButtonRegDocumentOnProject = "barButtonRegDocumentOnProject";
      public const string barButtonDocumentReregisterHint = "barButtonDocumentReregisterHint";

      #endregion

      #region DocCopy

      //надписи на форме копии документа
      public const string lblDocCopyNumber = "lblDocCopyNumber";
      /// <summary>
      /// The lbl keys name form labels and the val keys just below name copy-type values;
      /// lblExemplar and valExemplar are different keys.
      /// </summary>
      public const string lblDocCopyCount = "lblDocCopyCount";
      public const string lblReferenceToOriginal = "lblReferenceToOriginal";
      public const string lblExemplar = "lblExemplar";

      //значения типов копии документа
      public const string valNewExemplar = "valNewExemplar";
      public const string valNewCopyExemplar = "valNewCopyExemplar";
      public const string valExemplar = "valExemplar";

      //форма
      public const string captionCreateDocCopy = "captionCreateDocCopy";
      public const string captionDestroyDocCopy = "captionDestroyDocCopy";
      public const string captionWriteOffForm = "captionWriteOffForm";
      public const string captionChooseDocCopy = "captionChooseDocCopy";
      public const string captionChooseDepartment = "captionChooseDepartment";
      public const string captionChooseIssue = "captionChooseIssue";
      public const string captionResultDouble = "captionResultDouble";
      public const string captionResultDoubleOrg = "captionResultDoubleOrg";
      #endregion

      /// <summary>
      /// The organization and citizen selection keys follow the same three-key layout: one form
      /// caption, one list label and one selected-list label.
      /// </summary>
      public const string captionSelectOrganizationForm = "captionSelectOrganizationForm";
      public const string lblOrganizations = "lblOrganizations";
      public const string lblSelectedOrganizations = "lblSelectedOrganizations";

      public const string captionSelectCitizenForm = "captionSelectCitizenForm";
      public const string lblCitizens = "lblCitizens";
      public const string lblSelectedCitizens = "lblSelectedCitizens";

      /// <summary>
      /// The Title key is declared before the plain key here, which is the opposite order to the
      /// toolTip pairs above; the order has no effect.
      /// </summary>
      public const string takeInWorkToolTipTitle = "takeInWorkToolTipTitle";
      public const string takeInWorkToolTip = "takeInWorkToolTip";

      #region EDS

      /// <summary>
      /// A second EDS region; its keys (SignatureCheckDetails and the Certificate... pair) are
      /// unrelated to EDSRelpacedSignerFmt above except by region name.
      /// </summary>
      public const string SignatureCheckDetails = "SignatureCheckDetails";
      public const string NoLegalizeSignature = "NoLegalizeSignature";
      public const string CertificateNotFound = "CertificateNotFound";
      public const string CertificateOrganisationNotFound = "CertificateOrganisationNotFound";

      #endregion

      /// <summary>
      /// The names Details and NotActualVersion are shorter than their values: "lblDetails" adds a
      /// prefix, and "NotActualVersionToolTip" ends in the ToolTipSuffix text.
      /// </summary>
      public const string Details = "lblDetails";
      public const string FileDeniedToolTip = "FileDeniedToolTip";
      public const string FileDeniedCurrentUserToolTip = "FileDeniedCurrentUserToolTip";
      public const string NotActualVersion = "NotActualVersionToolTip";

      #region Captions
      /// <summary>
      /// The Captions region opened just above is closed only by one of the two #endregion lines at
      /// the end of the class, so every later region, including images, tabs and autofill, sits
      /// nested inside it.
      /// </summary>
      public const string InformationTitle = "InformationTitle";
      public const string GroupSelection = "lblGroupSelection";
      public const string DepartmentSelection = "lblDepartmentSelection";
      public const string GroupSelectionCount = "lblGroupSelectionCount";
      public const string SaveVocabularyObject = "qstSaveVocabularyObject";
      
      //состояния
      public const string StateCaption = "StateCaption";
      /// <summary>
      /// CountTotal has the value "gvCountTotal", with a "gv" prefix that the name lacks.
      /// </summary>
      public const string CountTotal = "gvCountTotal";
      public const string StateActive = "StateActive";
      public const string StateLock = "StateLock";
      public const string StateArchived = "StateArchived";


      public const string lblNoFilters = "lblNoFilters";

      /// <summary>
      /// GroupUserType and the three SendingGroup... names end in Type, but the values drop it:
      /// GroupUserType is "GroupUser".
      /// </summary>
      public const string GroupUserType = "GroupUser";
      public const string SendingGroupDepartmentType = "SendingGroupDepartment";
      public const string SendingGroupPartnerType = "SendingGroupPartner";
      public const string SendingGroupOrgPartnerType = "SendingGroupOrgPartner";

      #region Условия
      /// <summary>
      /// LogOperationAnd and LogOperationOr are the two logical keys; the fourteen RelOperation
      /// keys below each hold their own name as value.
      /// </summary>
      public const string LogOperationAnd = "LogOperationAnd";
      public const string LogOperationOr = "LogOperationOr";

      /// <summary>
      /// The relational keys come in positive and negated forms (Equal and NotEqual, Blank and
      /// NotBlank, Contains and NotContains, BeginsWith and NotBeginsWith, EndsWith and
      /// NotEndsWith) plus the four ordering comparisons, with no key derived from another.
      /// </summary>
      public const string RelOperationEqual = "RelOperationEqual";
      public const string RelOperationLess = "RelOperationLess";
      public const string RelOperationGreater = "RelOperationGreater";
      public const string RelOperationLessOrEqual = "RelOperationLessOrEqual";
      public const string RelOperationGreaterOrEqual = "RelOperationGreaterOrEqual";
      public const string RelOperationNotEqual = "RelOperationNotEqual";
      public const string RelOperationBlank = "RelOperationBlank";
      public const string RelOperationNotBlank = "RelOperationNotBlank";
      public const string RelOperationContains = "RelOperationContains";
      public const string RelOperationBeginsWith = "RelOperationBeginsWith";
      public const string RelOperationEndsWith = "RelOperationEndsWith";
      public const string RelOperationNotContains = "RelOperationNotContains";
      public const string RelOperationNotBeginsWith = "RelOperationNotBeginsWith";
      public const string RelOperationNotEndsWith = "RelOperationNotEndsWith";
      #endregion
      /// <summary>
      /// These three names omit the "lbl" prefix their values carry, so "lblFilterIsNotChosen" is
      /// the actual key.
      /// </summary>
      public const string FilterIsNotChosen = "lblFilterIsNotChosen";
      public const string FilterConsolidatedFolder="lblFilterConsolidatedFolder";
      public const string ConsolidatedFolderName="lblConsolidatedFolderName";

      //Captions 
      public const string captionEditConsolidatedFolder="captionEditConsolidatedFolder";
      public const string captionEditInstructionFolder="captionEditInstructionFolder";
      public const string captionNewFolder = "captionNewFolder";
      public const string AnotherUser="AnotherUser";
      public const string Index="Index";
      /// <summary>
      /// Title and colName further down both hold "colName", so two constants resolve to one key;
      /// changing the value of either one alone would split them.
      /// </summary>
      public const string Title="colName";
      public const string FullName="colFullName";
      public const string txtCreateStatisticReportToolTip = "txtCreateStatisticReportToolTip";

      public const string msgRedirectedToolTip="msgRedirectedToolTip";
      public const string msgErrorDateInField="msgErrorDateInField";

      /// <summary>
      /// ColHeadInstructionTree has a lower-case "colHead" value; colExtension and colReason are
      /// plain column keys.
      /// </summary>
      public const string ColHeadInstructionTree = "colHeadInstructionTree";
      public const string colName="colName";
      public const string colExtension = "colExtension";
      public const string colReason = "colReason";

      // для подсказок рассылок
      public const string toolTipSheafFan="toolTipSheafFan";
      /// <summary>
      /// The toolTipSheaf... keys cover each sheaf type, with Redirected variants for MainMsg,
      /// CoExecMsg, Report and Notice.
      /// </summary>
      public const string toolTipSheafChain="toolTipSheafChain";
      public const string toolTipSheafSingle="toolTipSheafSingle";
      public const string toolTipSheafMainMsg="toolTipSheafMainMsg";
      public const string toolTipSheafCoExecMsg="toolTipSheafCoExecMsg";
      public const string toolTipSheafProject="toolTipSheafProject";
      public const string toolTipSheafReport ="toolTipSheafReport";
      public const string toolTipSheafNotice ="toolTipSheafNotice";
      public const string toolTipSheafMainMsgRedirected="toolTipSheafMainMsgRedirected";
      public const string toolTipSheafCoExecMsgRedirected="toolTipSheafCoExecMsgRedirected";
      public const string toolTipSheafReportRedirected ="toolTipSheafReportRedirected";
      public const string toolTipSheafNoticeRedirected ="toolTipSheafNoticeRedirected";
      /// <summary>
      /// ProjectHasNoReceivers has no prefix in its value, unlike the toolTipSheaf keys around it.
      /// </summary>
      public const string ProjectHasNoReceivers ="ProjectHasNoReceivers";

      //для подсказок сканирования
      public const string NewFileFromScan = "newFileFromScan";

      /// <summary>
      /// txtReason and txtRegCardType are standalone text keys; txtRegCardTypeDifference in the
      /// next region is separate.
      /// </summary>
      public const string txtReason = "txtReason";
      public const string txtRegCardType = "txtRegCardType";

      #region MoveDocument

      public const string txtDocumentCannotMove = "txtDocumentCannotMove";
      public const string txtRegCardTypeDifference = "txtRegCardTypeDifference";

      #endregion

      #region Автозаполнение

      /// <summary>
      /// The autofill values start with a lower-case letter, and several are shortened: Time is
      /// "defTime" and DefExecutionTime is "defExecTime".
      /// </summary>
      public const string Undefined = "undefined";
      public const string CurrentUser = "currentUser";
      public const string LastValue = "lastValue";
      public const string SelectValue = "selectValue";
      public const string Time = "defTime";
      public const string Date = "date";
      public const string CurrentDate = "currentDate";
      public const string CurrentTime = "currentTime";
      public const string DefExecutionTime = "defExecTime";
      public const string SystemSettings = "systemSettings";
      public const string OriginalMessage = "originalMessage";
      /// <summary>
      /// Yes and No are single-character strings, "+" and "-", unlike every other identifier-like
      /// value in the class.
      /// </summary>
      public const string Yes = "+";
      public const string No = "-";
      #endregion

      #region Картинки

      /// <summary>
      /// imgLD3 is "LD logo", containing a space, and LD3WindowIcon is "LD3"; the two names share a
      /// stem but hold unrelated values.
      /// </summary>
      public const string imgLD3 = "LD logo";
      public const string LD3WindowIcon="LD3";
      public const string imgTimer = "time";
      public const string imgToFrom = "to-from";
      public const string imgText = "Text";
      public const string imgDocument = "doc_file";
      public const string imgicoDocuments = "icoDocuments";
      public const string imgFolder = "icon_folder";
      public const string ImgJournal = "icoJournal";
      public const string ImgConsolidatedJournal="icoConsolidatedJournal";
      public const string ImgConsolidatedInstructionFolder="icoConsolidatedInstructionFolder";
      public const string imgPropertyDocument = "icon_doc";
      public const string imgPropertyDocumentShortcut = "icon_doc_link";
      public const string imgPropertyDocumentProject = "icon_proj_doc";
      public const string imgPropertyDocumentCopy = "icon_doc_copy";
      public const string imgPlus = "plus";
      public const string imgMinus = "minus";
      public const string imgDownArrow = "DownArrow";
      public const string imgUpArrow = "UpArrow";
      public const string imgLicenceClock = "licence_clock";
      public const string imgVocabulary = "icon_vocabulary";

      /// <summary>
      /// imgFilterBack is "filterBack", a separate key from the filterTab and filterByText image
      /// keys below.
      /// </summary>
      public const string imgFilterBack = "filterBack";

      public const string imgSymbolInformation = "SymbolInformation";

      /// <summary>
      /// The tab image keys pair an active and an Inactive form for calendar, filter and search.
      /// </summary>
      public const string imgCalendarTab = "calendarTab";
      public const string imgCalendarTabInactive = "calendarTabInactive";
      public const string imgFilterTab = "filterTab";
      public const string imgFilterTabInactive = "filterTabInactive";
      public const string imgSearchTab = "searchTab";
      public const string imgSearchTabInactive = "searchTabInactive";

      public const string imgFilterByCalendare = "filterByCalendar";
      public const string imgFilterByText = "filterByText";
      public const string imgSearchByText = "searchByText";
      /// <summary>
      /// ImgRedExclamation and ImgWarning capitalise Img in the name, and the values
      /// "RedExclamation" and "Warning" carry no img prefix.
      /// </summary>
      public const string ImgRedExclamation="RedExclamation";

      /// <summary>
      /// imgFilter and imgReportGroup point at barSubItem... values, not image-style names.
      /// </summary>
      public const string imgFilter = "barSubItemFilter";
      public const string imgReportGroup = "barSubItemReportGroup";

      public const string ImgWarning = "Warning";

      // подсветка
      public const string imgLink16 = "(16) link";
      /// <summary>
      /// imgLink16 and imgLink32 differ only in the parenthesised prefix: "(16) link" against "(32)
      /// link".
      /// </summary>
      public const string imgLink32 = "(32) link";

      // Автозаполнение
      public const string DocFolderAutoFillShow = "imgDocFolderAutoFillShow";
      /// <summary>
      /// DocFolderAutoFillShow, DocFolderAutoFillHide and OpenFilterList omit the "img" prefix that
      /// their values carry.
      /// </summary>
      public const string DocFolderAutoFillHide = "imgDocFolderAutoFillHide";
      public const string OpenFilterList = "imgOpenFilterList";

      /// <summary>
      /// The DocOperation...Image names map to unrelated values such as "GoldenKey" and "GreyTick",
      /// so the name alone does not show the key.
      /// </summary>
      public const string DocOperationOnExecuteNameImage="DocOperationOnExecuting";
      public const string DocOperationSignNameImage="GoldenKey";
      public const string DocOperationSignOldNameImage="GreyKey";
      public const string DocOperationMarkNameImage="GreenTick";
      public const string DocOperationMarkOldNameImage="GreyTick";
      public const string DocOperationDeniedNameImage="DocOperationDenied"; 
      

      #endregion

      #region Вкладки
      /// <summary>
      /// DocumentAgreementListTab has a lower-case "d" at the start of its value, unlike its
      /// sibling tabs, and DocumentTasksTab has the value "tabPageTasks".
      /// </summary>
      public const string DocumentAgreementListTab = "documentAgreementListTab";
      public const string DocumentPropertiesTab = "DocumentPropertiesTab";
      public const string DocumentFilesTab = "DocumentFilesTab";
      public const string DocumentInstructionsTab = "DocumentInstructionsTab";
      public const string DocumentSheafsTab = "DocumentSheafsTab";
      public const string DocumentCopiesTab = "DocumentCopiesTab";
      public const string DocumentTasksTab = "tabPageTasks";

      #endregion


      #region Типы пачек

      /// <summary>
      /// The SheafType values use an underscore after "SheafType", as in "SheafType_Main", and the
      /// two ...Image names drop "Image" from their values.
      /// </summary>
      public const string SheafTypeProject = "SheafType_Project";
      public const string SheafTypeMain = "SheafType_Main";
      public const string SheafTypeChain = "SheafType_Chain";
      public const string SheafTypeCoExec = "SheafType_CoExec";
      public const string SheafTypeCoExecRedirected = "SheafType_CoExecRedirected";
      public const string SheafTypeFan = "SheafType_Fan";
      public const string SheafTypeMainRedirected = "SheafType_MainRedirected";
      public const string SheafTypeNotice = "SheafType_Notice";
      public const string SheafTypeNoticeRedirected = "SheafType_NoticeRedirected";
      public const string SheafTypeReport = "SheafType_Report";
      public const string SheafTypeReportRedirected = "SheafType_ReportRedirected";
      public const string SheafTypeSingle = "SheafType_Single";
      public const string SheafTypeWorkflowImage = "SheafType_Workflow";
      public const string SheafTypeSpamImage = "SheafType_Spam";


      #endregion



      #region Статусы поручений

      /// <summary>
      /// The five SendStatus keys each hold their own name as value; SendStatusProject sits
      /// alongside SheafTypeProject but is a different key.
      /// </summary>
      public const string SendStatusActive = "SendStatusActive";
      public const string SendStatusInWork = "SendStatusInWork";
      public const string SendStatusCompleted = "SendStatusCompleted";
      public const string SendStatusCanceled = "SendStatusCanceled";
      public const string SendStatusProject = "SendStatusProject";

      #endregion

      #region Группы
      /// <summary>
      /// GroupTitleDepartment and GroupTitleOrgGroup carry "lbl" prefixes in their values.
      /// </summary>
      public const string GroupTitleDepartment = "lblGroupTitleDepartment";
      public const string GroupTitleOrgGroup = "lblGroupTitleOrgGroup";
      #endregion

      /// <summary>
      /// TaskPropertiesTab is distinct from TaskProperties in the Task region and from the
      /// "tabPageTasks" value of DocumentTasksTab.
      /// </summary>
      public const string TaskPropertiesTab = "TaskPropertiesTab";

      #region ErrSecurity

      /// <summary>
      /// The ten errSecurity... keys hold their names as values; errFileOpenSecurityDisabled is the
      /// file-open case of errSecurityDisabled.
      /// </summary>
      public const string errSecurityDisabled = "errSecurityDisabled";
      public const string errFileOpenSecurityDisabled = "errFileOpenSecurityDisabled";
      public const string errSecurityContainerNotFound = "errSecurityContainerNotFound";
      public const string errSecurityMaxPasswordTryExceeded = "errSecurityMaxPasswordTryExceeded";
      public const string errSecurityCanceled = "errSecurityCanceled";
      public const string errSecurityRecursion = "errSecurityRecursion";
      public const string errSecurityContextWrongUserID = "errSecurityContextWrongUserID";
      public const string errSecurityNoActiveKey = "errSecurityNoActiveKey";
      public const string errSecurityNoActivePrivateKey = "errSecurityNoActivePrivateKey";
      public const string errSecurityUsersNoActivePrivateKey = "errSecurityUsersNoActivePrivateKey";

      #endregion



      /// <summary>
      /// The two TaskInstruction... keys hold their names as values, including the spelling
      /// "Reciever".
      /// </summary>
      public const string TaskInstructionRecieversCaption = "TaskInstructionRecieversCaption";
      public const string TaskInstructionRecieveDate = "TaskInstructionRecieveDate";

      /// <summary>
      /// The Msg names are capitalised, but the values start with "msg", for example
      /// "msgEmptyFieldsInTaskName".
      /// </summary>
      public const string MsgIncorrectSymbolsInTaskNameFormat = "msgIncorrectSymbolsInTaskNameFormat";
      public const string MsgEmptyFieldsInTaskName = "msgEmptyFieldsInTaskName";
      public const string MsgEmptyFieldsInTaskType = "msgEmptyFieldsInTaskType";
      public const string MsgEmptyFieldsInTask = "msgEmptyFieldsInTask";
      public const string WrnTaskHasNonActualMembers = "wrnTaskHasNonActualMembers";

      public const string errUnableToSaveTask = "errUnableToSaveTask";

      /// <summary>
      /// WaitReport and SubWaitReport add a "msg" prefix in their values.
      /// </summary>
      public const string WaitReport="msgWaitReport";

      public const string SubWaitReport= "msgSubWaitReport";

      //Сканирование
      public const string ScanDocument="msgScanDocument";


      /// <summary>
      /// LblErrorStub and MsgLoadError hold "lblErrorStub" and "msgLoadError".
      /// </summary>
      public const string LblErrorStub = "lblErrorStub";
      public const string MsgLoadError = "msgLoadError";

      #region Статистика

      /// <summary>
      /// The statusIconBackground... names include "Icon", but the values drop it
      /// ("statusBackgroundFast"), and statusDescBkgLoadMeduim keeps that spelling in its value.
      /// </summary>
      public const string statusIconBackgroundFast = "statusBackgroundFast";
      public const string statusIconBackgroundFastest = "statusBackgroundFastest";
      public const string statusIconBackgroundMedium = "statusBackgroundMedium";
      public const string statusIconBackgroundRegular = "statusBackgroundRegular";
      public const string statusDescBkgLoadFast = "statusDescBkgLoadFast";
      public const string statusDescBkgLoadFastest = "statusDescBkgLoadFastest";
      public const string statusDescBkgLoadFormat = "statusDescBkgLoadFormat";
      public const string statusDescBkgLoadMeduim = "statusDescBkgLoadMeduim";
      public const string statusDescBkgLoadRegular = "statusDescBkgLoadRegular";

      /// <summary>
      /// ErrFieldDoesntFill is declared inside the statistics region, but regions do not group
      /// members at run time.
      /// </summary>
      public const string ErrFieldDoesntFill = "errFieldDoesntFill";

      #endregion

      #region Автозаполнение исполнителей

      /// <summary>
      /// The receiver keys each hold their own name as value; ReceiverType and ColReceiverType are
      /// separate keys.
      /// </summary>
      public const string UserHeader = "UserHeader";
      public const string ReceiverType = "ReceiverType";
      public const string ReceiverUser = "ReceiverUser";
      public const string ReceiverRole = "ReceiverRole";
      public const string ReceiverDepartment = "ReceiverDepartment";

      /// <summary>
      /// IcoInformation is just "Information", distinct from imgSymbolInformation
      /// ("SymbolInformation") and InformationTitle.
      /// </summary>
      public const string IcoInformation = "Information";
      /// <summary>
      /// CaptionExecutorsAutoFill has the value "ldExecutorsAutoFill", with a different prefix than
      /// the name.
      /// </summary>
      public const string CaptionExecutorsAutoFill = "ldExecutorsAutoFill";

      public const string ColReceiver = "colReceiver";
      public const string ColReceiverType = "colReceiverType";

      /// <summary>
      /// The five ...TypeName keys hold their names as values, one per receiver kind.
      /// </summary>
      public const string UserTypeName = "UserTypeName";
      public const string RoleTypeName = "RoleTypeName";
      public const string DepartmentTypeName = "DepartmentTypeName";
      public const string CitizenTypeName = "CitizenTypeName";
      public const string OrganizationTypeName = "OrganizationTypeName";

      /// <summary>
      /// Each delivery group has a Private counterpart key, and UserDeliveryGroup pairs with
      /// PrivateUsersGroup (plural).
      /// </summary>
      public const string OrganizationDeliveryGroup = "OrganizationDeliveryGroup";
      public const string PrivateOrganizationsGroup = "PrivateOrganizationsGroup";
      public const string CitizensGroup = "CitizensGroup";
      public const string PrivateCitizensGroup = "PrivateCitizensGroup";
      public const string DepartmentsGroup = "DepartmentsGroup";
      public const string PrivateDepartmentsGroup = "PrivateDepartmentsGroup";
      public const string UserDeliveryGroup = "UserDeliveryGroup";
      public const string PrivateUsersGroup = "PrivateUsersGroup";
      public const string TypeNotFound = "TypeNotFound";
      /// <summary>
      /// AutoPlacement has the value "contextAutoPlacement", with a "context" prefix.
      /// </summary>
      public const string AutoPlacement = "contextAutoPlacement";

      #endregion

      /// <summary>
      /// errDeleteTaskDeleted and errDeleteTaskLock earlier are separate task-deletion keys.
      /// </summary>
      public const string errDeleteTaskDeleted = "errDeleteTaskDeleted";

      public const string VocabularyProperties = "VocabularyProperties";
      public const string VocabularyEntryProperties = "VocabularyEntryProperties";
      /// <summary>
      /// VersionedVocabularyEntryVersionProperties has the unrelated short value
      /// "captionVocVersionElemProperties".
      /// </summary>
      public const string VersionedVocabularyEntryVersionProperties = "captionVocVersionElemProperties";

      public const string msgUserNotfound = "msgUserNotfound";
      /// <summary>
      /// errDeputyMode is the last key in the class; it sits inside both closing regions that
      /// follow.
      /// </summary>
      public const string errDeputyMode = "errDeputyMode";

      #endregion

      #endregion

   }
}
