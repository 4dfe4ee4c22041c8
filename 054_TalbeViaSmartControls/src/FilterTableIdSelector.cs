/*
 * Picks the table id used to filter a displayed document view object. Lists are matched first by
 * their item entity name, and instruction lists are resolved further by list name and container
 * folder. Otherwise a business object's own non-empty ViewTableID attribute wins. Journals,
 * project, search and document folders, and the deleted-documents and currently-edited-files
 * lists, fall back to the ViewTableID found in the OBJECTTYPES vocabulary. Anything else yields
 * Guid.Empty.
 */
using System;
using System.Linq;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.SmartControls
{
    internal static class FilterTableIdSelector
    {
        /// <summary>
        /// Returns Guid.Empty when no rule below matches.
        /// </summary>
        public static Guid SelectTableDbId(IDocumentViewDocument displayedObject)
        {
            var displayedList = displayedObject as IObjectList;
            if (displayedList != null)
            switch (displayedList.ItemEntity.Name)
            {
                case "INSTRUCTION":
                    return SelectInstructionFolderId(displayedList);
                case "SENDINGDEPARTMENTSGROUP":
                    return GuidHelper.GetGuid(934);
                case "SENDINGUSERSGROUP":
                    return GuidHelper.GetGuid(232);
                case "SENDINGPARTNERGROUP":
                    return GuidHelper.GetGuid(937);
                case "SENDINGORGANIZATIONSGROUP":
                    return GuidHelper.GetGuid(502);
                case "USER":
                    return GuidHelper.GetGuid(511);
                case "ORGANIZATION":
                    return GuidHelper.GetGuid(110);
                case "CITIZEN":
                    return GuidHelper.GetGuid(109);
                case "DOCUMENTTYPE":
                    return GuidHelper.GetGuid(106);
                case "FUND":
                    return GuidHelper.GetGuid(261);//Фонд
                case "DELIVERYTYPE":
                    return GuidHelper.GetGuid(105);
                case "NOMENCLATURE":
                    return GuidHelper.GetGuid(263);
            }

            // Both flags test the list name against different values, so at most one of them can
            // be true.
            bool isDocumentsDeleted = IsDocumentsDeleted(displayedObject);
            bool isCurrentlyEditedFiles = IsCurrentlyEditedFiles(displayedObject);

            var businessObj = displayedObject as IBusinessObject;
            // A non-business object goes on only for the two special lists; in every other case
            // there is nothing to look up.
            if (businessObj == null)
            {
                if (!isDocumentsDeleted && !isCurrentlyEditedFiles)
                    return Guid.Empty;
            }
            else
            {
                // An explicit ViewTableID attribute takes precedence over the type-based
                // vocabulary lookup below.
                var viewTableId = businessObj.Attributes.GetGuid("ViewTableID");
                if (viewTableId != Guid.Empty)
                    return viewTableId;
            }

            var vocOb = VocabulariesLists.Instance["OBJECTTYPES"];

            string objectTypeName = null;
            // The type checks are false for a null businessObj, so a deleted-documents list
            // reaches DOCUMENT only through isDocumentsDeleted.
            if (businessObj is Journal
                || businessObj is ArchiveJournal
                || businessObj is DocumentProjectFolder
                || businessObj is ConsolidatedJournal
                || businessObj is DocumentSearchFolder
                || businessObj is ArchiveConsolidatedJournal
                || InstructionFolder.IsFolderOfClass(businessObj, InstructionConstants.FolderClass.DocumentFolder)
                || isDocumentsDeleted)
            {
                objectTypeName = "DOCUMENT";
            }
            else if (isCurrentlyEditedFiles)
            {
                objectTypeName = "Version";
            }

            if (!string.IsNullOrEmpty(objectTypeName))
            {
                // Filters OBJECTTYPES for the entry named DOCUMENT or Version and uses only the
                // first match; with no match the method ends with Guid.Empty.
                var foundObjectType = vocOb.GetContent().Select(String.Format("Name= '{0}'", objectTypeName));
                if (foundObjectType.Length > 0)
                    return GuidHelper.GetGuid(foundObjectType[0]["ViewTableID"]);
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Maps instruction lists by list name. Unknown names and INSTRUCTIONS lists without a
        /// resolvable folder share the same default.
        /// </summary>
        private static Guid SelectInstructionFolderId(IObjectList selectedList)
        {
            switch (selectedList.Name)
            {
                case "INBOX":
                case "INBOXARCHIVE":
                    return GuidHelper.GetGuid(120);
                case "DRAFTS":
                    return GuidHelper.GetGuid(315);
                case "INSTRUCTIONS":
                    // A container of the document folder class is reloaded as an InstructionFolder
                    // from its UID. Any other container is used only if it already is an
                    // InstructionFolder, and otherwise the result is null.
                    var instructionFolder = InstructionFolder.IsFolderOfClass(selectedList.Container, InstructionConstants.FolderClass.DocumentFolder)
                        ? InstructionFolder.GetInstance((CompoundKey)selectedList.Container.UID)
                        : selectedList.Container as InstructionFolder;
                    return instructionFolder == null
                        ? GuidHelper.GetGuid(122)
                        : GuidHelper.GetGuid(instructionFolder.GetBaseFolderTableID());
            }
            return GuidHelper.GetGuid(122);
        }

        private static bool IsDocumentsDeleted(IDocumentViewDocument displaedObject)
        {
            var objectList = displaedObject as IObjectList;
            return objectList != null && objectList.Name == "DELETEDDOCUMENTS";
        }

        private static bool IsCurrentlyEditedFiles(IDocumentViewDocument displaedObject)
        {
            var objectList = displaedObject as IObjectList;
            return objectList != null && objectList.Name == "CURRENTLYEDITEDFILES";
        }
    }
}
