/*
 * Decides whether the current user is refused access to a message, first by role and then by its
 * attachment. The rule runs against the nested IMessage interface. The overload taking the
 * business-object message casts it to Instruction and wraps it in the nested Message adapter,
 * whose members forward to that instruction. List-view attributes are loaded first so the role
 * flags and attachment can be read.
 */
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.SmartControls.Url.Entities
{
    public static class MessageAccessService
    {
        /// <summary>
        /// Returns true when access is denied. A project message is open only to its creator or
        /// initiator; any other message also admits the receiver, report receiver and exec auditor.
        /// Past that, a message without attachment is allowed. With an attachment, the attachment
        /// itself must be accessible and its journal must grant right 952 for projects or 698
        /// otherwise. Example: a non-project message where the user is only report receiver, with
        /// an attachment whose journal is null, is denied because the right check returns false.
        /// </summary>
        public static bool AccessIsDenied(IMessage message)
        {
            message.EnsureListItemMode();
            if (message.IsProject)
            {
                bool currentUserIsCreator = message.CreatorIsCurrentUser;
                bool currentUserIsInitiator = message.InitiatorIsCurrentUser;
                if (!currentUserIsCreator && !currentUserIsInitiator)
                {
                    return true;
                }
            }
            else
            {
                bool currentUserIsCreator = message.CreatorIsCurrentUser;
                bool currentUserIsInitiator = message.InitiatorIsCurrentUser;
                bool currentUserIsReceiver = message.ReceiverIsCurrentUser;
                bool currentUserIsReportReceiver = message.ReportReceiverIsCurrentUser;
                bool currentUserIsExecAuditor = message.ExecAuditorIsCurrentUser;
                if (!currentUserIsCreator && !currentUserIsInitiator && !currentUserIsReceiver &&
                    !currentUserIsReportReceiver && !currentUserIsExecAuditor)
                {
                    return true;
                }
            }
            if (message.HasAttachment())
            {
                if (message.AttachmentAccessIsDenied())
                {
                    return true;
                }
                if (message.IsProject)
                {
                    return !message.AttachmentIsAccessedWithRight952();
                }
                else
                {
                    return !message.AttachmentIsAccessedWithRight698();
                }
            }
            return false;
        }

        public static bool AccessIsDenied(TalbeVia.BusinessObjects.Interfaces.IMessage message)
        {
            Instruction instruction = CommonTools.Cast<Instruction>(message, false);
            MessageAccessService.Message instructionMessage =
                new MessageAccessService.Message(instruction);
            return AccessIsDenied(instructionMessage);
        }

        public sealed class Message : IMessage
        {
            private readonly Instruction _instruction;

            public Message(Instruction instruction)
            {
                _instruction = instruction;
            }

            public bool CreatorIsCurrentUser
            {
                get { return _instruction.CurrentUserIsCreator; }
            }

            public bool InitiatorIsCurrentUser
            {
                get { return _instruction.CurrentUserIsInitiator; }
            }

            public bool ReceiverIsCurrentUser
            {
                get { return _instruction.CurrentUserIsReceiver; }
            }

            public bool ReportReceiverIsCurrentUser
            {
                get { return _instruction.CurrentUserIsReportResiver; }
            }

            public bool ExecAuditorIsCurrentUser
            {
                get { return _instruction.CurentUserIsExecAuditor; }
            }

            public bool IsProject
            {
                get { return _instruction.IsProjectInstruction; }
            }

            /// <summary>
            /// Registered objects are left alone; any other state has the list-view attribute group
            /// loaded before the flags are read.
            /// </summary>
            public void EnsureListItemMode()
            {
                if (_instruction.State != ObjectState.Registered)
                {
                    _instruction.EnsureMode(GroupAttributes.DefaultAttributesForListView);
                }
            }

            public bool HasAttachment()
            {
                return _instruction.Attachment != null;
            }

            /// <summary>
            /// An attachment with no resolvable URL entity counts as denied.
            /// </summary>
            public bool AttachmentAccessIsDenied()
            {
                UrlEntity attacmentUrlEntity;
                if (!UrlEntity.TryGet(_instruction.Attachment, out attacmentUrlEntity))
                {
                    return true;
                }
                return attacmentUrlEntity.AccessIsDenied();
            }

            public bool AttachmentIsAccessedWithRight698()
            {
                return CheckJournalRight(_instruction.Attachment.Journal, 698);
            }

            public bool AttachmentIsAccessedWithRight952()
            {
                return CheckJournalRight(_instruction.Attachment.Journal, 952);
            }

            /// <summary>
            /// A missing journal means no right. Otherwise the journal's RIGHTS list is brought
            /// into list-view mode before HasRight is asked.
            /// </summary>
            private bool CheckJournalRight(IJournal journal, long rightId)
            {
                if (journal == null)
                {
                    return false;
                }
                ((ILoadable)((IObjectListContainer)journal)["RIGHTS"]).EnsureMode(GroupAttributes.DefaultAttributesForListView);
                return journal.HasRight(rightId);
            }
        }

        /// <summary>
        /// Holds the facts the access rule needs, so AccessIsDenied can be evaluated against any
        /// implementation, not only an Instruction.
        /// </summary>
        public interface IMessage
        {
            bool CreatorIsCurrentUser { get; }

            bool InitiatorIsCurrentUser { get; }

            bool ReceiverIsCurrentUser { get; }

            bool ReportReceiverIsCurrentUser { get; }

            bool ExecAuditorIsCurrentUser { get; }

            bool IsProject { get; }

            void EnsureListItemMode();

            bool HasAttachment();

            bool AttachmentAccessIsDenied();

            bool AttachmentIsAccessedWithRight698();

            bool AttachmentIsAccessedWithRight952(); 
        }
    }
}
