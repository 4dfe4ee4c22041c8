/*
 * Builds forwarded copies of an instruction and decides whether an instruction matches a list
 * filter mode, as part of the Instruction class. Both forwarding builders copy the instruction's
 * data set into a new DataSet and replace its main table with one row loaded from the main
 * instruction's raw items. They then rewrite that row's state, text, people and priority fields,
 * swap its ID for a freshly generated one while keeping the old ID as the forwarding ID, and build
 * a new Instruction marked as new from the row. GetInstructionState maps a mode number to a test
 * over the instruction's kind, state, files and the current user's role, and for file modes it may
 * load file lists before counting them. FindRedirectedParent walks parent sheafs upward for that
 * test, and GetActualUserId resolves a user version ID to the current version of the same user.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using AttributeConstraint = TalbeVia.Repository.AttributeConstraint;
using ConstraintSaver = TalbeVia.Repository.ConstraintSaver;
using GroupConstraint = TalbeVia.Repository.GroupConstraint;
using IAttribute = TalbeVia.Repository.IAttribute;
using IConstraint = TalbeVia.Repository.IConstraint;
using InQueryConstraint = TalbeVia.Repository.InQueryConstraint;
using CommonUtils = TalbeVia.CommonTypes.Utils.CommonUtils;

#endregion

namespace TalbeVia.BusinessObjects
{
    public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>,
                                      INewArchitecture, ISyncLoadable, IInstruction, INotification
    {
        #region Public interface

        /// <summary>
        /// Discards uncommitted edits. Each personal instruction's data is rolled back first, then
        /// the main Instructions table, so afterwards every row holds its last accepted values.
        /// </summary>
        public void RejectInstructionDataChanges()
        {
            foreach (var children in PersonalInstructions) children.Value.RejectChanges();
            dsInstruction.Instructions.RejectChanges();
        }


        /// <summary>
        /// Writes this object's ID into the ClientID column of the first instruction row. An empty
        /// table is left untouched, so calling this before data is loaded does nothing.
        /// </summary>
        private void UpdateClientID()
        {
            if (dsInstruction.Instructions.Rows.Count > 0)
                dsInstruction.Instructions[0].F_ClientID = ID;
        }

        /// <summary>
        /// Builds a new, unsaved instruction that forwards this one as a report on behalf of the
        /// current user. The current user becomes creator and initiator, the receiver is cleared,
        /// and priority, control and attachment come from RelationObject. The result keeps the old
        /// row ID as ForwardingId, carries the approval data of this instruction, and has
        /// IgnoreDefaultValues set so later default filling does not overwrite these fields.
        /// </summary>
        public Instruction CreateForwardedReportByTask(bool useControl, string instructionType, Guid instructionTypeID,
                                                       string forwardPrefixText)
        {
            // Merge copies the schema and rows of every table in InstructionData. The other tables
            // keep their contents, and only the main table is then rebuilt.
            var ds = new DataSet();
            ds.Merge(InstructionData);
            ds.Tables[InstructionEntityName].Clear();
            // The raw item array becomes the only row of the cleared table. Passing false leaves
            // the row in the Added state, which fits an object that has not been saved yet.
            ds.Tables[InstructionEntityName].LoadDataRow(MainInstructionRawData.RawItems, false);
            var row = ds.Tables[InstructionEntityName].Rows[0];
            row["ReportFlag"] = "-";
            row["UseControl"] = useControl ? "+" : "-";
            row["StateName"] = "+";
            row["InstructionTypeName"] = instructionType;
            row.Set("InstructionTypeID", instructionTypeID);
            // With control the kind is the task text, otherwise the notification text. The same
            // choice drives UseControl and the send type below.
            row["Kind"] = useControl ? "Задание" : "Уведомление";
            DataSetUtils.SetRowValue(row, "State", MailState.New);
            row["StateName"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "InstructionStateNameAttrProject");
            row["StateNameRaw"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "InstructionStateNameAttrProject");
            row["StateNameResName"] = "MS_NOTACTIVE";
            row["StateNameResRaw"] = "MS_NOTACTIVE";
            // The prefix goes in front of the copied text. For example, a prefix "Fwd: " and text
            // "Check" give "Fwd: Check".
            row["Text"] = forwardPrefixText + row["Text"];
            row["CreatorName"] = ((IObjectManager) ObjectManager.Instance).CurrentUser.Name;
            DataSetUtils.SetRowValue(row, "CreatorID", ((IObjectManager) ObjectManager.Instance).CurrentUser.UserID);
            row["InitiatorName"] = ((IObjectManager) ObjectManager.Instance).CurrentUser.Name;
            row.Set("InitiatorID", ((IObjectManager) ObjectManager.Instance).CurrentUser.UserID);
            row.Set("ReceiverName", null);
            row.Set("ReceiverID", null);
            // The report receiver ID is the current user only when control is requested, otherwise
            // null. The name on the next line follows the same rule, so ID and name stay in step.
            row.SetIf("ReportReceiverID", useControl, ((IObjectManager) ObjectManager.Instance).CurrentUser.UserID, null);
            row["ReportReceiverName"] = useControl ? ((IObjectManager) ObjectManager.Instance).CurrentUser.Name : null;
            row["Control"] = RelationObject.Attributes["Control"];
            // работаем с приоритетом, выбранным пользователем
            long priority = RelationObject.Attributes.GetLong("INSTRUCTIONPRIORITY");
            // The relation object's priority is kept only if it is non-zero and control is on.
            // Otherwise 2 is used, so a priority of 5 with useControl false still becomes 2.
            if (priority != 0L && useControl)
                row.Set("INSTRUCTIONPRIORITY", priority);
            else
                row.Set("INSTRUCTIONPRIORITY", 2);

            // Exec auditing is derived from the priority just stored. For example, a relation
            // priority of 4 with control gives auditor ID and name from the current user. Any
            // other value gives auditor ID 0 and a null name.
            var execAudited = row.AsLong("INSTRUCTIONPRIORITY") == 4L;
            row.Set("ExecAuditorID", execAudited
                ? ((IObjectManager) ObjectManager.Instance).CurrentUser.UserID
                : 0L);
            row.Set("ExecAuditorName", execAudited ? ((IObjectManager) ObjectManager.Instance).CurrentUser.Name : null);

            UpdateSendType(row, useControl);

            // The original ID must be read before it is overwritten on the next line. It becomes
            // ForwardingId, which links the new object to its source.
            var forwardingId = row.AsGuid("ID");
            row.Set("ID", GenerateNewID());
            var newInstruction = CreateFromRow(row);
            #region Процесс согласования.

            // Copies this instruction's instruction data into the new object after CreateFromRow.
            // The row built above does not hold it.
            newInstruction.InstructionDataCopyFrom(this);

            #endregion
            // The base attachment is reused only when the new instruction has no attached document
            // (attribute value 0) and the RedirectReportWithBaseDocument option is on. In every
            // other case the new object keeps whatever attachment CreateFromRow gave it.
            if (newInstruction.Attributes.GetLong("ATTACHEDDOCUMENT") == 0L)
            {
                var doReportForwardWithAttachedFile = Options.GetBool("RedirectReportWithBaseDocument");
                if (doReportForwardWithAttachedFile)
                {
                    if (RelationObject.Attachment != null)
                        newInstruction.Attachment = RelationObject.Attachment;
                }

            }
            // The GUID read from the row is converted to long for ForwardingId. Setting State to
            // New marks the object as unsaved.
            newInstruction.ForwardingId = forwardingId.ConvertToLong();
            newInstruction.State = ObjectState.New;
            newInstruction.IgnoreDefaultValues = true;
            return newInstruction;
        }

        /// <summary>
        /// Same as the five-argument overload with useGroupRedirectTextAsPrefix set to true, so the
        /// forward text is placed before the existing text.
        /// </summary>
        public Instruction CreateForwardedInstruction(bool useControl, string instructionType, long instructionTypeID,
                                                      string forwardPrefixText)
        {
            return CreateForwardedInstruction(useControl, instructionType, instructionTypeID, forwardPrefixText, true);
        }

        /// <summary>
        /// Builds a new, unsaved forwarded instruction of the given type from this one. Unlike the
        /// report builder, it keeps the original initiator. Control and exec auditor are copied
        /// only when control is on, and priority is taken from this instruction's own attributes.
        /// The new object's InstructionData is the rebuilt DataSet itself, and its page type is
        /// tasks or notifications depending on useControl.
        /// </summary>
        public Instruction CreateForwardedInstruction(bool useControl, string instructionType, long instructionTypeID,
                                                      string forwardPrefixText, bool useGroupRedirectTextAsPrefix)
        {
            // A negative count on the FILES list is treated as not yet loaded, so the list is
            // loaded with main and additional attributes before the data is copied.
            if (((ObjectListContainer) this)["FILES"].Count < 0)
                ((ObjectListContainer) this)["FILES"].LoadGeneric(GroupAttributes.Main | GroupAttributes.AdditionalMain);
            var ds = new DataSet();
            ds.Merge(InstructionData);
            ds.Tables[InstructionEntityName].Clear();
            ds.Tables[InstructionEntityName].LoadDataRow(MainInstructionRawData.RawItems, false);
            var row = ds.Tables[InstructionEntityName].Rows[0];
            row["ReportFlag"] = "-";
            row["UseControl"] = useControl ? "+" : "-";
            row["StateName"] = "+";
            row["InstructionTypeName"] = instructionType;
            row.Set("InstructionTypeID", instructionTypeID);
            // Order is cleared, so the forwarded instruction does not inherit the source's
            // position.
            row["Order"] = DBNull.Value;

            // Looks up the instruction type in the INSTRUCTIONTYPES vocabulary by ID. If the type
            // is found, its operation fields are copied. If not, the operation columns keep the
            // values from the source row.
            var typeRow = IObjectListExtender._GetContent((IObjectList) VocabulariesLists.Instance["INSTRUCTIONTYPES"]).Rows.FindEx(instructionTypeID);
            if (typeRow != null)
            {
                row["Operation"] = typeRow["Operation"];
                row.Set("OperationID", typeRow["OperationID"]);
                row["OperationMenuCaption"] = typeRow["OperationMenuCaption"];
            }
            row["Kind"] = useControl ? "Задание" : "Уведомление";
            DataSetUtils.SetRowValue(row, "State", MailState.New);
            row["StateName"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "InstructionStateNameAttrProject");
            row["StateNameRaw"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "InstructionStateNameAttrProject");
            row["StateNameResName"] = "MS_NOTACTIVE";
            row["StateNameResRaw"] = "MS_NOTACTIVE";
            // With the flag set, the text is prefix plus original, for example "Fwd: " and "Check"
            // give "Fwd: Check". Without it the text is appended instead, giving "CheckFwd: ".
            if (useGroupRedirectTextAsPrefix)
                row["Text"] = forwardPrefixText + row["Text"];
            else
                row["Text"] = row["Text"] + forwardPrefixText;
            row["CreatorName"] = ((IObjectManager) ObjectManager.Instance).CurrentUser.Name;
            DataSetUtils.SetRowValue(row, "CreatorID", ((IObjectManager) ObjectManager.Instance).CurrentUser.UserID);
            // The subject is rebuilt from the type name alone. For example, type "Review" gives
            // "Review: ", and a null or empty type gives an empty subject.
            row["Subject"] =
                    string.IsNullOrEmpty(instructionType)
                        ? ""
                        : instructionType + ": ";
            // The initiator is read from the unmodified InstructionData, not from the rebuilt row,
            // so the forwarded copy keeps the original initiator.
            row["InitiatorName"] = InstructionData.Tables[InstructionEntityName]
                                                  .Rows[0]["InitiatorName"];
            row.Set("InitiatorID", InstructionData.Tables[InstructionEntityName]
                                                  .Rows[0]["InitiatorID"]);
            // необходимость контроля
            if (useControl)
            {
                row["Control"] = InstructionData.Tables[InstructionEntityName]
                                                .Rows[0]["Control"];
                row["ExecAuditorName"] = InstructionData.Tables[InstructionEntityName]
                                                        .Rows[0]["ExecAuditorName"];
                row.Set("ExecAuditorID", InstructionData.Tables[InstructionEntityName]
                                                        .Rows[0]["ExecAuditorID"]);
            }
            else
            {
                // Without control, the control flag is reset and the exec auditor is cleared to
                // DBNull. This way no auditing carries over into a notification.
                row["Control"] = "-";
                row["ExecAuditorName"] = DBNull.Value;
                row["ExecAuditorID"] = DBNull.Value;
            }
            // The receiver is cleared so that a new receiver has to be chosen for the forwarded
            // copy. The receiver ID is set to 0.
            row["ReceiverName"] = null;
            row.Set("ReceiverID", 0L);
            row.Set("ReportReceiverID", useControl ? InstructionData
                                                         .Tables[InstructionEntityName]
                                                         .Rows[0]["ReportReceiverID"] : (object) 0L);
            row.Set("ReportReceiverName", useControl ? InstructionData.Tables[InstructionEntityName]
                                                                      .Rows[0]["ReportReceiverName"] : 0L);

            // The old ID is captured before it is replaced. It becomes ForwardingId after the
            // object is created.
            var forwardingId = row.AsGuid("ID");
            row.Set("ID", GenerateNewID());

            UpdateSendType(row, useControl);

            var newInstruction = CreateFromRow(row);
            // The rebuilt DataSet, with all its secondary tables, becomes the new object's data.
            // This keeps it consistent with the row it was created from.
            newInstruction.InstructionData = ds;
            newInstruction.ForwardingId = forwardingId.ConvertToLong();
            newInstruction.instructionPageType = useControl
                                                     ? InstructionConstants.MailPageType.tasks
                                                     : InstructionConstants.MailPageType.notifications;
            // The priority comes from this instruction, not from RelationObject. A non-zero value
            // is used only under control. Otherwise vocabulary entry 2 is looked up, the same
            // fallback rule as in the report builder.
            long priority = Attributes.GetLong("INSTRUCTIONPRIORITY");
            IIdentifiableBusinessObject importancedic = null;
            if (priority != 0L && useControl)
                importancedic = VocabulariesLists.Instance["INSTRUCTIONPRIORITY"][priority] as IIdentifiableBusinessObject;
            else
                importancedic = VocabulariesLists.Instance["INSTRUCTIONPRIORITY"][2] as IIdentifiableBusinessObject;

            // The priority reference is set only when the vocabulary lookup returned an
            // identifiable object. A missing entry leaves the reference untouched.
            if (importancedic != null)
            {
                importancedic.Attr<string>("Control", true);
                newInstruction.SetReference("INSTRUCTIONPRIORITY", importancedic);
            }
            newInstruction.State = ObjectState.New;
            return newInstruction;
        }

        /// <summary>
        /// Tests whether an instruction belongs to a filter mode for the current user. Each case
        /// returns true when its condition holds. A case that breaks, or any mode number not
        /// listed, gives false. Some file modes and ActualAndCanBeResent load lists or parent
        /// instructions as a side effect. Only some cases test instr for null.
        /// </summary>
        public static bool GetInstructionState(Instruction instr, int stateMode, bool skipRelationObjectLoading = false)
        {
            var currentUserId = ((IObjectManager) ObjectManager.Instance).CurrentUser.UserID;
            switch (stateMode)
            {
                    #region rdbInstructions =0
                case InstructionConstants.RadioButtonsMode.Main:
                    {
                        // Main matches any instruction that is active or in work, whatever its
                        // receiver.
                        if (instr.IsActive || instr.IsInWork) return true;
                        break;
                    }
                    #endregion
                    #region rdbInstructions =1
                case InstructionConstants.RadioButtonsMode.Tasks:
                    if (instr.IsTask && instr.IsActive && instr.ReceiverID == currentUserId.GetGuid()) return true;
                    break;
                    #endregion
                    #region rdbInstructions =2
                case InstructionConstants.RadioButtonsMode.Notifications:
                    // Notifications need an active notification received by the current user that
                    // is not a report. The user ID is compared through its GUID form.
                    if (instr != null && instr.IsActive && instr.ReceiverID == currentUserId.GetGuid() && instr.IsNotification && !instr.IsReport) return true;
                    break;
                    #endregion
                    #region rdbInstructions =3
                case InstructionConstants.RadioButtonsMode.All:
                    // All needs the current user as receiver, an active or in-work state, and a
                    // task, notification or report kind.
                    if (instr != null && instr.ReceiverID == currentUserId.GetGuid() && (instr.IsActive || instr.IsInWork) && (instr.IsTask || instr.IsNotification || instr.IsReport)) return true;
                    break;
                    #endregion
                    #region rdbInstructions =4
                case InstructionConstants.RadioButtonsMode.IssuedJobsAcceptedControl:
                    // Issued tasks are active or in-work tasks created by the current user or a
                    // replacer, excluding project instructions.
                    if (instr.IsTask && (instr.IsActive || instr.IsInWork) && instr.CurrentUserOrReplacerIsCreator &&
                        !instr.IsProjectInstruction)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =5
                case InstructionConstants.RadioButtonsMode.AcceptedReports:
                    if (instr.IsReport) return true;
                    break;
                    #endregion
                    #region rdbInstructions =6
                case InstructionConstants.RadioButtonsMode.Sender:
                    if (instr.InitiatorID == currentUserId.GetGuid()) return true;
                    break;
                    #endregion
                    #region rdbInstructions =7
                case InstructionConstants.RadioButtonsMode.OutInstr:
                    if (instr.CurrentUserOrReplacerIsInitiator || instr.CurrentUserOrReplacerIsCreator ||
                        instr.CurrentUserOrReplacerIsReportResiver)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =8
                case InstructionConstants.RadioButtonsMode.InWork:
                    if (instr.IsInWork) return true;
                    break;
                    #endregion
                    #region rdbInstructions =9
                case InstructionConstants.RadioButtonsMode.Incoming:
                    if (instr.CurrentUserOrReplacerIsReceiver) return true;
                    break;
                    #endregion
                    #region rdbInstructions =10
                case InstructionConstants.RadioButtonsMode.Forwarded:
                    // Forwarded matches when the related object exists and is active or in work.
                    // The instruction's own state is not checked.
                    if (instr.RelationObject != null && (instr.RelationObject.IsActive || instr.RelationObject.IsInWork)) return true;
                    break;
                    #endregion
                    #region rdbInstructions =11
                case InstructionConstants.RadioButtonsMode.AllTasks:
                    if (instr.IsTask) return true;
                    break;
                    #endregion
                    #region rdbInstructions =12
                case InstructionConstants.RadioButtonsMode.AllReports:
                    if (instr.RelationObject != null) return true;
                    break;
                    #endregion
                    #region rdbInstructions =13
                case InstructionConstants.RadioButtonsMode.TreeListOnly:
                    // TreeListOnly accepts any non-null instruction.
                    return instr != null;

                #endregion
                    #region rdbInstructions =14
                case InstructionConstants.RadioButtonsMode.CheckReports:
                    {
                        // CheckReports needs a done instruction with a related object. Roles are
                        // then checked on the related object for a report, and on the instruction
                        // itself otherwise.
                        if (!(instr.IsDone &&
                              instr.RelationObject != null)) return false;

                        var target = instr.IsReport ? instr.RelationObject : instr;
                        var result = target.CurrentUserOrReplacerIsInitiator ||
                                     target.CurrentUserOrReplacerIsCreator ||
                                     target.CurrentUserOrReplacerIsReportResiver;
                        return result;
                    }
                    #endregion
                    #region rdbInstructions =15
                case InstructionConstants.RadioButtonsMode.UserInstructions:
                    // Matches when the current user is receiver, creator or report receiver.
                    // Replacers are not considered here, unlike the CurrentUserOrReplacer modes.
                    if (instr.ReceiverID == currentUserId.GetGuid() ||
                        instr.CreatorID == currentUserId.GetGuid() ||
                        instr.ReportReceiverID ==
                        currentUserId.GetGuid())
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =17
                case InstructionConstants.RadioButtonsMode.LinkedInstruction:
                    // For a report, the attachment is looked for on the related object. For any
                    // other instruction, it is looked for on the instruction itself.
                    if (instr.IsReport)
                    {
                        if (instr.RelationObject != null &&
                            instr.RelationObject.Attachment != null)
                            return true;
                    }
                    else if (instr.Attachment != null)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =18
                case InstructionConstants.RadioButtonsMode.LinkedReport:
                    // This is the mirror of LinkedInstruction: a non-report checks the related
                    // object's attachment, and a report checks its own.
                    if (!instr.IsReport)
                    {
                        if (instr.RelationObject != null &&
                            instr.RelationObject.Attachment != null)
                            return true;
                    }
                    else if (instr.Attachment != null)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =19
                case InstructionConstants.RadioButtonsMode.EnclosedFiles:
                    // Enclosed files mean the instruction's own attachment for a non-report, and
                    // the related object's attachment for a report.
                    if (!instr.IsReport)
                    {
                        if (instr.Attachment != null)
                            return true;
                    }
                    else if (instr.RelationObject != null &&
                             instr.RelationObject.Attachment != null)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =20
                case InstructionConstants.RadioButtonsMode.CheckInstructionFiles:
                    // Checks for files that really exist. A count of 0 or less triggers loading
                    // the file list, and the count is then read again. An instruction with no
                    // files is loaded each time it is tested.
                    if (!instr.IsReport)
                    {
                        if (instr.FilesCount <= 0)
                            ((ILoadable) instr.Files).EnsureMode(GroupAttributes.Main | GroupAttributes.AdditionalMain);
                        if (instr.FilesCount > 0)
                            return true;
                    }
                    else if (instr.RelationObject != null &&
                             instr.RelationObject.Attachment != null)
                    {
                        // For a report, the related object's files are checked, and the same
                        // load-then-recount rule applies.
                        if (instr.RelationObject.FilesCount <= 0)
                            ((ILoadable) instr.RelationObject.Files).EnsureMode(GroupAttributes.Main |
                                                                                GroupAttributes.AdditionalMain);
                        if (instr.RelationObject.FilesCount > 0)
                            return true;
                    }
                    break;
                    #endregion
                    #region rdbInstructions =21
                case InstructionConstants.RadioButtonsMode.LinkedInstructionInReport:
                    if (instr.IsReport)
                    {
                        if (instr.Attachment != null)
                            return true;
                    }
                    else if (instr.RelationObject != null &&
                             instr.RelationObject.Attachment != null)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =22
                case InstructionConstants.RadioButtonsMode.CheckReportFiles:
                    // This is the mirror of CheckInstructionFiles: a report counts its own files,
                    // and a non-report counts the files of a related object that has an
                    // attachment.
                    if (instr.IsReport)
                    {
                        if (instr.FilesCount <= 0)
                            ((ILoadable) instr.Files).EnsureMode(GroupAttributes.Main | GroupAttributes.AdditionalMain);
                        if (instr.FilesCount > 0)
                            return true;
                    }
                    else
                    {
                        if (instr.RelationObject != null &&
                            instr.RelationObject.Attachment != null)
                        {
                            if (instr.RelationObject.FilesCount <= 0)
                                ((ILoadable) instr.RelationObject.Files).EnsureMode(GroupAttributes.Main |
                                                                                    GroupAttributes.AdditionalMain);
                            if (instr.RelationObject.FilesCount > 0)
                                return true;
                        }
                    }
                    break;
                    #endregion
                    #region rdbInstructions =23
                case InstructionConstants.RadioButtonsMode.AllowedToReport:
                    return instr.RecieverAutomated;
                    #endregion
                    #region rdbInstructions =24
                case InstructionConstants.RadioButtonsMode.UserReportInstruction:
                    if (instr.ReportReceiverID == currentUserId.GetGuid())
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =25
                case InstructionConstants.RadioButtonsMode.ProjectAll:
                    if (instr.IsProjectAny) return true;
                    break;
                    #endregion
                    #region rdbInstructions =26
                case InstructionConstants.RadioButtonsMode.ActualAndCanBeResent:
                    // Only done reports qualify. The nearest redirect parent above the related
                    // object must be a redirect that is still in work or active, and it is loaded
                    // before its state is read. A missing parent gives false.
                    if (instr.IsReport && instr.IsDone)
                    {
                        var parent = FindRedirectedParent(instr.RelationObject);
                        if (parent == null) break;
                        parent.LoadGeneric(GroupAttributes.Main | GroupAttributes.AdditionalMain);
                        if ((parent.IsRedirect && (parent.IsInWork || parent.IsActive)))
                            return true;
                    }
                    break;
                    #endregion
                    #region rdbInstructions =27
                case InstructionConstants.RadioButtonsMode.ProjectReport:
                    if (instr.IsReportDone)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =28
                case InstructionConstants.RadioButtonsMode.CanRedirect:
                    if (instr.CurrentUserOrReplacerIsCreator)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =29
                case InstructionConstants.RadioButtonsMode.CanWork:
                    if (instr.CurrentUserOrReplacerIsWorker)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =30
                case InstructionConstants.RadioButtonsMode.CanAccept:
                    if (instr.IsActive)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =31
                case InstructionConstants.RadioButtonsMode.CanReject:
                    if (instr.IsDone)
                        return true;
                    break;
                    #endregion
                    #region rdbInstructions =34
                case InstructionConstants.RadioButtonsMode.ApprovalIncoming:
                    // Approval incoming needs an active notification whose receiver is the current
                    // user or a replacer.
                    return instr.IsActive &&
                           instr.IsNotification &&
                           instr.CurrentUserOrReplacerIsReceiver;
                    #endregion
                    #region rdbInstructions =35
                case InstructionConstants.RadioButtonsMode.CanShowResolution:
                    return instr.IsNotification &&
                           !instr.IsReport &&
                           instr.IsApproved &&
                           instr.CurrentUserOrReplacerIsReceiver;
                    #endregion
                    #region rdbInstructions =36
                case InstructionConstants.RadioButtonsMode.Bypass:
                    return instr.IsCurrentUserOrReplacerObviousReceiver;
                    #endregion
                    #region rdbInstructions =37
                case InstructionConstants.RadioButtonsMode.ApprovalLinkedInstruction:
                    // The file list comes from the related object's attachment for a report, or
                    // from the instruction's own attachment otherwise. The mode matches only if
                    // that list has files after an on-demand load.
                    IModifiableList<IFile> listFiles = null;
                    if (instr.IsReport)
                    {
                        if (instr.RelationObject != null &&
                            instr.RelationObject.Attachment != null)
                            listFiles =
                                instr.RelationObject.Attachment.Files;
                    }
                    else if (instr.Attachment != null)
                        listFiles = instr.Attachment.Files;

                    if (listFiles != null)
                    {
                        if (((ICollection) listFiles).Count <= 0)
                            ((ILoadable) listFiles).EnsureMode(GroupAttributes.Main | GroupAttributes.AdditionalMain);
                        if (((ICollection) listFiles).Count > 0)
                            return true;
                    }
                    break;
                    #endregion
                    #region rdbInstructions =38
                case InstructionConstants.RadioButtonsMode.ApprovalLinkedReport:
                    // The listFiles variable declared in the previous case is reused. The sides
                    // are swapped: a non-report uses the related object's attachment, and a report
                    // uses its own.
                    listFiles = null;
                    if (!instr.IsReport)
                    {
                        if (instr.RelationObject != null &&
                            instr.RelationObject.Attachment != null)
                            listFiles =
                                instr.RelationObject.Attachment.Files;
                    }
                    else if (instr.Attachment != null)
                        listFiles = instr.Attachment.Files;

                    if (listFiles != null)
                    {
                        if (((ICollection) listFiles).Count <= 0)
                            ((ILoadable) listFiles).EnsureMode(GroupAttributes.Main | GroupAttributes.AdditionalMain);
                        if (((ICollection) listFiles).Count > 0)
                            return true;
                    }
                    break;
                    #endregion
                    #region rdbInstructions =39
                case InstructionConstants.RadioButtonsMode.ApprovalAllowedToExecute:
                    return instr.IsReport && instr.IsApproved;

                #endregion
                    #region rdbInstructions =40
                case InstructionConstants.RadioButtonsMode.CanShowProject:
                    // Requires a project instruction with at least one entry in ReceiverList.
                    return (instr.IsProjectInstruction) && instr.ReceiverList.Count > 0;
                    #endregion
                    #region rdbInstructions =41
                // A quick report (approve or decline) is sent by the receiver of the task, so it is
                // available only to the receiver or the receiver's replacer.
                case InstructionConstants.RadioButtonsMode.QuickReportAvailable:
                    return instr.CurrentUserOrReplacerIsReceiver;
                    #endregion

                // Unknown mode numbers give false.
                default:
                    return false;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Searches upward through PARENTSHEAFS, depth first, for the nearest parent linked by the
        /// redirect main message sheaf type. For each parent row, a matching sheaf type ends the
        /// search at that parent. Otherwise the search recurses into that parent's own parents, and
        /// the first non-null result stops the loop. A null instruction, or no match anywhere,
        /// gives null.
        /// </summary>
        private static Instruction FindRedirectedParent(Instruction instruction)
        {
            if (instruction == null) return null;
            var parentSheafs = ((ObjectListContainer) instruction)["PARENTSHEAFS"];

            // A negative count means the sheaf list is not loaded yet, so it is loaded before its
            // members are read.
            if (parentSheafs.Count < 0)
                instruction.LoadListGeneric("PARENTSHEAFS");

            Instruction parent = null;
            var membersPraentSheafs = parentSheafs.SelectMembers(new[] {"ID", "SheafTypeChild"});
            foreach (var parentResult in membersPraentSheafs)
            {
                // The parent instruction is fetched before its sheaf type is checked, because it
                // is needed either as the result or as the start of the recursive search.
                var parentInstruction = GetInstruction(parentResult.GetLong("ID"));
                if (parentResult.GetInt("SheafTypeChild") == (int) Instructions.TreeListDataSourceCreatorBase.SheafTypes.RedirectMainMsgSheafType)
                {
                    parent = parentInstruction;
                    break;
                }
                else
                    parent = FindRedirectedParent(parentInstruction);
                if (parent != null)
                    break;
            }
            return parent;
        }

        /// <summary>
        /// Chooses the controlled or uncontrolled default send type and stores the resulting
        /// SendTypeID in the row. The builder derives that ID from the send type it was given.
        /// </summary>
        private static void UpdateSendType(DataRow dataRow, bool useControl)
        {
            var builder = new SendTypeBuilder
                              {SendType = useControl ? InstructionDefaults.SendTypeControlled : InstructionDefaults.SendTypeNotControlled};
            dataRow["SendTypeID"] = builder.SendTypeID;
        }

        /// <summary>
        /// Maps a user version ID to the ID of the current version of the same user. An ID already
        /// present in the USERS vocabulary is returned as it is. Otherwise VOCABULARY is queried,
        /// and the result is -1 if no current version is found.
        /// </summary>
        public static long GetActualUserId(long userVersionId)
        {
            if (VocabulariesList["USERS"].SelectMembers("ID", "ID = @1", userVersionId).Any())
                return userVersionId;

            var tableVocabulary = SessionContext.CurrentContext.RepositoryManager.GetEntity("VOCABULARY");
            var vocabularyObjId = tableVocabulary.GetAttribute("VocabularyObjID");
            var id = tableVocabulary.GetAttribute("ID");
            var actual = tableVocabulary.GetAttribute("Actual");

            // The query keeps rows whose Actual flag is "+" and whose VocabularyObjID is one of
            // the VocabularyObjIDs of the row with the given ID. For example, a stale version ID
            // 17 that shares its object ID with a current row 42 resolves to 42.
            var condition = new AttributeConstraint(ConstraintOperations.Equal, actual, "+");
            var inquery = new InQueryConstraint(vocabularyObjId, tableVocabulary, vocabularyObjId);
            inquery.Constraint = new AttributeConstraint(ConstraintOperations.Equal, id, userVersionId);

            var groupconstraint = new GroupConstraint(ConstraintGroups.And, new IConstraint[] {condition, inquery});
            var constraint = ConstraintSaver.ConstraintSave(groupconstraint);

            // The -1 start value is what is returned when the callback sees no rows. Otherwise it
            // holds the ID from the first row the callback received.
            var actualId = -1L;
            SessionContext.CurrentContext.DataSource.GetObjectsList("VOCABULARY", -1, -1, GroupAttributes.None, new[] {"ID"}, constraint, null,
            delegate(DataSet ds, System.Exception exception, ParseDataOptions options)
            {
                ds.Tables[0].AcceptChanges();
                if (ds.Tables[0].Rows.Count > 0)
                    actualId = ds.Tables[0].Rows[0]["ID"].ConvertToLong();
            }, true);
            return actualId;
        }
    }
}
