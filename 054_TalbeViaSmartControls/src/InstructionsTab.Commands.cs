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
        /// Opens an instruction only on a double-click over a row, not over headers or empty space.
        /// </summary>
        private void TreeListOnDoubleClick(object sender, EventArgs eventArgs)
        {
            TreeList treeList = (TreeList)sender;
            Point point = treeList.PointToClient(Control.MousePosition);
            TreeListHitInfo treeListHitInfo = treeList.CalcHitInfo(point);
            if (treeListHitInfo.HitInfoType == HitInfoType.Row)
            {
                OnInstructionActivate(sender, eventArgs);
            }
        }

        /// <summary>
        /// Restores the selected instructions from the archive. The window manager returns the ids
        /// that were actually restored, or null when the action was cancelled; null leaves the grid
        /// untouched.
        /// </summary>
        private void OnInstructionRestoreFromArchive(object sender, ItemClickEventArgs args)
        {
            List<TalbeVia.BusinessObjects.Instruction> list = new List<TalbeVia.BusinessObjects.Instruction>();
            foreach (IViewableObject viewableObject in ((IEnumerable<IViewableObject>)grid.FullSelection))
            {
                TalbeVia.BusinessObjects.Instruction instruction = viewableObject as TalbeVia.BusinessObjects.Instruction;
                if (instruction != null)
                {
                    list.Add(instruction);
                }
            }
            List<long> list2 = BaseView.WindowManager.InstructionsMakeActive(this, list);
            if (list2 == null)
            {
                return;
            }
            DataTable dataTable = null;
            // For a batch, rows that were not restored are copied before the restored rows are
            // deleted, so the failure dialog can list them. Example: 5 selected and 3 restored
            // gives 2 rows in the table.
            if (list.Count > 1)
            {
                DataTable selectedTable = GetSelectedTable();
                if (selectedTable != null && selectedTable.Rows.Count > 0)
                {
                    DataRow[] array = selectedTable.Select();
                    dataTable = array[0].Table.Clone();
                    foreach (DataRow dataRow in array)
                    {
                        long num = CommonUtils.ConvertToLong(dataRow["ID"]);
                        if (!list2.Contains(num))
                        {
                            dataTable.Rows.Add(dataRow.ItemArray);
                        }
                    }
                }
            }
            // Must run after the copy above, because deleting first would remove the source rows.
            this.DeleteDataRowsById(list2);
            if (list.Count > 1)
            {
                // Reports partial failure only for a batch. A single item gets no summary message
                // here.
                if (list.Count > list2.Count)
                {
                    string caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInformation");
                    string str = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgErrorMakeActiveFormat");
                    string text = string.Format(str, list2.Count, list.Count);
                    string text2 = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "captionErrorMakeActiveInstructionList");
                    List<ColumnProperties> columnProperties = this.GetColumnProperties();
                    foreach (ColumnProperties columnProperties2 in columnProperties)
                    {
                        // Columns that were visible stay selectable in the details dialog but
                        // start hidden. Only creation date, state, text and type are shown, and
                        // those are locked.
                        columnProperties2.AllowChange = columnProperties2.Visible || columnProperties2.AllowChange;
                        columnProperties2.Visible = false;
                        if (columnProperties2.FieldName == "CreateDateTime" || columnProperties2.FieldName == "StateName" || columnProperties2.FieldName == "Text" || columnProperties2.FieldName == "InstructionTypeName")
                        {
                            columnProperties2.Visible = true;
                            columnProperties2.AllowChange = false;
                        }
                    }
                    // Passes the column list in full, because the dialog applies these visibility
                    // settings to the copied table.
                    using (DetailsMessageBox detailsMessageBox = new DetailsMessageBox(caption, text, MessageBoxIcon.Exclamation, text2, dataTable, columnProperties, false))
                    {
                        detailsMessageBox.ShowDialog(this);
                    }
                }
                else
                {
                    string str2 = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgSuccessMakeActiveFormat");
                    string text3 = string.Format(str2, list2.Count);
                    ResourceMessageBox.ShowInfo(this, text3);
                }
            }
            this.RefreshGrid();
        }

        /// <summary>
        /// Grid settings are saved before the data reloads, so the layout survives the rebind. The
        /// focused-node check runs even when no document is shown.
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

        /// <summary>
        /// Returns true as soon as any selected row is in state 2, has no control flag and no
        /// report flag ("+" marks set), and has the current user or a replacer as receiver. One
        /// eligible row is enough for the group action.
        /// </summary>
        private bool CanGroupMoveToArchive()
        {
            List<DataRow> selectedDataRows = SelectedDataRows;
            if (selectedDataRows == null || Enumerable.Count<DataRow>(selectedDataRows) == 0)
            {
                return false;
            }
            foreach (DataRow selectedDataRow in selectedDataRows)
            {
                bool flag = DataSetTools.AsInt(selectedDataRow, "State") == 2;
                bool flag2 = DataSetTools.AsString(selectedDataRow, "UseControl") == "+";
                bool flag3 = DataSetTools.AsString(selectedDataRow, "ReportFlag") == "+";
                if (flag && !flag2 && !flag3 && TalbeVia.BusinessObjects.Instruction.CheckIsCurrentUserOrReplacerReceiver(selectedDataRow))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates one permission or state condition, chosen by stateMode, against the single
        /// selected instruction. It returns false when nothing or more than one item is selected,
        /// and for unknown modes including 18. Modes 14 and 16 may load the relation object unless
        /// skipRelationObjectLoading is true.
        /// </summary>
        private bool GetSelectedState(int stateMode, bool skipRelationObjectLoading = false)
        {
            ICurrentUser currentUser = ((IObjectManager)ObjectManager.Instance).CurrentUser;
            Guid guid = currentUser.UserID.GetGuid();
            TalbeVia.BusinessObjects.Instruction singleSelectedInstructionOrDefault = GetSingleSelectedInstructionOrDefault();
            if (singleSelectedInstructionOrDefault == null)
            {
                return false;
            }
            bool flag = false;
            switch (stateMode)
            {
                case 0:
                    flag = singleSelectedInstructionOrDefault.IsActive || singleSelectedInstructionOrDefault.IsInWork;
                    break;
                case 1:
                    flag = singleSelectedInstructionOrDefault.IsTask && singleSelectedInstructionOrDefault.IsActive && singleSelectedInstructionOrDefault.CurrentUserOrReplacerIsReceiver;
                    break;
                case 2:
                    {
                        // The single-selection test depends on the active view. The grid counts
                        // its selected rows, and the tree list counts its node selection.
                        bool flag2 = (grid.SelectedCount == 1 && CurrentViewType == ViewTypes.Grid) || (((CollectionBase)treeList.Selection).Count == 1 && CurrentViewType == ViewTypes.TreeList);
                        flag = flag2 && singleSelectedInstructionOrDefault.IsActive && !singleSelectedInstructionOrDefault.IsTask && !singleSelectedInstructionOrDefault.IsReport && singleSelectedInstructionOrDefault.CurrentUserOrReplacerIsReceiver;
                        break;
                    }
                case 3:
                    // This requires exactly one selected grid row even when the tree list view is
                    // active. It also requires the user to be the direct receiver; a replacer does
                    // not count here.
                    flag = grid.SelectedCount == 1 && singleSelectedInstructionOrDefault.ReceiverID == guid && (singleSelectedInstructionOrDefault.IsActive || singleSelectedInstructionOrDefault.IsInWork) && (singleSelectedInstructionOrDefault.IsTask || singleSelectedInstructionOrDefault.IsNotification || singleSelectedInstructionOrDefault.IsReport);
                    break;
                case 4:
                    flag = singleSelectedInstructionOrDefault.IsTask && (singleSelectedInstructionOrDefault.IsActive || singleSelectedInstructionOrDefault.IsInWork) && (singleSelectedInstructionOrDefault.CreatorID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.CreatorID)));
                    break;
                case 5:
                    flag = singleSelectedInstructionOrDefault.IsReport;
                    break;
                case 6:
                    flag = singleSelectedInstructionOrDefault.InitiatorID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.InitiatorID));
                    break;
                case 7:
                    flag = singleSelectedInstructionOrDefault.InitiatorID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.InitiatorID)) || singleSelectedInstructionOrDefault.CreatorID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.CreatorID)) || singleSelectedInstructionOrDefault.ReportReceiverID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(singleSelectedInstructionOrDefault.ReportReceiverID));
                    break;
                case 8:
                    flag = singleSelectedInstructionOrDefault.IsProjectAny;
                    break;
                case 9:
                    flag = !singleSelectedInstructionOrDefault.IsUserAViewer;
                    break;
                case 10:
                    flag = singleSelectedInstructionOrDefault.IsUserAViewer;
                    break;
                case 11:
                    flag = singleSelectedInstructionOrDefault.CurrentUserOrReplacerIsReceiver;
                    break;
                case 12:
                    flag = singleSelectedInstructionOrDefault.RelationObject != null && (singleSelectedInstructionOrDefault.RelationObject.IsActive || singleSelectedInstructionOrDefault.RelationObject.IsInWork);
                    break;
                case 13:
                    flag = grid.SelectedCount == 1;
                    break;
                case 14:
                    {
                        // Loads the relation object only when it is missing. For a report it loads
                        // the parent by the "ParentID" attribute, otherwise by the instruction's
                        // own ID. Skipping the load leaves the check false when nothing is cached.
                        if (!skipRelationObjectLoading && singleSelectedInstructionOrDefault.RelationObject == null)
                        {
                            singleSelectedInstructionOrDefault.SetRelationObject(singleSelectedInstructionOrDefault.IsReport ? singleSelectedInstructionOrDefault.Attributes.GetLong("ParentID") : singleSelectedInstructionOrDefault.ID);
                        }
                        if (singleSelectedInstructionOrDefault.RelationObject == null)
                        {
                            flag = false;
                            break;
                        }
                        // For a report, the roles are checked on the related instruction rather
                        // than on the report row itself.
                        TalbeVia.BusinessObjects.Instruction instruction = (!singleSelectedInstructionOrDefault.IsReport) ? singleSelectedInstructionOrDefault : singleSelectedInstructionOrDefault.RelationObject;
                        bool flag3 = instruction.InitiatorID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(instruction.InitiatorID)) || instruction.CreatorID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(instruction.CreatorID)) || instruction.ReportReceiverID == guid || currentUser.IsAssistantFor(CommonUtils.ConvertToLong(instruction.ReportReceiverID));
                        // The check is true only when the selected item is done and the current
                        // user is initiator, creator or report receiver of the instruction chosen
                        // above, or an assistant of one of them.
                        flag = (singleSelectedInstructionOrDefault.IsDone ? flag3 : false);
                        break;
                    }
                case 15:
                    flag = singleSelectedInstructionOrDefault.IsTask;
                    break;
                case 16:
                    // Unlike mode 14, this reloads the relation object on every call unless
                    // skipping is requested, so the result reflects a fresh lookup.
                    if (!skipRelationObjectLoading)
                    {
                        singleSelectedInstructionOrDefault.SetRelationObject(singleSelectedInstructionOrDefault.IsReport ? singleSelectedInstructionOrDefault.Attributes.GetLong("ParentID") : singleSelectedInstructionOrDefault.ID);
                    }
                    flag = singleSelectedInstructionOrDefault.RelationObject != null;
                    break;
                case 17:
                    flag = singleSelectedInstructionOrDefault.CurrentUserIsReceiver || singleSelectedInstructionOrDefault.CreatorID == guid || singleSelectedInstructionOrDefault.ExecAuditorID == guid;
                    break;
                case 19:
                    flag = singleSelectedInstructionOrDefault.ExecAuditorID == guid;
                    break;
                case 20:
                    flag = !singleSelectedInstructionOrDefault.RecieverAutomated;
                    break;
                case 21:
                    flag = singleSelectedInstructionOrDefault.IsReportDone;
                    break;
                case 22:
                    {
                        long long2 = singleSelectedInstructionOrDefault.Attributes.GetLong("WorkerID");
                        // Compares by converting the user's Guid to long, because "WorkerID" is
                        // stored as a long attribute.
                        flag = (CommonUtils.ConvertToLong(guid) == long2 || currentUser.IsAssistantFor(long2));
                        break;
                    }
                case 23:
                    flag = singleSelectedInstructionOrDefault.IsInWork;
                    break;
                case 24:
                    flag = singleSelectedInstructionOrDefault.IsActive;
                    break;
                case 25:
                    {
                        TalbeVia.BusinessObjects.Instruction parent = singleSelectedInstructionOrDefault.Parent;
                        flag = (parent != null && parent.IsDone);
                        break;
                    }
                case 26:
                    flag = (singleSelectedInstructionOrDefault.IsReport && singleSelectedInstructionOrDefault.IsDone && singleSelectedInstructionOrDefault.RelationObject != null && singleSelectedInstructionOrDefault.RelationObject.Parent != null && singleSelectedInstructionOrDefault.RelationObject.Parent.IsRedirect && (singleSelectedInstructionOrDefault.RelationObject.Parent.IsInWork || singleSelectedInstructionOrDefault.RelationObject.Parent.IsActive));
                    break;
                case 27:
                    flag = singleSelectedInstructionOrDefault.IsDone;
                    break;
                case 28:
                    flag = (singleSelectedInstructionOrDefault.IsProjectAny && (singleSelectedInstructionOrDefault.CurrentUserIsInitiator || singleSelectedInstructionOrDefault.CurrentUserIsCreator || singleSelectedInstructionOrDefault.IsCurrentUserReportReceiver));
                    break;
                case 29:
                    flag = singleSelectedInstructionOrDefault.IsCurrentUserOrReplacerObviousReceiver;
                    break;
                case 30:
                    flag = (singleSelectedInstructionOrDefault.IsReport && singleSelectedInstructionOrDefault.IsApproved);
                    break;
                case 31:
                    flag = singleSelectedInstructionOrDefault.IsEditRightEnabled;
                    break;
                case 32:
                    flag = (singleSelectedInstructionOrDefault.IsActive && singleSelectedInstructionOrDefault.IsNotification && singleSelectedInstructionOrDefault.CurrentUserIsReceiver);
                    break;
                case 33:
                    // Returns directly instead of breaking; the result is the same as assigning
                    // flag.
                    return singleSelectedInstructionOrDefault.IsProjectInstruction && singleSelectedInstructionOrDefault.ReceiverList.Count > 0;
                default:
                    return false;
            }
            return flag;
        }

        /// <summary>
        /// Returns null when the selection is null or holds more than one id. With an empty
        /// selection it falls back to the focused SelectedObject. Ids of 0 or less are skipped, so
        /// a selection of only such ids yields a lookup of 0.
        /// </summary>
        private TalbeVia.BusinessObjects.Instruction GetSingleSelectedInstructionOrDefault()
        {
            long[] array = FullSelectionIds;
            if (array == null || array.Count() > 1)
            {
                return null;
            }
            if (array.Length == 0)
            {
                IViewableObject viewableObject = SelectedObject as IViewableObject;
                if (viewableObject != null)
                {
                    array = new long[1]
                    {
                        viewableObject.ID
                    };
                }
            }
            return _controller.GetInstructionByID(array.FirstOrDefault((long x) => x > 0));
        }

        /// <summary>
        /// Locking is attempted before opening, but a failed lock only logs a warning and the card
        /// still opens. If no card opens, the lock is released.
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
                log.WarnFormat("Поручение {0} заблокировано другим пользователем", (object)instruction.ID);
            }
            // An unset binding mode is forced to Manual before the card opens.
            if (instruction.DocumentBinding == TalbeVia.BusinessObjects.Instruction.DocumentBindingMode.Default)
            {
                instruction.DocumentBinding = TalbeVia.BusinessObjects.Instruction.DocumentBindingMode.Manual;
            }
            Form value = BaseView.WindowManager.OpenCard(SelectedObject as IIdentifiableBusinessObject);
            if (value == null)
            {
                instruction.UnLockInstruction();
            }
            RefreshGrid();
        }

        private void OpenReport()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                log.WarnFormat("Выделенный объект не является порученим: Id={0}", (object)SelectedObject.UID.ConvertToInt());
                return;
            }
            // The grid refreshes only when no card is opened for the related object.
            if (instruction.RelationObject != null)
            {
                Form value = BaseView.WindowManager.OpenCard(instruction.RelationObject);
                if (value == null)
                {
                    RefreshGrid();
                }
            }
            else
            {
                log.WarnFormat("OpenReport. Для данного поручения отсутствует связанный объект: instructionId={0}", (object)instruction.UID.ConvertToInt());
            }
        }

        /// <summary>
        /// The row is deleted and its change accepted at once, so the removal is not kept as a
        /// pending change in the DataTable.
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

        private void SendProjectToMail()
        {
            if (FullSelectionIds == null)
            {
                throw new Exception("errInstructionNoSelected");
            }
            // This cast throws if the focused object is not an Instruction; that case is outside
            // the try block.
            TalbeVia.BusinessObjects.Instruction instruction = (TalbeVia.BusinessObjects.Instruction)SelectedObject;
            bool flag;
            try
            {
                flag = instruction.SendProjectToMailClient(new WindowInfo(this));
            }
            catch (Exception ex)
            {
                log.Error((object)"barButtonInstructionSendProjectToMail_ItemClick: ", ex);
                ResourceMessageBox.ShowError(this, ex.Message);
                return;
            }
            if (flag)
            {
                ResourceMessageBox.ShowInfo(this, "InstructionProjectSent");
            }
        }

        private void DeleteInstruction()
        {
            if (ResourceMessageBox.ShowQuestion(this, "textDeleteInstruction", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            // Ids of successfully deleted instructions are collected, and their rows are removed
            // after the loop. A negative id is skipped.
            int num = -1;
            List<long> deletedIds = new List<long>();
            long[] fullSelectionIds = FullSelectionIds;
            TalbeVia.BusinessObjects.Instruction instruction;
            foreach (long num2 in fullSelectionIds)
            {
                if (num2 >= 0)
                {
                    instruction = _controller.GetInstructionByID(num2);
                    num = BaseView.WindowManager.DeleteInstruction(FindForm(), instruction);
                    if (num >= 0)
                    {
                        deletedIds.Add(num2);
                    }
                }
            }
            this.DeleteDataRowsById(deletedIds);
            if (deletedIds.Count > 0)
            {
                RefreshGrid();
            }
            preview.Refresh();
        }

        /// <summary>
        /// Follows the same pattern as the archive restore, but takes the failure rows from
        /// grid.SelectedRows. It builds the column list from the live grid view instead of the
        /// stored column properties.
        /// </summary>
        private void InstructionMoveToArchive()
        {
            List<TalbeVia.BusinessObjects.Instruction> list = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            TalbeVia.BusinessObjects.Instruction instruction;
            foreach (long num in fullSelectionIds)
            {
                if (num >= 0)
                {
                    instruction = _controller.GetInstructionByID(num);
                    if (instruction != null)
                    {
                        list.Add(instruction);
                    }
                }
            }
            List<long> list2 = BaseView.WindowManager.InstructionMoveToArchive(this, list);
            if (list2 == null)
            {
                return;
            }
            DataTable dataTable = null;
            if (list.Count > 1)
            {
                List<DataRow> selectedRows = grid.SelectedRows;
                if (selectedRows != null && selectedRows.Count > 0)
                {
                    dataTable = selectedRows[0].Table.Clone();
                    foreach (DataRow dataRow in selectedRows)
                    {
                        long num2 = CommonUtils.ConvertToLong(dataRow["ID"]);
                        if (!list2.Contains(num2))
                        {
                            dataTable.Rows.Add(dataRow.ItemArray);
                        }
                    }
                }
            }
            this.DeleteDataRowsById(list2);
            if (list.Count > 1)
            {
                if (list.Count > list2.Count)
                {
                    string caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInformation");
                    string str = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgErrorMoveToArchiveFormat");
                    string text = string.Format(str, list2.Count, list.Count);
                    string text2 = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "captionErrorMoveArchiveInstructionList");
                    List<ColumnProperties> list3 = new List<ColumnProperties>();
                    for (int j = 0; j < grid.gridView.Columns.Count; j++)
                    {
                        ColumnProperties columnProperties = new ColumnProperties();
                        columnProperties.Caption = grid.gridView.Columns[j].Caption;
                        columnProperties.FieldName = grid.gridView.Columns[j].FieldName;
                        // A column stays selectable in the dialog if it is visible now or can be
                        // shown through customization.
                        columnProperties.AllowChange = grid.gridView.Columns[j].Visible || grid.gridView.Columns[j].CanShowInCustomizationForm;
                        columnProperties.Visible = false;
                        if (columnProperties.FieldName == "CreateDateTime" || columnProperties.FieldName == "StateName" || columnProperties.FieldName == "Text" || columnProperties.FieldName == "InstructionTypeName")
                        {
                            columnProperties.Visible = true;
                            columnProperties.AllowChange = false;
                        }
                        list3.Add(columnProperties);
                    }
                    using (DetailsMessageBox detailsMessageBox = new DetailsMessageBox(caption, text, MessageBoxIcon.Exclamation, text2, dataTable, list3, false))
                    {
                        detailsMessageBox.ShowDialog(this);
                    }
                }
                else
                {
                    string str2 = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgSuccessMoveToArchiveFormat");
                    string text3 = string.Format(str2, list2.Count);
                    ResourceMessageBox.ShowInfo(this, text3);
                }
            }
            this.RefreshGrid();
        }

        private void InstructionRepeatTask()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            // The repeated copy must be lockable before it opens. Otherwise an error is shown and
            // nothing opens.
            TalbeVia.BusinessObjects.Instruction instruction2 = instruction.CreateRepeatedInstruction();
            if (instruction2.LockInstruction() < 0L)
            {
                ResourceMessageBox.ShowError(this, "errReportRepeatLock");
                return;
            }
            BaseView.WindowManager.OpenNewInstruction(instruction2);
        }

        private void InstructionRepeatChain()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            try
            {
                TalbeVia.BusinessObjects.Instruction obj = instruction.CreateRepeatedChain();
                // The returned form is assumed to implement IEditableView. A failure here is
                // logged and shown instead of being thrown.
                Form form = BaseView.WindowManager.OpenNewInstruction(obj);
                ((IEditableView)form).BeginEdit();
            }
            catch (Exception e)
            {
                log.Error((object)"BarButtonRepeatChainItemClick: ", e);
                ResourceMessageBox.ShowError(this, e.Message);
            }
        }

        private void InstructionSend()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            // The send button is disabled during the send to stop a second click. It is re-enabled
            // only if Send returns; an exception would leave it disabled.
            _buttonSendButton.Enabled = false;
            ICustomDialog customDialog = BaseView.WindowManager.CreateCustomDialog();
            TalbeVia.BusinessObjects.Instruction.SendSaveResult sendSaveResult = instruction.Send(customDialog, new WindowInfo(this));
            _buttonSendButton.Enabled = true;
            if (!sendSaveResult.Successful)
            {
                return;
            }
            // The send itself succeeded. The warning only reports that the related document
            // operation could not be created.
            if (sendSaveResult.DocumentOperationState == TalbeVia.BusinessObjects.Instruction.DocumentOperationResult.DocumentOperationStateType.Error)
            {
                MessageBoxButtons value = MessageBoxButtons.OK;
                ResourceMessageBox.ShowWarning(this, value, "wrnDocOperationAdd");
            }
            RefreshGrid();
        }

        private void InstructionSendPerson()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction == null)
            {
                return;
            }
            // A null result means the user cancelled the choice, so no initiator is set and
            // nothing is sent.
            DataRowView dataRowView = BaseView.WindowManager.OpenInstructionUserDialog(this, instruction, true);
            if (dataRowView != null)
            {
                instruction.SetInitiator(DataSetTools.AsLong(dataRowView, "ID"));
                ICustomDialog customDialog = BaseView.WindowManager.CreateCustomDialog();
                TalbeVia.BusinessObjects.Instruction.SendSaveResult sendSaveResult = instruction.Send(customDialog, new WindowInfo(this));
                if (sendSaveResult.Successful && sendSaveResult.DocumentOperationState == TalbeVia.BusinessObjects.Instruction.DocumentOperationResult.DocumentOperationStateType.Error)
                {
                    MessageBoxButtons value = MessageBoxButtons.OK;
                    ResourceMessageBox.ShowWarning(this, value, "wrnDocOperationAdd");
                }
            }
        }

        private void InstructionRecall()
        {
            Guid guid = ((IObjectManager)ObjectManager.Instance).CurrentUser.UserID.GetGuid();
            if (FullSelectionIds == null)
            {
                return;
            }
            List<TalbeVia.BusinessObjects.Instruction> list = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            foreach (long num in fullSelectionIds)
            {
                if (num >= 0)
                {
                    list.Add(_controller.GetInstructionByID(num));
                }
            }
            foreach (TalbeVia.BusinessObjects.Instruction item in list)
            {
                object obj = item.Attributes.GetString("Subject");
                // Only active or in-work tasks created by the current user or a replacer are
                // recalled. Other selected items are skipped without a message.
                if (item.IsTask && (item.IsActive || item.IsInWork) && item.CurrentUserOrReplacerIsCreator)
                {
                    if (item.LockInstruction() < 0)
                    {
                        ResourceMessageBox.ShowError(this, "errInstructionLockRecall");
                        continue;
                    }
                    // The subject is added to the prompt only when it is not empty, quoted and
                    // with a leading space.
                    DialogResult dialogResult = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstruction", string.IsNullOrEmpty((string)obj) ? "" : " '" + obj + "'");
                    if (dialogResult == DialogResult.Yes)
                    {
                        // With co-executors, a second confirmation is needed for a responsible
                        // executor or a chain. Answering No to it cancels the recall.
                        if (item.HaveCoExecutor)
                        {
                            if (item.IsResponsibleExecutor)
                            {
                                dialogResult = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstructionResponsible", obj);
                            }
                            else if (item.IsChain)
                            {
                                dialogResult = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstructionChain", obj);
                            }
                        }
                        if (dialogResult == DialogResult.Yes && item.RecallInstruction() != -1)
                        {
                            BaseView.WindowManager.RefreshGridAfterChange("INSTRUCTION", item.GetRefreshIds());
                        }
                    }
                    // Unlocks after every lockable item whatever the answer, so an item locked
                    // here is never left locked.
                    item.UnLockInstruction();
                }
            }
            RefreshGrid();
        }

        private void InstructionReplace()
        {
            if (FullSelectionIds == null)
            {
                return;
            }
            List<TalbeVia.BusinessObjects.Instruction> list = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            foreach (long num in fullSelectionIds)
            {
                if (num >= 0)
                {
                    list.Add(_controller.GetInstructionByID(num));
                }
            }
            // Only the first selected instruction is reassigned. This throws if no id is 0 or
            // more.
            TalbeVia.BusinessObjects.Instruction instruction = list.First();
            if (instruction.LockInstruction() >= 0)
            {
                TalbeVia.BusinessObjects.Instruction instruction2 = instruction.ReplaceInstruction(CommonTypes.ServerTypes.InstructionEditType.Replace);
                instruction2.DocumentBinding = TalbeVia.BusinessObjects.Instruction.DocumentBindingMode.Manual;
                // The new replacement instruction is locked before its card opens for editing. The
                // lock result is not checked.
                instruction2.LockInstruction();
                Form form = BaseView.WindowManager.OpenNewInstruction(instruction2, null);
                ((IEditableView)form).BeginEdit();
            }
            else
            {
                ResourceMessageBox.ShowError(this, "errInstructionReplaceLock");
            }
        }

        private void InstructionTakeForWork()
        {
            if (FullSelectionIds == null)
            {
                return;
            }
            List<TalbeVia.BusinessObjects.Instruction> list = new List<TalbeVia.BusinessObjects.Instruction>();
            long[] fullSelectionIds = FullSelectionIds;
            foreach (long num in fullSelectionIds)
            {
                if (num >= 0)
                {
                    list.Add(_controller.GetInstructionByID(num));
                }
            }
            bool flag = false;
            // Each item is tried on its own. A refresh happens if at least one take-into-work call
            // returns 0 or more.
            foreach (TalbeVia.BusinessObjects.Instruction item in list)
            {
                if (item.InstructionTakeForWork() >= 0)
                {
                    flag = true;
                }
            }
            if (flag)
            {
                RefreshGrid();
            }
        }

        private void OpenReportResponseTasks()
        {
            TalbeVia.BusinessObjects.Instruction instruction = SelectedObject as TalbeVia.BusinessObjects.Instruction;
            if (instruction != null)
            {
                _docBarLogic.OpenResponseDocument(instruction, "tabPageTasks");
            }
        }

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
