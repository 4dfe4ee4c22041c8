/*
 * Carries out the instruction commands of the tab. Each handler reads the current selection (grid
 * FullSelection, FullSelectionIds, SelectedObject or the focused row) and resolves instructions
 * through _controller.GetInstructionByID. It then passes them to BaseView.WindowManager or to
 * methods on the instruction, removes affected rows and calls RefreshGrid. GetSelectedState and
 * CanGroupMoveToArchive only answer whether a command fits the current selection; GetSelectedState
 * looks at one selected instruction. Several handlers lock an instruction before opening or
 * changing it and unlock it when no card opens or the work is done, and the archive handlers
 * compare the ids they get back with the ones they asked for to report partial results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraTabbedMdi;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls;
using TalbeVia.SmartControls.Interfaces;
using BusinessObject = TalbeVia.BusinessObjects.Base.BusinessObject;
using RegularBusinessObject = TalbeVia.BusinessObjects.Base.RegularBusinessObject;
using CommonTypes = TalbeVia.CommonTypes;
using ColumnProperties = TalbeVia.GuiBase.ColumnProperties;
using DetailsMessageBox = TalbeVia.GuiBase.DetailsMessageBox;
using ResourceMessageBox = TalbeVia.GuiBase.ResourceMessageBox;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Security.Client;

namespace TalbeVia.SmartControls
{
    public sealed partial class InstructionsTab : DocumentView, IInstructionsListView, INewArchitecture
    {
        /// <summary>
        /// Hit-tests the double click so that only a click on a row activates the instruction;
        /// clicks on headers or empty space fall through and do nothing.
        /// </summary>
        private void TreeListOnDoubleClick(object sender, EventArgs eventArgs)
        {
            TreeList treeList = (TreeList)sender;
            // Control.MousePosition is in screen coordinates, while CalcHitInfo expects tree-list
            // client coordinates, so the point is converted first.
            Point point = treeList.PointToClient(Control.MousePosition);
            TreeListHitInfo treeListHitInfo = treeList.CalcHitInfo(point);
            if (treeListHitInfo.HitInfoType == HitInfoType.Row)
            {
                OnInstructionActivate(sender, eventArgs);
            }
        }

        /// <summary>
        /// Restores the selected archived instructions. Selected objects that are not Instruction
        /// are dropped before the window manager is called. For a multiple selection, rows that
        /// were not restored are copied aside first so a failure dialog can list them, and the rows
        /// of restored ids are then removed from the view.
        /// </summary>
        private void OnInstructionRestoreFromArchive(object sender, ItemClickEventArgs args)
        {
            List<TalbeVia.BusinessObjects.Instruction> instructions = new List<TalbeVia.BusinessObjects.Instruction>();
            foreach (IViewableObject viewableObject in grid.FullSelection)
            {
                TalbeVia.BusinessObjects.Instruction instruction = viewableObject as TalbeVia.BusinessObjects.Instruction;
                if (instruction != null)
                {
                    instructions.Add(instruction);
                }
            }
            // A null result ends the handler with no row removal, message or refresh.
            List<long> restoredIds = BaseView.WindowManager.InstructionsMakeActive(this, instructions);
            if (restoredIds == null)
            {
                return;
            }
            DataTable dataTable = null;
            // The copy of unrestored rows is built only for more than one instruction, because the
            // summary dialogs below appear only in that case.
            if (instructions.Count > 1)
            {
                DataTable selectedTable = GetSelectedTable();
                if (selectedTable != null && selectedTable.Rows.Count > 0)
                {
                    // Select() with no filter returns every row, and Clone copies only the schema,
                    // so dataTable starts empty and takes just the rows whose ID is missing from
                    // restoredIds. Example: selected ids 3, 7, 9 with 3 and 9 restored leaves only
                    // row 7.
                    DataRow[] rows = selectedTable.Select();
                    dataTable = rows[0].Table.Clone();
                    foreach (DataRow dataRow in rows)
                    {
                        long id = CommonUtils.ConvertToLong(dataRow["ID"]);
                        if (!restoredIds.Contains(id))
                        {
                            dataTable.Rows.Add(dataRow.ItemArray);
                        }
                    }
                }
            }
            // Runs for single and multiple selections alike, so a restored single instruction also
            // leaves the view.
            this.DeleteDataRowsById(restoredIds);
            if (instructions.Count > 1)
            {
                // Fewer returned ids than requested means partial success; the format receives the
                // restored count and then the requested count, e.g. 2 and 3.
                if (instructions.Count > restoredIds.Count)
                {
                    string caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInformation");
                    string messageFormat = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgErrorMakeActiveFormat");
                    string message = string.Format(messageFormat, restoredIds.Count, instructions.Count);
                    string detailsCaption = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "captionErrorMakeActiveInstructionList");
                    List<ColumnProperties> columnProperties = this.GetColumnProperties();
                    foreach (ColumnProperties column in columnProperties)
                    {
                        // A column that was visible or already changeable stays changeable in the
                        // dialog; every column is hidden, and then only the four fixed fields are
                        // shown and locked.
                        column.AllowChange = column.Visible || column.AllowChange;
                        column.Visible = false;
                        if (column.FieldName == "CreateDateTime" || column.FieldName == "StateName" || column.FieldName == "Text" || column.FieldName == "InstructionTypeName")
                        {
                            column.Visible = true;
                            column.AllowChange = false;
                        }
                    }
                    // The using block disposes the dialog once its modal display closes.
                    using (DetailsMessageBox detailsMessageBox = new DetailsMessageBox(caption, message, MessageBoxIcon.Exclamation, detailsCaption, dataTable, columnProperties, false))
                    {
                        detailsMessageBox.ShowDialog(this);
                    }
                }
                else
                {
                    // When every requested instruction came back, a plain info message with the
                    // count is shown instead; a single restored instruction gets no message at
                    // all.
                    string successFormat = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgSuccessMakeActiveFormat");
                    string successMessage = string.Format(successFormat, restoredIds.Count);
                    ResourceMessageBox.ShowInfo(this, successMessage);
                }
            }
            // Reached on every path where the window manager returned a list.
            this.RefreshGrid();
        }

        /// <summary>
        /// With a displayed document, the grid settings are reapplied from its configuration node
        /// before the document reloads its instructions and the data is redisplayed.
        /// CheckFocusedNode runs even when nothing is displayed.
        /// </summary>
        public void RefreshGrid()
        {
            if (DisplayedObject != null)
            {
                GridSettingsManager.SetGridSettings(grid.ConfigurationNode, grid.Grid, null);
                DisplayedDocument.RefreshInstructions();
                DisplayData();
            }
            CheckFocusedNode();
        }

        private bool CanGroupMoveToArchive()
        {
            // Works on data rows rather than Instruction objects, so it reads the raw State,
            // UseControl and ReportFlag columns.
            List<DataRow> selectedDataRows = SelectedDataRows;
            // A null or empty selection disables the group action.
            if (selectedDataRows == null || Enumerable.Count<DataRow>(selectedDataRows) == 0)
            {
                return false;
            }
            // Returns true as soon as any one row qualifies: State equals InstructionState.Active,
            // UseControl and ReportFlag are not "+", and the current user or replacer is receiver.
            // One qualifying row among many is enough.
            foreach (DataRow selectedDataRow in selectedDataRows)
            {
                bool isActive = DataSetTools.AsInt(selectedDataRow, "State") == (int)InstructionState.Active;
                bool isUnderControl = DataSetTools.AsString(selectedDataRow, "UseControl") == "+";
                bool isClosed = DataSetTools.AsString(selectedDataRow, "ReportFlag") == "+";
                if (isActive && !isUnderControl && !isClosed && TalbeVia.BusinessObjects.Instruction.CheckIsCurrentUserOrReplacerReceiver(selectedDataRow))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates the predicate chosen by stateMode against the single selected instruction.
        /// When GetSingleSelectedInstructionOrDefault yields null (several ids, or nothing
        /// resolvable), every mode returns false. Values with no case label, such as 18 or anything
        /// above 33, reach default and also return false. User comparisons use the current user's
        /// Guid, and assistant checks convert the other party's id to long for IsAssistantFor.
        /// </summary>
        private bool GetSelectedState(int stateMode, bool skipRelationObjectLoading = false)
        {
            ICurrentUser currentUser = ((IObjectManager)ObjectManager.Instance).CurrentUser;
            Guid currentUserId = currentUser.UserID.GetGuid();
            TalbeVia.BusinessObjects.Instruction singleSelectedInstructionOrDefault = GetSingleSelectedInstructionOrDefault();
            if (singleSelectedInstructionOrDefault == null)
            {
                return false;
            }
            bool result = false;
            switch (stateMode)
            {
                case 0:
                    // Mode 0: the instruction is active or in work, with no user check.
                    result = singleSelectedInstructionOrDefault.IsActive || singleSelectedInstructionOrDefault.IsInWork;
                    break;
                case 1:
                    // Mode 1: an active task whose receiver is the current user or their replacer.
                    result = singleSelectedInstructionOrDefault.IsTask && singleSelectedInstructionOrDefault.IsActive && singleSelectedInstructionOrDefault.CurrentUserOrReplacerIsReceiver;
                    break;
                case 2:
                    {
                        // Counts the selection in whichever view is current, the grid or the tree
                        // list; if CurrentViewType is neither, isSingleSelected is false and so is
                        // the result.
                        bool isSingleSelected = (grid.SelectedCount == 1 && CurrentViewType == ViewTypes.Grid) || (((CollectionBase)treeList.Selection).Count == 1 && CurrentViewType == ViewTypes.TreeList);
                        // Mode 2 also excludes tasks and reports, leaving active instructions of
                        // other kinds received by the user or replacer.
                        result = isSingleSelected && singleSelectedInstructionOrDefault.IsActive && !singleSelectedInstructionOrDefault.IsTask && !singleSelectedInstructionOrDefault.IsReport && singleSelectedInstructionOrDefault.CurrentUserOrReplacerIsReceiver;
                        break;
                    }
                case 3:
                    // Mode 3 checks the grid count even when the tree list is current, and
                    // requires the current user to be the receiver directly, with no replacer or
                    // assistant path.
                    result = grid.SelectedCount == 1 && singleSelectedInstructionOrDefault.ReceiverID == currentUserId && (singleSelectedInstructionOrDefault.IsActive || singleSelectedInstructionOrDefault.IsInWork) && (singleSelectedInstructionOrDefault.IsTask || singleSelectedInstructionOrDefault.IsNotification || singleSelectedInstructionOrDefault.IsReport);
                    break;
                case 4:
                    // Mode 4: a task, active or in work, created by the current user or by someone
                    // the user assists.
                    result = singleSelectedInstructionOrDefault.IsTask && (singleSelectedInstructionOrDefault.IsActive || singleSelectedInstructionOrDefault.IsInWork) && (singleSelectedInstructionOrDefault.CreatorID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.CreatorID)));
                    break;
                case 5:
                    result = singleSelectedInstructionOrDefault.IsReport;
                    break;
                case 6:
                    // Mode 6: the current user is the initiator or assists the initiator.
                    result = singleSelectedInstructionOrDefault.InitiatorID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.InitiatorID));
                    break;
                case 7:
                    // Mode 7 accepts any of three roles (initiator, creator, report receiver),
                    // either directly or as that person's assistant.
                    result = singleSelectedInstructionOrDefault.InitiatorID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.InitiatorID)) || singleSelectedInstructionOrDefault.CreatorID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.CreatorID)) || singleSelectedInstructionOrDefault.ReportReceiverID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.ReportReceiverID));
                    break;
                case 8:
                    result = singleSelectedInstructionOrDefault.IsProjectAny;
                    break;
                case 9:
                    result = !singleSelectedInstructionOrDefault.IsUserAViewer;
                    break;
                case 10:
                    result = singleSelectedInstructionOrDefault.IsUserAViewer;
                    break;
                case 11:
                    result = singleSelectedInstructionOrDefault.CurrentUserOrReplacerIsReceiver;
                    break;
                case 12:
                    // Mode 12 uses only an already present RelationObject; it never loads one.
                    result = singleSelectedInstructionOrDefault.RelationObject != null && (singleSelectedInstructionOrDefault.RelationObject.IsActive || singleSelectedInstructionOrDefault.RelationObject.IsInWork);
                    break;
                case 13:
                    result = grid.SelectedCount == 1;
                    break;
                case 14:
                    {
                        // Mode 14 may load the relation object: a report uses its ParentID
                        // attribute and any other instruction its own ID. Passing
                        // skipRelationObjectLoading as true avoids the load and relies on what
                        // RelationObject already holds.
                        if (!skipRelationObjectLoading && singleSelectedInstructionOrDefault.RelationObject == null)
                        {
                            singleSelectedInstructionOrDefault.SetRelationObject(singleSelectedInstructionOrDefault.IsReport ? singleSelectedInstructionOrDefault.Attributes.GetLong("ParentID") : singleSelectedInstructionOrDefault.ID);
                        }
                        // If no relation object is present after the optional load, the mode
                        // answers false.
                        if (singleSelectedInstructionOrDefault.RelationObject == null)
                        {
                            result = false;
                            break;
                        }
                        // For a report the participant checks apply to the related instruction;
                        // otherwise they apply to the selected one.
                        TalbeVia.BusinessObjects.Instruction instruction = (!singleSelectedInstructionOrDefault.IsReport) ? singleSelectedInstructionOrDefault : singleSelectedInstructionOrDefault.RelationObject;
                        bool isParticipant = instruction.InitiatorID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(instruction.InitiatorID)) || instruction.CreatorID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(instruction.CreatorID)) || instruction.ReportReceiverID == currentUserId || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(instruction.ReportReceiverID));
                        // True only when the selected instruction IsDone and the user takes part
                        // through one of the three roles.
                        result = (singleSelectedInstructionOrDefault.IsDone ? isParticipant : false);
                        break;
                    }
                case 15:
                    result = singleSelectedInstructionOrDefault.IsTask;
                    break;
                case 16:
                    // Unlike mode 14, mode 16 reloads the relation object even when one is already
                    // set, unless loading is skipped.
                    if (!skipRelationObjectLoading)
                    {
                        singleSelectedInstructionOrDefault.SetRelationObject(singleSelectedInstructionOrDefault.IsReport ? singleSelectedInstructionOrDefault.Attributes.GetLong("ParentID") : singleSelectedInstructionOrDefault.ID);
                    }
                    result = singleSelectedInstructionOrDefault.RelationObject != null;
                    break;
                case 17:
                    // Mode 17 uses CurrentUserIsReceiver rather than the replacer variant and adds
                    // direct creator or ExecAuditorID matches, with no assistant checks.
                    result = singleSelectedInstructionOrDefault.CurrentUserIsReceiver || singleSelectedInstructionOrDefault.CreatorID == currentUserId || singleSelectedInstructionOrDefault.ExecAuditorID == currentUserId;
                    break;
                case 19:
                    result = singleSelectedInstructionOrDefault.ExecAuditorID == currentUserId;
                    break;
                case 20:
                    // Mode 20 is true when RecieverAutomated is false.
                    result = !singleSelectedInstructionOrDefault.RecieverAutomated;
                    break;
                case 21:
                    result = singleSelectedInstructionOrDefault.IsReportDone;
                    break;
                case 22:
                    {
                        // Mode 22 compares the current user's Guid converted to long with the
                        // WorkerID attribute, or accepts an assistant of that worker.
                        long workerId = singleSelectedInstructionOrDefault.Attributes.GetLong("WorkerID");
                        result = (CommonUtils.ConvertToLong(currentUserId) == workerId || currentUser.IsAssistantFor(workerId));
                        break;
                    }
                case 23:
                    result = singleSelectedInstructionOrDefault.IsInWork;
                    break;
                case 24:
                    result = singleSelectedInstructionOrDefault.IsActive;
                    break;
                case 25:
                    {
                        // Mode 25: the instruction has a parent and that parent is done; a missing
                        // parent gives false.
                        TalbeVia.BusinessObjects.Instruction parent = singleSelectedInstructionOrDefault.Parent;
                        result = (parent != null && parent.IsDone);
                        break;
                    }
                case 26:
                    // Mode 26 walks report → relation object → its parent, checking each link for
                    // null before use. The parent must be a redirect that is in work or active,
                    // and the selected report must be done.
                    result = (singleSelectedInstructionOrDefault.IsReport && singleSelectedInstructionOrDefault.IsDone && singleSelectedInstructionOrDefault.RelationObject != null && singleSelectedInstructionOrDefault.RelationObject.Parent != null && singleSelectedInstructionOrDefault.RelationObject.Parent.IsRedirect && (singleSelectedInstructionOrDefault.RelationObject.Parent.IsInWork || singleSelectedInstructionOrDefault.RelationObject.Parent.IsActive));
                    break;
                case 27:
                    result = singleSelectedInstructionOrDefault.IsDone;
                    break;
                case 28:
                    // Mode 28: a project of any kind where the current user is initiator, creator
                    // or report receiver.
                    result = (singleSelectedInstructionOrDefault.IsProjectAny && (singleSelectedInstructionOrDefault.CurrentUserIsInitiator || singleSelectedInstructionOrDefault.CurrentUserIsCreator || singleSelectedInstructionOrDefault.IsCurrentUserReportReceiver));
                    break;
                case 29:
                    result = singleSelectedInstructionOrDefault.IsCurrentUserOrReplacerObviousReceiver;
                    break;
                case 30:
                    result = (singleSelectedInstructionOrDefault.IsReport && singleSelectedInstructionOrDefault.IsApproved);
                    break;
                case 31:
                    result = singleSelectedInstructionOrDefault.IsEditRightEnabled;
                    break;
                case 32:
                    // Mode 32: an active notification whose receiver is the current user.
                    result = (singleSelectedInstructionOrDefault.IsActive && singleSelectedInstructionOrDefault.IsNotification && singleSelectedInstructionOrDefault.CurrentUserIsReceiver);
                    break;
                case 33:
                    // Returns directly instead of breaking; the result is the same as assigning
                    // result.
                    return singleSelectedInstructionOrDefault.IsProjectInstruction && singleSelectedInstructionOrDefault.ReceiverList.Count > 0;
                default:
                    return false;
            }
            return result;
        }

        /// <summary>
        /// Resolves at most one selected instruction. More than one id gives null, and an empty id
        /// list falls back to the ID of SelectedObject when that is an IViewableObject.
        /// </summary>
        private TalbeVia.BusinessObjects.Instruction GetSingleSelectedInstructionOrDefault()
        {
            long[] selectedIds = FullSelectionIds;
            // Count() on the array equals its Length, so this rejects a selection of two or more
            // ids.
            if (selectedIds == null || selectedIds.Count() > 1)
            {
                return null;
            }
            if (selectedIds.Length == 0)
            {
                IViewableObject viewableObject = SelectedObject as IViewableObject;
                if (viewableObject != null)
                {
                    selectedIds = new long[1]
                    {
                        viewableObject.ID
                    };
                }
            }
            // Ids of zero or below are skipped by the filter. If none is positive, FirstOrDefault
            // yields 0, and 0 is what the controller is asked for. Example: [42] looks up 42,
            // while [0] looks up 0.
            return _controller.GetInstructionByID(selectedIds.FirstOrDefault((long x) => x > 0));
        }

        /// <summary>
        /// Opens the card of the selected instruction after locking it. A failed lock (negative
        /// result) only logs a warning, and the card is opened anyway.
        /// </summary>
        private void OpenInstruction()
        {
            if (SelectedObject == null)
            {
                return;
            }
            TalbeVia.BusinessObjects.Instruction instruction = CommonUtils.Cast<TalbeVia.BusinessObjects.Instruction>(SelectedObject);
            if (instruction.LockInstruction() < 0)
            {
                log.WarnFormat("Поручение {0} заблокировано другим пользователем", instruction.ID);
            }
            // A Default binding mode is switched to Manual on the instruction before its card
            // opens.
            if (instruction.DocumentBinding == TalbeVia.BusinessObjects.Instruction.DocumentBindingMode.Default)
            {
                instruction.DocumentBinding = TalbeVia.BusinessObjects.Instruction.DocumentBindingMode.Manual;
            }
            // When no card comes back the lock is released here; when a card opens, this method
            // leaves the lock in place. The grid is refreshed in both cases.
            Form card = BaseView.WindowManager.OpenCard(SelectedObject as IIdentifiableBusinessObject);
            if (card == null)
            {
                instruction.UnLockInstruction();
            }
            RefreshGrid();
        }

        /// <summary>
        /// Opens the card of the selected instruction's related object. The grid is refreshed only
        /// when OpenCard returns null; a missing relation object just logs a warning with the
        /// instruction id.
        /// </summary>
        private void OpenReport()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                log.WarnFormat("Выделенный объект не является порученим: Id={0}", SelectedObject.UID.ConvertToInt());
                return;
            }
            if (instruction.RelationObject != null)
            {
                Form card = BaseView.WindowManager.OpenCard(instruction.RelationObject);
                if (card == null)
                {
                    RefreshGrid();
                }
            }
            else
            {
                log.WarnFormat("OpenReport. Для данного поручения отсутствует связанный объект: instructionId={0}", instruction.UID.ConvertToInt());
            }
        }

        /// <summary>
        /// Delete marks the focused row as deleted, and AcceptChanges then removes it from its
        /// table, so no pending deletion stays in the data.
        /// </summary>
        public void DeleteSelectedDataRow()
        {
            DataRow dataRow = grid.FocusedRow;
            if (dataRow != null)
            {
                dataRow.Delete();
                dataRow.AcceptChanges();
            }
        }

        /// <summary>
        /// Hands the selected project to the mail client. A missing selection throws with a
        /// resource key as its message. Exceptions from sending are logged and shown as an error,
        /// and the info message appears only when sending reports true.
        /// </summary>
        private void SendProjectToMail()
        {
            if (FullSelectionIds == null)
            {
                throw new Exception("errInstructionNoSelected");
            }
            TalbeVia.BusinessObjects.Instruction instruction = (TalbeVia.BusinessObjects.Instruction)SelectedObject;
            bool sent;
            try
            {
                sent = instruction.SendProjectToMailClient(new WindowInfo(this));
            }
            catch (Exception ex)
            {
                log.Error("barButtonInstructionSendProjectToMail_ItemClick: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
                return;
            }
            if (sent)
            {
                ResourceMessageBox.ShowInfo(this, "InstructionProjectSent");
            }
        }

        private void DeleteInstruction()
        {
            // Nothing is deleted unless the user answers Yes.
            if (ResourceMessageBox.ShowQuestion(this, "textDeleteInstruction", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            // Ids of successfully deleted instructions are collected, and their rows are removed
            // after the loop. A negative id is skipped.
            int result = -1;
            List<long> deletedIds = new List<long>();
            long[] fullSelectionIds = FullSelectionIds;
            TalbeVia.BusinessObjects.Instruction instruction;
            foreach (long id in fullSelectionIds)
            {
                if (id >= 0)
                {
                    instruction = _controller.GetInstructionByID(id);
                    // Each instruction is deleted through the window manager with this control's
                    // form as owner; a negative result leaves its row in place.
                    result = BaseView.WindowManager.DeleteInstruction(FindForm(), instruction);
                    if (result >= 0)
                    {
                        deletedIds.Add(id);
                    }
                }
            }
            // Rows are removed only for ids that were deleted. The grid is refreshed only when at
            // least one deletion succeeded, while the preview is refreshed in every case.
            this.DeleteDataRowsById(deletedIds);
            if (deletedIds.Count > 0)
            {
                RefreshGrid();
            }
            preview.Refresh();
        }

        /// <summary>
        /// Moves the selected instructions to the archive. This mirrors the restore handler, but it
        /// builds the list from FullSelectionIds through the controller, skipping unknown ids, and
        /// copies unarchived rows from grid.SelectedRows.
        /// </summary>
        private void InstructionMoveToArchive()
        {
            List<TalbeVia.BusinessObjects.Instruction> instructions = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            TalbeVia.BusinessObjects.Instruction instruction;
            foreach (long id in fullSelectionIds)
            {
                if (id >= 0)
                {
                    instruction = _controller.GetInstructionByID(id);
                    if (instruction != null)
                    {
                        instructions.Add(instruction);
                    }
                }
            }
            // The window manager returns the ids it archived; null ends the handler without
            // changes or messages.
            List<long> archivedIds = BaseView.WindowManager.InstructionMoveToArchive(this, instructions);
            if (archivedIds == null)
            {
                return;
            }
            DataTable dataTable = null;
            if (instructions.Count > 1)
            {
                List<DataRow> selectedRows = grid.SelectedRows;
                if (selectedRows != null && selectedRows.Count > 0)
                {
                    // Clone copies only the schema; the new table collects rows whose ID was not
                    // archived, for the failure dialog.
                    dataTable = selectedRows[0].Table.Clone();
                    foreach (DataRow dataRow in selectedRows)
                    {
                        long rowId = CommonUtils.ConvertToLong(dataRow["ID"]);
                        if (!archivedIds.Contains(rowId))
                        {
                            dataTable.Rows.Add(dataRow.ItemArray);
                        }
                    }
                }
            }
            // Runs for single and multiple selections alike, so archived rows leave the view
            // before any message.
            this.DeleteDataRowsById(archivedIds);
            if (instructions.Count > 1)
            {
                // Fewer archived ids than requested instructions means partial success; the
                // message gets the archived count and then the requested count.
                if (instructions.Count > archivedIds.Count)
                {
                    string caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInformation");
                    string messageFormat = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgErrorMoveToArchiveFormat");
                    string message = string.Format(messageFormat, archivedIds.Count, instructions.Count);
                    string detailsCaption = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "captionErrorMoveArchiveInstructionList");
                    List<ColumnProperties> columns = new List<ColumnProperties>();
                    // Builds dialog column settings from the live grid columns rather than from
                    // GetColumnProperties.
                    for (int j = 0; j < grid.gridView.Columns.Count; j++)
                    {
                        ColumnProperties columnProperties = new ColumnProperties();
                        columnProperties.Caption = grid.gridView.Columns[j].Caption;
                        columnProperties.FieldName = grid.gridView.Columns[j].FieldName;
                        // A column stays changeable in the dialog if it is visible or offered in
                        // the grid's customization form; only the four fixed fields are shown, and
                        // those are locked.
                        columnProperties.AllowChange = grid.gridView.Columns[j].Visible || grid.gridView.Columns[j].CanShowInCustomizationForm;
                        columnProperties.Visible = false;
                        if (columnProperties.FieldName == "CreateDateTime" || columnProperties.FieldName == "StateName" || columnProperties.FieldName == "Text" || columnProperties.FieldName == "InstructionTypeName")
                        {
                            columnProperties.Visible = true;
                            columnProperties.AllowChange = false;
                        }
                        columns.Add(columnProperties);
                    }
                    using (DetailsMessageBox detailsMessageBox = new DetailsMessageBox(caption, message, MessageBoxIcon.Exclamation, detailsCaption, dataTable, columns, false))
                    {
                        detailsMessageBox.ShowDialog(this);
                    }
                }
                else
                {
                    // Complete success with several instructions shows the archived count; a
                    // single archived instruction gets no message.
                    string successFormat = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgSuccessMoveToArchiveFormat");
                    string successMessage = string.Format(successFormat, archivedIds.Count);
                    ResourceMessageBox.ShowInfo(this, successMessage);
                }
            }
            // Reached on every path where the window manager returned a list.
            this.RefreshGrid();
        }

        /// <summary>
        /// Creates a repeat of the selected instruction and locks the new one before opening it for
        /// editing. A negative lock result shows an error, and the repeat is not opened.
        /// </summary>
        private void InstructionRepeatTask()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            TalbeVia.BusinessObjects.Instruction repeatedInstruction = instruction.CreateRepeatedInstruction();
            if (repeatedInstruction.LockInstruction() < 0L)
            {
                ResourceMessageBox.ShowError(this, "errReportRepeatLock");
                return;
            }
            BaseView.WindowManager.OpenNewInstruction(repeatedInstruction);
        }

        /// <summary>
        /// Creates a repeated chain from the selected instruction, opens it and puts the form into
        /// edit mode. Any exception from creating, opening or starting the edit is logged and shown
        /// as an error.
        /// </summary>
        private void InstructionRepeatChain()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            try
            {
                TalbeVia.BusinessObjects.Instruction chain = instruction.CreateRepeatedChain();
                Form form = BaseView.WindowManager.OpenNewInstruction(chain);
                ((IEditableView)form).BeginEdit();
            }
            catch (Exception e)
            {
                log.Error("BarButtonRepeatChainItemClick: ", e);
                ResourceMessageBox.ShowError(this, e.Message);
            }
        }

        /// <summary>
        /// Sends the selected instruction through a dialog from the window manager. The send button
        /// is disabled while Send runs and re-enabled afterwards.
        /// </summary>
        private void InstructionSend()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            _buttonSendButton.Enabled = false;
            ICustomDialog customDialog = BaseView.WindowManager.CreateCustomDialog();
            TalbeVia.BusinessObjects.Instruction.SendSaveResult sendSaveResult = instruction.Send(customDialog, new WindowInfo(this));
            _buttonSendButton.Enabled = true;
            // An unsuccessful send returns without refreshing. A successful send whose document
            // operation failed shows a warning and then refreshes.
            if (!sendSaveResult.Successful)
            {
                return;
            }
            if (sendSaveResult.DocumentOperationState == TalbeVia.BusinessObjects.Instruction.DocumentOperationResult.DocumentOperationStateType.Error)
            {
                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "wrnDocOperationAdd");
            }
            RefreshGrid();
        }

        /// <summary>
        /// Lets the user pick a person, sets that person's ID as the instruction's initiator and
        /// then sends it. Cancelling the picker (null row) changes nothing, and this handler does
        /// not refresh the grid.
        /// </summary>
        private void InstructionSendPerson()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            DataRowView dataRowView = BaseView.WindowManager.OpenInstructionUserDialog(this, instruction, true);
            if (dataRowView != null)
            {
                instruction.SetInitiator(DataSetTools.AsLong(dataRowView, "ID"));
                ICustomDialog customDialog = BaseView.WindowManager.CreateCustomDialog();
                TalbeVia.BusinessObjects.Instruction.SendSaveResult sendSaveResult = instruction.Send(customDialog, new WindowInfo(this));
                if (sendSaveResult.Successful && sendSaveResult.DocumentOperationState == TalbeVia.BusinessObjects.Instruction.DocumentOperationResult.DocumentOperationStateType.Error)
                {
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "wrnDocOperationAdd");
                }
            }
        }

        /// <summary>
        /// Recalls each selected task that is active or in work and whose creator is the current
        /// user or their replacer; other instructions are passed over silently. Each qualifying one
        /// is locked, confirmed, recalled if confirmed, and unlocked again whatever the answers
        /// were.
        /// </summary>
        private void InstructionRecall()
        {
            Guid guid = ((IObjectManager)ObjectManager.Instance).CurrentUser.UserID.GetGuid();
            if (FullSelectionIds == null)
            {
                return;
            }
            List<TalbeVia.BusinessObjects.Instruction> instructions = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            foreach (long id in fullSelectionIds)
            {
                if (id >= 0)
                {
                    // Instructions are added without a null check, unlike the archive handler.
                    instructions.Add(_controller.GetInstructionByID(id));
                }
            }
            foreach (TalbeVia.BusinessObjects.Instruction item in instructions)
            {
                object subject = item.Attributes.GetString("Subject");
                if (item.IsTask && (item.IsActive || item.IsInWork) && item.CurrentUserOrReplacerIsCreator)
                {
                    // A failed lock shows an error and moves on to the next instruction without
                    // unlocking.
                    if (item.LockInstruction() < 0)
                    {
                        ResourceMessageBox.ShowError(this, "errInstructionLockRecall");
                        continue;
                    }
                    // A non-empty subject is appended in quotes with a leading space, e.g. Budget
                    // becomes " 'Budget'"; an empty or null subject adds nothing.
                    DialogResult dialogResult = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstruction", string.IsNullOrEmpty((string)subject) ? "" : " '" + subject + "'");
                    if (dialogResult == DialogResult.Yes)
                    {
                        // A second confirmation is asked only when co-executors exist: the
                        // responsible-executor question takes priority, then the chain question,
                        // and otherwise the first answer stands.
                        if (item.HaveCoExecutor)
                        {
                            if (item.IsResponsibleExecutor)
                            {
                                dialogResult = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstructionResponsible", subject);
                            }
                            else if (item.IsChain)
                            {
                                dialogResult = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstructionChain", subject);
                            }
                        }
                        // A result of -1 from RecallInstruction counts as failure; any other value
                        // refreshes the grids holding the ids from GetRefreshIds.
                        if (dialogResult == DialogResult.Yes && item.RecallInstruction() != -1)
                        {
                            BaseView.WindowManager.RefreshGridAfterChange("INSTRUCTION", item.GetRefreshIds());
                        }
                    }
                    item.UnLockInstruction();
                }
            }
            // The tab's own grid is refreshed once after all instructions, even when none was
            // recalled.
            RefreshGrid();
        }

        /// <summary>
        /// Creates a replacement for the first selected instruction and opens it in edit mode. The
        /// original is locked first, and a failed lock shows an error instead.
        /// </summary>
        private void InstructionReplace()
        {
            if (FullSelectionIds == null)
            {
                return;
            }
            List<TalbeVia.BusinessObjects.Instruction> instructions = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            foreach (long id in fullSelectionIds)
            {
                if (id >= 0)
                {
                    instructions.Add(_controller.GetInstructionByID(id));
                }
            }
            TalbeVia.BusinessObjects.Instruction instruction = instructions.First();
            if (instruction.LockInstruction() >= 0)
            {
                TalbeVia.BusinessObjects.Instruction replacement = instruction.ReplaceInstruction(CommonTypes.ServerTypes.InstructionEditType.Replace);
                // The replacement gets Manual binding and its own lock before its form opens; the
                // lock result on the replacement is not checked.
                replacement.DocumentBinding = TalbeVia.BusinessObjects.Instruction.DocumentBindingMode.Manual;
                replacement.LockInstruction();
                Form form = BaseView.WindowManager.OpenNewInstruction(replacement, null);
                ((IEditableView)form).BeginEdit();
            }
            else
            {
                ResourceMessageBox.ShowError(this, "errInstructionReplaceLock");
            }
        }

        /// <summary>
        /// Asks each selected instruction to be taken for work and refreshes the grid when at least
        /// one call returns a non-negative result.
        /// </summary>
        private void InstructionTakeForWork()
        {
            if (FullSelectionIds == null)
            {
                return;
            }
            List<TalbeVia.BusinessObjects.Instruction> instructions = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            foreach (long id in fullSelectionIds)
            {
                if (id >= 0)
                {
                    instructions.Add(_controller.GetInstructionByID(id));
                }
            }
            bool takenForWork = false;
            foreach (TalbeVia.BusinessObjects.Instruction item in instructions)
            {
                if (item.InstructionTakeForWork() >= 0)
                {
                    takenForWork = true;
                }
            }
            if (takenForWork)
            {
                RefreshGrid();
            }
        }

        /// <summary>
        /// Opens the response document of the selected instruction on its tasks page; nothing
        /// happens when the selection is not an Instruction.
        /// </summary>
        private void OpenReportResponseTasks()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction != null)
            {
                _docBarLogic.OpenResponseDocument(instruction, "tabPageTasks");
            }
        }

        /// <summary>
        /// Opens the base document of the selected instruction on its tasks page; nothing happens
        /// when the selection is not an Instruction.
        /// </summary>
        private void OpenBaseDocumentTasks()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction != null)
            {
                _docBarLogic.OpenBaseDocument(instruction, "tabPageTasks");
            }
        }
    }
}
