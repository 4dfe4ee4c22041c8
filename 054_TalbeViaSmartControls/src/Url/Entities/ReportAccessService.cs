/*
 * Decides whether the current user is refused access to a report, which is an Instruction linked
 * to the instruction it reports on. The main rule takes an IReport plus URL entities for the
 * instruction's attachment and for the report's own attachment. The business-object overload
 * builds these from the nested Report adapter and fetches the current user before calling it.
 * Access needs a role on the report or its instruction. Each attachment given an entity must also
 * be accessible and grant right 698 in its journal.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System.Linq;

namespace TalbeVia.SmartControls.Url.Entities
{
    /// <summary>
    /// Ensure access to report and its related to report instruction object and attachment  
    /// </summary>
    public sealed class ReportAccessService
    {
        /// <summary>
        /// Returns true when access is denied. Any one of the seven role flags passes the role
        /// step; for example, a user who is only the instruction's exec auditor passes it. A null
        /// entity argument skips all checks for that attachment. Otherwise the entity must allow
        /// access and the matching document's journal must have right 698.
        /// </summary>
        public static bool AccessIsDenied(IReport report, ICurrentUser currentUser, IUrlEntity reportInstructionAttachmentUrlEntity, IUrlEntity reportAttachmentUrlEntity)
        {
            report.EnsureListItemMode();
            bool currentUserIsCreator = report.CreatorIsCurrentUser;
            bool currentUserIsReceiver = report.ReceiverIsCurrentUser;
            bool currentUserIsInstructionCreator = report.InstructionCreatorIsCurrentUser;
            bool currentUserIsInstructionReceiver = report.InstructionReceiverIsCurrentUser;
            bool currentUserIsInstructionInitiator = report.InstructionInitiatorIsCurrentUser;
            bool currentUserIsInstructionReportReceiver = report.InstructionReportReceiverIsCurrentUser;
            bool currentUserIsInstructionExecAuditor = report.InstructionExecAuditorIsCurrentUser;

            if (!currentUserIsCreator && !currentUserIsReceiver
                && !currentUserIsInstructionCreator
                && !currentUserIsInstructionReceiver
                && !currentUserIsInstructionInitiator
                && !currentUserIsInstructionReportReceiver
                && !currentUserIsInstructionExecAuditor)
            {
                return true;
            }
            // Checked before the report's own attachment, so a denial here returns without looking
            // at the second attachment.
            if (reportInstructionAttachmentUrlEntity != null)
            {
                if (reportInstructionAttachmentUrlEntity.AccessIsDenied())
                {
                    return true;
                }

                IJournal mainJournal = report.InstructionAttachment.Journal;
                if (!mainJournal.HasRight(698))
                {
                    return true;
                }
            }

            if (reportAttachmentUrlEntity != null)
            {
                if (reportAttachmentUrlEntity.AccessIsDenied())
                {
                    return true;
                }

                IJournal documentJournal = report.Attachment.Journal;
                if (!documentJournal.HasRight(698))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads list-view attributes before reading the attachments, then resolves each attachment
        /// to a URL entity. The TryGet results are not inspected, so whatever each out value holds
        /// is handed to the main rule, where null skips that attachment. The current user comes
        /// from ObjectManager.
        /// </summary>
        public static bool AccessIsDenied(TalbeVia.BusinessObjects.Interfaces.IReport report)
        {
            Instruction instruction = CommonTools.Cast<Instruction>(report, false);
            ReportAccessService.Report reportModel = 
                new ReportAccessService.Report(instruction);
            reportModel.EnsureListItemMode();
            ICurrentUser currentUser = ObjectManager.Instance.CurrentUser;
            UrlEntity instructionAttachmentUrlEntity;
            UrlEntity.TryGet(reportModel.InstructionAttachment, out instructionAttachmentUrlEntity);

            UrlEntity reportAttachmentUrlEntity;
            UrlEntity.TryGet(reportModel.Attachment, out reportAttachmentUrlEntity);

            return AccessIsDenied(reportModel, currentUser, instructionAttachmentUrlEntity, reportAttachmentUrlEntity);
        }

        /// <summary>
        /// Adapter exposing an Instruction as IReport. The report's own role flags come from that
        /// instruction; the five Instruction-prefixed flags come from the instruction returned by
        /// GetReportInstruction.
        /// </summary>
        public sealed class Report : IReport
        {
            private readonly Instruction _report;

            public Report(Instruction report)
            {
                _report = report;
            }

            public bool CreatorIsCurrentUser
            {
                get { return _report.CurrentUserIsCreator; }
            }

            public bool ReceiverIsCurrentUser
            {
                get { return _report.CurrentUserIsReceiver; }
            }

            public bool InstructionCreatorIsCurrentUser
            {
                get
                {
                    Instruction instruction = CommonTools.Cast<Instruction>(BaseInstruction, false);
                    return instruction.CurrentUserIsCreator;
                }
            }

            public bool InstructionReceiverIsCurrentUser
            {
                get
                {
                    Instruction instruction = CommonTools.Cast<Instruction>(BaseInstruction, false);
                    return instruction.CurrentUserIsReceiver;
                }
            }

            public bool InstructionInitiatorIsCurrentUser
            {
                get
                {
                    Instruction instruction = CommonTools.Cast<Instruction>(BaseInstruction, false);
                    return instruction.CurrentUserIsInitiator;
                }
            }

            public bool InstructionReportReceiverIsCurrentUser
            {
                get
                {
                    Instruction instruction = CommonTools.Cast<Instruction>(BaseInstruction, false);
                    return instruction.CurrentUserIsReportResiver;
                }
            }

            public bool InstructionExecAuditorIsCurrentUser
            {
                get
                {
                    Instruction instruction = CommonTools.Cast<Instruction>(BaseInstruction, false);
                    return instruction.CurentUserIsExecAuditor;
                }
            }

            /// <summary>
            /// Calls GetReportInstruction on every access. Each Instruction-prefixed role getter
            /// and InstructionAttachment go through it again, so reading all the flags asks for it
            /// several times.
            /// </summary>
            public IInstruction BaseInstruction
            {
                get
                {
                    return _report.GetReportInstruction();
                }
            }

            public IDocument InstructionAttachment
            {
                get
                {
                    return BaseInstruction.Attachment;
                }
            }

            public IDocument Attachment
            {
                get { return _report.Attachment; }
            }

            /// <summary>
            /// Only a report that is not Registered loads the list-view attribute group.
            /// </summary>
            public void EnsureListItemMode()
            {
                if (_report.State != ObjectState.Registered)
                {
                    _report.EnsureMode(GroupAttributes.DefaultAttributesForListView);
                }
            }
        }

        /// <summary>
        /// Facts the report rule reads, so AccessIsDenied can run on any implementation rather than
        /// only on the Report adapter.
        /// </summary>
        public interface IReport
        {
            bool CreatorIsCurrentUser { get; }

            bool ReceiverIsCurrentUser { get; }

            bool InstructionCreatorIsCurrentUser { get; }

            bool InstructionReceiverIsCurrentUser { get; }

            bool InstructionInitiatorIsCurrentUser { get; }

            bool InstructionReportReceiverIsCurrentUser { get; }

            bool InstructionExecAuditorIsCurrentUser { get; }

            IDocument InstructionAttachment { get; }

            IDocument Attachment { get; }

            void EnsureListItemMode();
        }
    }
}
