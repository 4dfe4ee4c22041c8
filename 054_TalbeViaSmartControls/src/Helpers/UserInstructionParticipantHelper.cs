/*
 * Decides whether the current user may see an instruction row in a list.
 * IsUserInstructionParticipant classifies a row as a project or a non-project from its State and
 * ReportFlag, then routes it to separate project and non-project rules.
 * IsUserParticipantViaRelatedInstruction applies the same rules through a related row when the
 * relation is a report. Each rule first rejects rows attached to another document when a document
 * id was given. It then checks the permission flags and compares the current user with the
 * creator, initiator or other participant ids. Attribute values come from the row's own columns
 * when present, otherwise from the loaded business object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.SmartControls.Helpers
{
    internal class UserInstructionParticipantHelper
    {
        private readonly IObjectManager _objManager;
        /// <summary>
        /// Document filter. Zero turns it off; any other value rejects instructions whose
        /// ATTACHEDDOCUMENT differs.
        /// </summary>
        private readonly long _docId;
        /// <summary>
        /// When set, every non-project instruction that passes the document filter is visible
        /// without participant checks.
        /// </summary>
        private readonly bool _canViewAll;
        /// <summary>
        /// When set, project instructions other than reports are visible to anyone, while reports
        /// still require the user to be the creator.
        /// </summary>
        private readonly bool _canViewProjects;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Optional factory for receiver checks. When it is null, the static
        /// Instruction.CheckIsCurrentUserReceiver is used instead.
        /// </summary>
        private readonly CreateReceiverHelper _receiverCreator;

        /// <summary>
        /// Получить значение атрибута поручения.
        /// Есть случаи когда все нужные атрибуты загружаются в датасет заранее, 
        /// позволяя читать их непосредственно из строки. А есть когда часть атрибутов
        /// подгружается отдельно и тогда пострадавшие атрибуты загружаются на лету. 
        /// </summary>
        private T ObtainInstructionAttribute<T>(DataRow row, string attrName)
        {
            // The value is read straight from the row only if the dataset has that column.
            // Otherwise the method logs a warning, loads the INSTRUCTION business object by the
            // row's ID and reads the attribute from that object.
            var hasAttr = row.Table.Columns.Contains(attrName);
            if (hasAttr)
            {
                return CommonUtils.ConvertTo<T>(Common.Interfaces.CommonTypes.Utils.DataSetTools.AsObject(row, attrName));
            }
            log.Warn(string.Format("Лучше атрибут {0} подгрузить зараннее", attrName));
            var obj = _objManager.GetBusinessObject(Common.Interfaces.CommonTypes.Utils.DataSetTools.AsLong(row, "ID"),"INSTRUCTION");
            return obj.Attr<T>(attrName);
        }

        public bool IsUserInstructionParticipant(DataRow instructionRow)
        {
            // A row counts as a project when State is 11 or 1, or when State is 3 with ReportFlag
            // set. For example, State=3 without ReportFlag goes to the non-project rules.
            var state = ObtainInstructionAttribute<int>(instructionRow, "State");
            var reportflag = ObtainInstructionAttribute<bool>(instructionRow, "ReportFlag");
            var isProject = state == 11 || 
                state == 1 ||
                (state == 3 && reportflag);
            if (!isProject)
            {
                return IsUserParticipantInNonProject(instructionRow);
            }
            return IsUserParticipantInProject(instructionRow);
        }

        private bool IsUserParticipantInProject(DataRow instructionRow)
        {
            var attachedDocId = ObtainInstructionAttribute<long>(instructionRow, "ATTACHEDDOCUMENT");
            // With _docId=0 no document filter applies. With _docId=42, a row attached to document
            // 43 is rejected before any user check.
            if (_docId != 0 && _docId != attachedDocId)
            {
                return false;
            }

            // Users are compared through VersionedVocabularyEntry.CompareByIDWithVersions with the
            // USER type rather than by plain id equality.
            var userId = _objManager.CurrentUser.UserID;
            var creatorId = ObtainInstructionAttribute<long>(instructionRow, "CreatorID");
            var reportFlag = ObtainInstructionAttribute<bool>(instructionRow, "ReportFlag");
            if (_canViewProjects)
            {
                // все проекты кроме отчетов против поручений
                if (!reportFlag)
                {
                    return true;
                }
                // отчеты против поручений видны лишь по прямому участию
                return VersionedVocabularyEntry.CompareByIDWithVersions(userId, creatorId, "USER");
            }
            // если проекты не видны то кровно заинтересованный по любому
            if (VersionedVocabularyEntry.CompareByIDWithVersions(userId, creatorId, "USER"))
            {
                return true;
            }
            // для постановщика второй шанс увидеть проект в его выдаче - это если речь не идет про отчет
            if (!reportFlag)
            {
                // InitiatorID is read only on this path, so a row without that column triggers a
                // fallback load only when this point is reached.
                var initiatorID = ObtainInstructionAttribute<long>(instructionRow, "InitiatorID");
                return VersionedVocabularyEntry.CompareByIDWithVersions(userId, initiatorID, "USER");
            }
            // When projects are not viewable, a report whose creator is not the current user stays
            // hidden.
            return false;
        }

        private bool IsUserParticipantInNonProject(DataRow instructionRow)
        {
            var attachedDocId = ObtainInstructionAttribute<long>(instructionRow, "ATTACHEDDOCUMENT");
            if (_docId != 0 && _docId != attachedDocId)
            {
                return false;
            }

            // _canViewAll takes effect only after the document filter, so it never widens
            // visibility to other documents.
            if (_canViewAll)
            {
                return true;
            }

            var userId = _objManager.CurrentUser.UserID;
            var creatorId = ObtainInstructionAttribute<long>(instructionRow, "CreatorID");
            var reportFlag = ObtainInstructionAttribute<bool>(instructionRow, "ReportFlag");
            // получатель видит по любому
            // исполнитель тоже
            bool isReceiver = CheckIsCurrentUserReceiver(instructionRow);
            if (isReceiver)
            {
                return true;
            }

            // автор видит по любому
            if (VersionedVocabularyEntry.CompareByIDWithVersions(userId, creatorId, "USER"))
            {
                return true;
            }
            // Extra participant columns are collected according to the flags and checked in order;
            // the first match grants visibility.
            var loopingIds = new List<string>();
            var isWithControl = ObtainInstructionAttribute<bool>(instructionRow, "UseControl");
            // помощник тоже видит
            if (isWithControl)
            {
                // With control enabled, the EXECAUDITOR and ReportReceiverID users are checked as
                // well.
                loopingIds.Add("EXECAUDITOR");
                loopingIds.Add("ReportReceiverID");
            }
            // Постановщик видит нормальное поручение
            if (!reportFlag)
            {
                loopingIds.Add("InitiatorID");
            }
            foreach (var participantKey in loopingIds)
            {
                var userFromAttr = ObtainInstructionAttribute<long>(instructionRow, participantKey);
                // Zero ids are skipped, so an empty participant column never matches the user.
                if (userFromAttr != 0 &&
                    BusinessObjects.VersionedVocabularyEntry.CompareByIDWithVersions(userId, userFromAttr, "USER")
                )
                {
                    return true;
                }
            }
            return false;
        }

        #region Для обслуживания того что п/п тоже видно через корешки

        /// <summary>
        /// Decides visibility of instructionData when it is shown under relatedInstructionData.
        /// Only ReportSheafType has its own rules; any other relation falls back to the row's own
        /// check.
        /// </summary>
        public bool IsUserParticipantViaRelatedInstruction(DataRow instructionData, 
            DataRow relatedInstructionData, 
            TreeListDataSourceCreatorBase.SheafTypes sheafType)
        {
            if (sheafType != TreeListDataSourceCreatorBase.SheafTypes.ReportSheafType)
            {
                log.Warn("Для отношений отличных от <Отчет> никакая специальная логика пока не предусмотрена");
                return IsUserInstructionParticipant(instructionData);
            }
            // The original row is classified with the same State/ReportFlag rule used by
            // IsUserInstructionParticipant.
            var state = ObtainInstructionAttribute<int>(instructionData, "State");
            var origReportFlag = ObtainInstructionAttribute<bool>(instructionData, "ReportFlag");                
            var isProject = state == 11
                || state == 1
                || (state == 3 && origReportFlag);
            if (isProject)
            {
                // проекты не могут быть видны через отчеты и наоборот 
                if (!origReportFlag)
                {
                    // These IDs are read only to fill the warning message.
                    var instrId = ObtainInstructionAttribute<int>(instructionData, "ID");
                    var relatedInstrId = ObtainInstructionAttribute<int>(relatedInstructionData, "ID");
                    var msg = string.Format(
                        "Проекты заданий не могут быть видны через связанные отчеты. Вроде даже таких ситуаций быть не должно. instrId={0}, relatedInstrId={1}",
                        instrId,
                        relatedInstrId
                    );
                    log.Warn(msg);
                    return false;                    
                }
                /* отчеты против проектов видны лишь по прямому участию в них */
                var attachedDocId = ObtainInstructionAttribute<long>(relatedInstructionData, "ATTACHEDDOCUMENT");
                if (_docId != 0 && _docId != attachedDocId)
                {
                    return false;
                }
                var userId = _objManager.CurrentUser.UserID;
                var creatorId = ObtainInstructionAttribute<long>(instructionData, "CreatorID");
                return VersionedVocabularyEntry.CompareByIDWithVersions(userId, creatorId, "USER");
            }
            // For a non-project original, visibility depends entirely on the related row. That row
            // is classified by InstructionState values combined with the original row's
            // ReportFlag, then routed to the same project or non-project rules.
            var relatedState = ObtainInstructionAttribute<int>(relatedInstructionData, "State");
            var isRelatedProject = relatedState == (int)InstructionState.SendProject
                || relatedState == (int)InstructionState.ProjectState
                || (relatedState == (int)InstructionState.InWork && !origReportFlag);
            if (!isRelatedProject)
            {
                return IsUserParticipantInNonProject(relatedInstructionData);
            }
            return IsUserParticipantInProject(relatedInstructionData);
        }
                
        #region исполнители

        /// <summary>
        /// When a factory was supplied, it builds a checker for this row and asks it about the
        /// current user's id.
        /// </summary>
        private bool CheckIsCurrentUserReceiver(DataRow instructionRow)
        {
            if (_receiverCreator == null)
            {
                return Instruction.CheckIsCurrentUserReceiver(instructionRow);
            }
            var receiverChecker = _receiverCreator(instructionRow);
            return receiverChecker.IsUserReceiver(_objManager.CurrentUser.UserID);
        }
        #endregion //исполнители

        #endregion //для обслуживания того что п/п тоже видно через корешки


        /// <summary>
        /// The public constructor leaves the receiver factory null, so receiver checks go through
        /// Instruction.CheckIsCurrentUserReceiver.
        /// </summary>
        public UserInstructionParticipantHelper(
            IObjectManager objManager,
            long docId,
            bool canViewAllInstructions,
            bool canViewProjects)
            :
                this(objManager, null, docId, canViewAllInstructions, canViewProjects)
        {
        }


        /// <summary>
        /// The internal constructor lets callers supply their own receiver checker factory.
        /// </summary>
        internal UserInstructionParticipantHelper(
            IObjectManager objManager,
            CreateReceiverHelper receiverHelper,
            long docId,
            bool canViewAllInstructions,
            bool canViewProjects)
        {
            _objManager = objManager;
            _docId = docId;
            _canViewAll = canViewAllInstructions;
            _canViewProjects = canViewProjects;
            _receiverCreator = receiverHelper;
        }

        /// <summary>
        /// Builds a receiver checker for one instruction row; CheckIsCurrentUserReceiver uses it
        /// when the factory is set.
        /// </summary>
        internal delegate InstructionReceiverChecker CreateReceiverHelper(DataRow instructionRow);

    }
}
