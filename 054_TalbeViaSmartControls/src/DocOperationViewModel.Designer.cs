using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;

namespace TalbeVia.SmartControls
{
	public class DocOperationViewModel : ProcessorView
	{   
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private System.ComponentModel.IContainer components;

		private 	DocOperationController docOperationController;


		public IExportableListAdapter ExportListsAdapter { get; private set; }
		public enum DisplayOperType
		{
			List,
			Grouped
		}

		public DisplayOperType DisplayType
		{
			get { return docOperationController.DisplayOperTypeView; }
		}
        
		private DisplayOperType _displayOperType = DisplayOperType.Grouped;
		
	protected override string LoadMode
	{
		get { return "Operations"; }
	}

	private long _newItemID = -1;
    
    	public string SelectedOperationName
		{
			get
			{
				if (SelectedObject != null)
				{
					return SelectedObject.Attributes.GetString("OperTypeDisplayName");
				}
				return string.Empty;
			}
		}


		public DocOperationController DocOperationController
		{
			get { return this.docOperationController; }
		}

		public DocOperationViewModel()
		{
			InitializeComponent();
			ExportListsAdapter = new ExportableGridAdapter(docOperationController.gcDocOperation);

		}
	

		protected override void DisplayData()
		{
			base.DisplayData();
			this.docOperationController.DisplayedObject = this.DisplayedObject;
			this.docOperationController.SetViewVisible();
		}

		public void RefreshData()
		{
            var usersOpers = docOperationController.GetSelectedDocOperUsers();
            var opers = docOperationController.GetSelectedDocOper();
            bool isOperGridFocused = docOperationController.IsOperGridFocused;

			DisplayData();

			if (_newItemID > 0)
			{
				var docOper = (DocOperationItem) (docOperationController.DataSourceObject)[_newItemID];
			    _newItemID = -1;
				if (docOper != null)
				{
				    usersOpers.Clear();
                    usersOpers.Add(docOper);
				}
			}

            if (isOperGridFocused)
			    docOperationController.TrySetSelectedObjects(opers, true);
            else
                docOperationController.TrySetSelectedObjects(usersOpers, true);
		}

	    public void SetDisplayType(DisplayOperType displayOperType)
        {
			this._displayOperType = displayOperType;
			this.docOperationController.DisplayOperTypeView = displayOperType;
			docOperationController.SetViewVisible();
		}
		

		public DocOperationItem SelectedObject
		{
			get { return docOperationController.SelectedObject; }
		}

        public UserForOperations SelectedObjectData
        {
            get { return docOperationController.SelectedObjectData; }
        }
		

		public List<DocOperationItem> SelectedDocOperUsers
		{
			get { return this.docOperationController.GetSelectedDocOperUsers(); }
		}

        public List<UserForOperations> SelectedDocOperUsersData
        {
            get { return this.docOperationController.GetSelectedDocOperUsersData(); }
        }

		public List<DocOperationItem> AllDocOperUsers
		{
			get { return docOperationController.GetAllDocOperUsers(); }
		}

        public List<UserForOperations> AllDocOperUsersData
        {
            get { return docOperationController.GetAllDocOperUsersData(); }
        }

        public List<DocOperationItem> GetSignedSelectedDocOpers()
        {
            return GetSignedDocOpers(docOperationController.GetSelectedDocOperUsers());
        }

        public List<DocOperationItem> GetSignedAllDocOpers()
        {
            return GetSignedDocOpers(docOperationController.GetAllDocOperUsers());
        }

        public List<DocOperationItem> GetSignedDocOpers(List<DocOperationItem> docOpers)
        {
            List<DocOperationItem> docOpers1;
            docOpers1 = docOpers.Where(x => x.OperState == DocOperationItem.DocOperationState.Signed).ToList();
            return docOpers1;
        }

        public List<DocOperationItem> GetNotSignedSelectedDocOpers()
        {
            return GetNotSignedDocOpers(docOperationController.GetSelectedDocOperUsers());
        }

        public List<DocOperationItem> GetNotSignedAllDocOpers()
        {
            return GetNotSignedDocOpers(docOperationController.GetAllDocOperUsers());
        }

        public List<DocOperationItem> GetNotSignedDocOpers(List<DocOperationItem> docOpers)
        {
            List<DocOperationItem> docOpers1;
            docOpers1 = docOpers.Where(x => x.OperState != DocOperationItem.DocOperationState.Signed).ToList();
            return docOpers1;
        }

        public bool IsSameDocOpersType(List<DocOperationItem> docOpers)
        {
            var question = from x in docOpers
                        group x by x.OperTypeID;

            return question.Count() == 1;
        }

        public bool IsSameDocOpersType(List<UserForOperations> docOpers)
        {
            var question = from x in docOpers
                           group x by x.OperTypeId;

            return question.Count() == 1;
        }

		public int SelectedCount
		{
			get { return docOperationController.SelectedCount; }
		}

		public IEnumerable<int> GetCollapsedRow()
		{
			List<int> collapsedHandles = new List<int>();
			if (DisplayType == DisplayOperType.Grouped)
			{
				collapsedHandles.AddRange(docOperationController.GetCollapsedRows());
			}
			return collapsedHandles;
		}

		public void CollapseRows(IEnumerable<int> rows)
		{
			if (DisplayType == DisplayOperType.Grouped)
			{
				docOperationController.CollapsRows(rows);
			}
		}

		public bool IsLastInGroup(DocOperationItem item)
		{
			return this.docOperationController.IsLastInGroup(item);
		}

        public bool IsLastInGroup(UserForOperations item)
        {
            return this.docOperationController.IsLastInGroup(item);
        }

		public bool IsFirstInGroup(DocOperationItem item)
		{
			return item != null && item.OrdNum == 1;
		}

        public bool IsFirstInGroup(UserForOperations item)
        {
            return item != null && item.OrdNum == 1;
        }


		public bool AddUsers(Dictionary<DataRow, string> usersForAdd, long docId, string operTypeName)
		{
		    return AddUsers(usersForAdd, docId, operTypeName, -1);
		}

        public bool AddUsers(Dictionary<DataRow, string> usersForAdd, long docId, string operTypeName, int ordNum)
        {
        	bool result = false;
			
            if(string.IsNullOrEmpty(operTypeName))
            {
                var item = this.SelectedObject;
                if (item != null)
                {
                    operTypeName = VocabulariesLists.Instance.GetOperTypeNameByID((long)item.Attributes.GetInt("OperTypeID"));
                }
                else
                {
                    return false;
                }
            }

			IModifiableRuntimeObjectList runList = (IModifiableRuntimeObjectList)this.DisplayedObject;
        	runList.BeginChange(false);

            int addCount = 0;
            foreach (DataRow usersRow in usersForAdd.Keys)
            {
                if (false == docOperationController.HasDocOperation(GuidHelper.GetGuid(usersRow["ID"]), operTypeName))
                {
                    if (ordNum > 0)
                    {
                        _newItemID = DocOperationItem.NewDocumentOperation(docId, operTypeName, GuidHelper.GetGuid(usersRow["ID"]), ordNum + addCount);
                        addCount++;
                    }
                    else
                    {
                        _newItemID = DocOperationItem.NewDocumentOperation(docId, operTypeName, GuidHelper.GetGuid(usersRow["ID"]));
                    }
                    result = true;
                }
            }

            runList.EndChange(false);

        	return result;
        }

		public void DeleteUser()
		{
		    if (DisplayType == DisplayOperType.Grouped && !IsUserSelected)
		    {
		        if (ResourceMessageBox.ShowQuestion(this, "qstDeleteDocOpersOnExecution", MessageBoxButtons.YesNo)
		            == DialogResult.Yes)
		        {
                    foreach (DocOperationItem docOper in AllDocOperUsers)
					{
						if (docOper.OperState == DocOperationItem.DocOperationState.Executing)
							DeleteDocOper(docOper);
					}

		        }
		    }
            else
            {
                var selectedDocOpers = SelectedDocOperUsers;

                if (selectedDocOpers == null || selectedDocOpers.Count() == 0)
                {
                    return;
                }
                else if (selectedDocOpers.Count == 1)
                {
                    if (ResourceMessageBox.ShowQuestion(this, "textDeleteDocOper", MessageBoxButtons.YesNo) ==
                        DialogResult.Yes)
                    {
                        if (selectedDocOpers[0].OperState == DocOperationItem.DocOperationState.Executing)
                        {
                            DeleteDocOper(selectedDocOpers[0]);
                        }
                        else
                        {
                            ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "wrnCannotDeleteDocOper");
                            RefreshData();
                        }
                    }
                }
                else
                {
                    if (
                        ResourceMessageBox.ShowQuestion(this, "qstDeleteDocOperMultiple", MessageBoxButtons.YesNo) ==
                        DialogResult.Yes)
                    {
                        var gridView = (GridView)DocOperationController.gcDocOperation.FocusedView;

						// If the selected rows remain selected in the grid after deletion,
						// a deleted row may be accessed and cause an error.
						// So we deselect all rows here.
						int[] rows = gridView.GetSelectedRows();
						foreach (int row in rows)
						{
							gridView.UnselectRow(row);
						}


                        bool skip = false;
                        foreach (DocOperationItem docOper in selectedDocOpers)
                        {
                            if (docOper.OperState == DocOperationItem.DocOperationState.Executing)
                            {
                                DeleteDocOper(docOper);
                            }
                            else if (!skip)
                            {
                                using (YesNoAllMessageBox yesNoAllMessageBox =
                                    new YesNoAllMessageBox(MessageBoxIcon.Warning,
                                                           TalbeViaResourceManager.Instance.GetString("MessagesGroup", "captionWarningMessageBox"),
                                                           TalbeViaResourceManager.Instance.GetString("MessagesGroup", "wrnDocOperNotOnExecution", "wrnDocOperNotOnExecution"),
                                                           TalbeViaResourceManager.Instance.GetString("FormsGroup", "buttonYesForAll"),
                                                           false))
                                {
                                    DialogResult dialogResult = yesNoAllMessageBox.ShowDialog(this);
                                    if (dialogResult == DialogResult.No)
                                        break;
                                    else if (dialogResult == DialogResult.Ignore)
                                        skip = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        return;
                    }
                }
			}
		}

		private void DeleteDocOper(DocOperationItem docOper)
		{
			docOper.DeleteOperation(docOperationController.DataSourceObject);
			docOperationController.DeleteSelectedRow(docOper.OperTypeID, docOper.VisorId);
		}

		public bool IsUserSelected
		{
			get
			{
                GridView gridView = (GridView)docOperationController.gcDocOperation.FocusedView;

                return gridView != null
                        && gridView.Name == docOperationController.gvDocOperationDetails.Name
                        && gridView.SelectedRowsCount > 0;
			}
		}

		public void DeleteUserRecursion(IObjectList list, DocOperationItem docOperationItem, Guid operTypeId)
		{
			DocOperationItem nextDocOperationItem = FindDocOperationItem(list, operTypeId);
			if(nextDocOperationItem != null)
			{
				nextDocOperationItem.DeleteOperation(list);
				DeleteUserRecursion(list, nextDocOperationItem, operTypeId);
			}
		}
		
		public DocOperationItem FindDocOperationItem(IObjectList list, Guid operTypeId)
		{
			return list.Cast<DocOperationItem>().FirstOrDefault(item => item.OperTypeID == operTypeId);
		}

		public void AddDocOperationUsers(IObjectList result, long DocID)
		{
		    List<Tuple<string, Tuple<Guid, decimal>>> users = new List<Tuple<string, Tuple<Guid, decimal>>>();

            users.AddRange(result.Select(row => new Tuple<string, Tuple<Guid, decimal>>(
                row.Attributes.GetString("OperTypeName"),
                new Tuple<Guid, decimal>(
                    row.Attributes.GetGuid("UserID"),
                    -1))));

            DocOperationItem.CreateNonDuplicatedDocumentOperations(DocID, users);

		}

        public void MoveUser(int step)
        {
            DocOperationItem selectedItem = this.SelectedObject;
            if(selectedItem == null)
            {
                return;
            }
            GridView grid = docOperationController.SelectedGrid;
	        int[] rows = grid.GetSelectedRows();

            int selectedOrderNum = selectedItem.OrdNum;
            if (selectedOrderNum == int.MinValue)
            {
                selectedOrderNum = 0;
            }
            DocOperationItem itemToUpdate = null;
            foreach (DocOperationItem item in this.docOperationController.DataSourceObject)
            {
                if(item.OperTypeID == selectedItem.OperTypeID && item.OrdNum == (selectedOrderNum + step))
                {
                    itemToUpdate = item;
                    break;
                }
            }
            if(itemToUpdate != null)
            {
                itemToUpdate.OrdNum = selectedOrderNum;
                itemToUpdate.UpdateOperationOrder(selectedOrderNum);
                this.docOperationController.SetOrderNum(itemToUpdate.ID, selectedOrderNum);
                selectedItem.OrdNum = selectedOrderNum + step;
                selectedItem.UpdateOperationOrder(selectedOrderNum + step);
                this.docOperationController.SetOrderNum(selectedItem.ID, selectedOrderNum + step);
            }
            grid.FocusedRowHandle = rows[0];
        }

        public void MoveOper(int step)
        {
            DocOperationItem selected  = this.SelectedObject;
            if(selected != null)
            {
                int selectedOrderNum = selected.Attributes.GetInt("OrdOperNum");
                if (selectedOrderNum == int.MinValue)
                {
                    selectedOrderNum = 0;
                }
                if(this.DisplayedObject is IObjectList)
                {
                    List<DocOperationItem> itemForUpdate = new List<DocOperationItem>();
                    foreach (DocOperationItem item in this.docOperationController.DataSourceObject)
                    {
                        if(item.Attributes.GetLong("OperTypeID") == selected.Attributes.GetLong("OperTypeID"))
                        {
                            itemForUpdate.Add(item);
                        }
                    }
                    foreach (DocOperationItem item in itemForUpdate)
                    {
                        item.UpdateOperationOrder(selectedOrderNum + step);
                        this.docOperationController.SetOrderNum(item.ID, selectedOrderNum + step);
                    }
                    itemForUpdate.Clear();
                    foreach (DocOperationItem item in this.docOperationController.DataSourceObject)
                    {
                        if(item.Attributes.GetLong("OperTypeID") != selected.Attributes.GetLong("OperTypeID")
                            && item.Attributes.GetInt("OrdOperNum") == selectedOrderNum + step)
                        {
                            itemForUpdate.Add(item);
                        }
                    }
                    foreach (DocOperationItem item in itemForUpdate)
                    {
                        item.UpdateOperationOrder(selectedOrderNum);
                        this.docOperationController.SetOrderNum(item.ID, selectedOrderNum);
                    }
                }
            }
        }

        public void MarkOperation()
        {
            DocOperationItem selected = this.SelectedObject;
            if(selected != null)
            {
                DocOperationItem.MarkOperationSigned(selected);
            }
        }

        public void SignDocument(Document doc)
        {
            long operTypeId = 0;
            DocOperationItem selectedItem = this.SelectedObject;
            if(selectedItem != null)
            {
                operTypeId = selectedItem.Attributes.GetLong("OperTypeID");
            }
            if(operTypeId == 0)
            {
                return;
            }
            if(!doc.IsInMode("EDS"))
            {
                doc.Load("EDS");
            }
            if(WindowManager.OpenDocSign(this, doc, CommonUtils.ConvertToLong(operTypeId)) == DialogResult.OK)
            {
                ObjectManager.Instance.UnregisterObject(selectedItem);
            }

        }

        public void OpenProperties()
        {
            DocOperationItem selected = SelectedObject;
            if(selected != null)
            {
                WindowManager.OpenProperties(selected);
            }
        }

        public void CreateInstruction(Document doc, List<DocOperationItem> instrReceivers)
        {
            long operTypeId = 0;
            DocOperationItem selectedItem = this.SelectedObject;
            if (selectedItem != null)
            {
                operTypeId = selectedItem.Attributes.GetLong("OperTypeID");
            }
            if (operTypeId == 0)
            {
                return;
            }
            IObjectList instructionTypes = VocabulariesLists.Instance["INSTRUCTIONTYPES"];
            RepositoryWrapper instructionTypeForCreation = null;

            foreach (RepositoryWrapper instructionType in instructionTypes)
            {
                if(instructionType.Attributes.GetLong("OperTypeID") == operTypeId
                    && instructionType.Attributes.GetString("Actual") == "+"
                    && instructionType.Attributes.GetString("AgreeLeaf") == "+")
                {
                    instructionTypeForCreation = instructionType;
                    break;
                }
            }

            if(instructionTypeForCreation != null)
            {
                var signedInstrReceivers = GetSignedDocOpers(instrReceivers);
                if (signedInstrReceivers.Count > 0)
                {
                    const MessageBoxButtons cancelVariants = MessageBoxButtons.YesNoCancel;
                    var warnResult = ResourceMessageBox.ShowWarningFormat(this, cancelVariants,
                        "wrnDocOperSignedSendInstr", selectedItem.OperTypeDisplayName);
                    switch (warnResult)
                    {
                        case DialogResult.Cancel:
                            return;
                        case DialogResult.No:
                            instrReceivers = GetNotSignedDocOpers(instrReceivers);
                            break;
                        default:
                            break;
                    }
                }
                Instruction instr = Instruction.Create(instructionTypeForCreation.Attributes.GetLong("ID"), true);
                instr.AgreementList = true;
                foreach (var docOper in instrReceivers)
                {
                    SubjectInfo si = new SubjectInfo(docOper.VisorId, docOper.VisorName, string.Empty, "User");
                    instr.ReceiverList.Add(si);
                }
                WindowManager.OpenNewInstruction(instr, doc);
            }
            else
            {
                ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "wrnNotInstruction");
            }
        }

        public void OpenInstruction(Document document)
        {
            DocOperationItem selected = SelectedObject;
            if(selected == null)
            {
                return;
            }
            Instruction instr = selected.GetLatestInstruction();
            if (instr == null)
            {
                ResourceMessageBox.ShowError(this, "errMessageWasDeleted");
                this.RefreshData();
                return;
            }

            bool inInstrRelatedPerson = instr.CurrentUserOrReplacerIsInitiator ||
                                         instr.CurrentUserOrReplacerIsCreator ||
                                         instr.CurrentUserOrReplacerIsReportResiver ||
									     instr.CurrentUserOrReplacerIsReceiver ||
									     instr.CurentUserOrReplacerIsExecAuditor;
            if (!inInstrRelatedPerson)
            {
				bool haveInstrBrowseRight = document.Journal.CheckRight(698) ;
				if(!haveInstrBrowseRight) 
				{
                    ResourceMessageBox.ShowWarning(this, MessageBoxButtons.OK, "wrnNoRights");
                    return;
                }
            }
            WindowManager.OpenCard(instr);
        }

		public void OperationExecute()
		{
			DocOperationItem selected = SelectedObject;

			if (selected != null && ResourceMessageBox.ShowQuestion(this, "textSignDocOper", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				if (SecurityContext.Current.Enabled)
				{
					var doc = ObjectManager.Instance.FindBusinessObject(selected.DocumentID, "DOCUMENT");

					if (doc == null)
					{
						var message = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errSignedDocumentWasDeleted");
						throw new DocumentNotFounException(message, log);
					}

					Document document = doc.Cast<Document>();

					if(!document.Sign(selected.OperTypeName, new IFileSource[0], "", selected.InstructionID.ConvertToLong()))
					{
						ResourceMessageBox.ShowError(this, "errCaption", "errDocSignFailed");
						return;
					}

				}
				DocOperationItem.UpdateDocumentOperation(selected, DocOperationItem.DocOperationState.Signed);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.docOperationController = new DocOperationController();
			this.SuspendLayout();

			// 
			// docOperationController
			// 
			this.docOperationController.AutoScroll = true;
			this.docOperationController.BlankView = null;
			this.docOperationController.DelaySelection = true;
			this.docOperationController.DisplayedObject = null;
			this.docOperationController.DisplayOperTypeView = DocOperationViewModel.DisplayOperType.Grouped;
			this.docOperationController.Dock = DockStyle.Fill;
			this.docOperationController.HasBlank = false;
			this.docOperationController.Location = new System.Drawing.Point(0, 0);
			this.docOperationController.Name = "docOperationController";			
			this.docOperationController.Size = new System.Drawing.Size(504, 421);
			this.docOperationController.TabIndex = 0;
			this.docOperationController.FocusedRowChanged += new EventHandler(docOperationController_FocusedRowChanged);
			// 
			// DocOperationViewModel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.docOperationController);
			this.Name = "DocOperationViewModel";
			this.Size = new System.Drawing.Size(504, 421);
			this.Controls.SetChildIndex(this.docOperationController, 0);
			this.ResumeLayout(false);

		}

		public event EventHandler FocusedRowChanged;

		private void docOperationController_FocusedRowChanged(object sender, EventArgs e)
		{
			if (FocusedRowChanged != null)
			{
				FocusedRowChanged(sender, e);
			}
		}

		#endregion
	}
}
