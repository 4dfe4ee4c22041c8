namespace TalbeVia.SmartControls
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Printing;
    using System.Linq;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraGrid.Views.Grid.ViewInfo;
    using DevExpress.XtraPrinting;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Subscribers;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.Client.UserControls;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.SmartControls.Interfaces;
    using TalbeVia.VisualControls;

    public partial class ObjectListGridView : ObjectListView, IObjectListGridView, IObjectListExportView, IFilterableListView, IListWithFocusView
    {
        private void InitializeComponent()
        {
            this.Resize += new System.EventHandler(this.ObjectListGridView_Resize);
            this.components = new System.ComponentModel.Container();
            this.toolTipMainController = new DevExpress.Utils.ToolTipController(this.components);
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.tblPanel = new System.Windows.Forms.TableLayoutPanel();
            this.filterParameterPanel = new FilterParameterPanel();
            this.statusBar = new System.Windows.Forms.Panel();
            this.lblFilter = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.grid = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.orgPanel = new System.Windows.Forms.Panel();
            this.rbClosedOrganizations = new TalbeViaRadioButton();
            this.rbActiveOrganizations = new TalbeViaRadioButton();
            this.pnlHolder.SuspendLayout();
            this.tblPanel.SuspendLayout();
            this.statusBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.orgPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(657, 427);
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.tblPanel);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(657, 427);
            this.pnlHolder.TabIndex = 1;
            // 
            // tblPanel
            // 
            this.tblPanel.ColumnCount = 1;
            this.tblPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblPanel.Controls.Add(this.filterParameterPanel, 0, 0);
            this.tblPanel.Controls.Add(this.statusBar, 0, 3);
            this.tblPanel.Controls.Add(this.grid, 0, 1);
            this.tblPanel.Controls.Add(this.orgPanel, 0, 2);
            this.tblPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblPanel.Location = new System.Drawing.Point(0, 0);
            this.tblPanel.Name = "tblPanel";
            this.tblPanel.RowCount = 4;
            this.tblPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tblPanel.Size = new System.Drawing.Size(657, 427);
            this.tblPanel.TabIndex = 4;
            // 
            // filterParameterPanel
            // 
            this.filterParameterPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filterParameterPanel.BackColor = System.Drawing.Color.Transparent;
            this.filterParameterPanel.Location = new System.Drawing.Point(3, 3);
            this.filterParameterPanel.Name = "filterParameterPanel";
            this.filterParameterPanel.Size = new System.Drawing.Size(651, 0);
            this.filterParameterPanel.TabIndex = 3;
            this.filterParameterPanel.Visible = false;
            // 
            // statusBar
            // 
            this.statusBar.Controls.Add(this.lblFilter);
            this.statusBar.Controls.Add(this.lblTotal);
            this.statusBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusBar.Location = new System.Drawing.Point(3, 405);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(651, 19);
            this.statusBar.TabIndex = 2;
            // 
            // lblFilter
            // 
            this.lblFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblFilter.Location = new System.Drawing.Point(160, 0);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(491, 19);
            this.lblFilter.TabIndex = 1;
            this.lblFilter.Text = "lblFilter";
            this.lblFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTotal
            // 
            this.lblTotal.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblTotal.Location = new System.Drawing.Point(0, 0);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(160, 19);
            this.lblTotal.TabIndex = 0;
            this.lblTotal.Text = "lblTotal";
            this.lblTotal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // grid
            // 
            this.grid.AllowDrop = true;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.EmbeddedNavigator.Buttons.Append.Visible = false;
            this.grid.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            this.grid.EmbeddedNavigator.Buttons.Edit.Visible = false;
            this.grid.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            this.grid.EmbeddedNavigator.Buttons.Remove.Visible = false;
            this.grid.EmbeddedNavigator.TextStringFormat = "Строка {0} из {1}";
            this.grid.Location = new System.Drawing.Point(3, 9);
            this.grid.MainView = this.gridView;
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(651, 365);
            this.grid.TabIndex = 1;
            this.grid.ToolTipController = this.toolTipMainController;
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Appearance.HorzLine.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gridView.Appearance.VertLine.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView.GridControl = this.grid;
            this.gridView.GroupPanelText = "GroupPanelText";
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.Editable = false;
            this.gridView.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridView_PopupMenuShowing);
            this.gridView.GridMenuItemClick += new DevExpress.XtraGrid.Views.Grid.GridMenuItemClickEventHandler(this.gridView_GridMenuItemClick);
            this.gridView.CustomColumnSort += new DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler(this.gridView_CustomColumnSort);
            this.gridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridView_KeyDown);
            this.gridView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.gridView_KeyPress);
            // 
            // orgPanel
            // 
            this.orgPanel.Controls.Add(this.rbClosedOrganizations);
            this.orgPanel.Controls.Add(this.rbActiveOrganizations);
            this.orgPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.orgPanel.Location = new System.Drawing.Point(3, 380);
            this.orgPanel.Name = "orgPanel";
            this.orgPanel.Size = new System.Drawing.Size(651, 19);
            this.orgPanel.TabIndex = 4;
            // 
            // rbClosedOrganizations
            // 
            this.rbClosedOrganizations.AutoSize = true;
            this.rbClosedOrganizations.Location = new System.Drawing.Point(95, 1);
            this.rbClosedOrganizations.Name = "rbClosedOrganizations";
            this.rbClosedOrganizations.Size = new System.Drawing.Size(130, 17);
            this.rbClosedOrganizations.TabIndex = 0;
            this.rbClosedOrganizations.Text = "rbClosedOrganizations";
            this.rbClosedOrganizations.UseVisualStyleBackColor = true;
            this.rbClosedOrganizations.CheckedChanged += new System.EventHandler(this.rbActiveOrganizations_CheckedChanged);
            // 
            // rbActiveOrganizations
            // 
            this.rbActiveOrganizations.AutoSize = true;
            this.rbActiveOrganizations.Checked = true;
            this.rbActiveOrganizations.Location = new System.Drawing.Point(3, 1);
            this.rbActiveOrganizations.Name = "rbActiveOrganizations";
            this.rbActiveOrganizations.Size = new System.Drawing.Size(128, 17);
            this.rbActiveOrganizations.TabIndex = 0;
            this.rbActiveOrganizations.TabStop = true;
            this.rbActiveOrganizations.Text = "rbActiveOrganizations";
            this.rbActiveOrganizations.UseVisualStyleBackColor = true;
            this.rbActiveOrganizations.CheckedChanged += new System.EventHandler(this.rbActiveOrganizations_CheckedChanged);
            // 
            // ObjectListGridView
            // 
            this.Controls.Add(this.pnlHolder);
            this.Name = "ObjectListGridView";
            this.Size = new System.Drawing.Size(657, 427);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            this.pnlHolder.ResumeLayout(false);
            this.tblPanel.ResumeLayout(false);
            this.statusBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.orgPanel.ResumeLayout(false);
            this.orgPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        private void ObjectListGridView_Resize(object sender, System.EventArgs e)
        {
            this.RefreshControls();
        }

        #region IListWithResultsView implementation
        public void RefreshControls()
        {
            this.filterParameterPanel.RefreshControls();
        }
        #endregion

        #region Properties
        protected override string LoadMode
        {
            get
            {
                if (this.DisplayedObject != null)
                {
                    if (this.DisplayedObject.IsModeAvailable("AllAttributes"))
                    {
                        return "AllAttributes";
                    }
                    else
                    {
                        if (this.DisplayedObject.IsModeAvailable("ListItem"))
                        {
                            return "ListItem";
                        }
                        else
                        {
                            if (this.DisplayedObject.IsModeAvailable("List"))
                            {
                                return "List";
                            }
                            else
                            {
                                if (this.DisplayedObject.IsModeAvailable("Full"))
                                {
                                    return "Full";
                                }
                            }
                        }
                    }
                }
                return base.LoadMode;
            }
        }

        protected override LoadSchema LoadSchema
        {
            get
            {
                if (this.DisplayedObject != null)
                {
                    IObjectList theList = this.DisplayedList;
                    string theListName = theList.Name;
                    if (theListName == "INBOX"
                        || theListName == "DRAFTS"
                        || theListName == "SENTITEMS"
                        || theListName == "UNDERCONTROL"
                        || theListName == "EXECUTIONCONTROL"
                        || theListName == "INBOXARCHIVE"
                        || theListName == "SENTITEMSARCHIVE"
                        || theListName == "CONTROLDISABLED"
                        || theListName == "EXECUTIONCONTROLARCHIVE"
                        || this.DisplayedObject is BusinessObjects.InstructionFolder
                        || this.DisplayedObject is BusinessObjects.DocumentSearchFolder
                        || this.DisplayedObject is BusinessObjects.ArchiveDocumentSearchFolder
                        || this.DisplayedObject is BusinessObjects.AbstractJournal
                        || this.DisplayedObject is BusinessObjects.ArchiveJournal)
                    {
                        IBusinessObject container = theList.Container as IBusinessObject;
                        return new LoadSchema(container.ObjectType, CommonTypes.ServerTypes.GroupAttributes.Loadable, null, new string[] { theListName }, new CommonTypes.ServerTypes.GroupAttributes[] { CommonTypes.ServerTypes.GroupAttributes.List }, null);
                    }
                    else
                    {
                        if (theList != null && theList.Container is IObjectListSupplier)
                        {
                            IBusinessObject container = theList.Container as IBusinessObject;
                            return new LoadSchema(container.ObjectType, CommonTypes.ServerTypes.GroupAttributes.Loadable, null, new string[] { theListName }, new CommonTypes.ServerTypes.GroupAttributes[] { CommonTypes.ServerTypes.GroupAttributes.List }, null);
                        }
                    }
                    return base.LoadSchema;
                }
                else
                {
                    throw new Exception("Не удалось определить схему загрузки списка, т.к. список не задан.");
                }

            }
        }
        #endregion

        #region Service functions (overridden)
        protected override void EndChanging()
        {
            if (LoadingFinished != null)
            {
                LoadingFinished(this, new EventArgs());
            }
            base.EndChanging();
            if (GridConnected)
            {
                this.gridView.BeginUpdate();
                this.ProcessIcons(this.grid.DataSource);
                this.ShowIconWithName(this.grid.DataSource);
                this.gridView.EndUpdate();
                this.grid.EndUpdate();
                FireGridChanged();
            }
            else
            {
                if (HasData)
                {
                    DisplayData();
                }
            }
        }

        protected override void ObjectChanged(IList<TalbeVia.Repository.IDataMember> members)
        {
            if (LoadingFinished != null)
            {
                LoadingFinished(this, new EventArgs());
            }
            base.ObjectChanged(members);
            if (GridConnected)
            {
                this.gridView.BeginUpdate();
                this.ProcessIcons(this.grid.DataSource);
                this.ShowIconWithName(this.grid.DataSource);
                this.gridView.EndUpdate();
                this.grid.EndUpdate();
                FireGridChanged();
            }
            else
            {
                if (HasData)
                {
                    DisplayData();
                }
            }
        }

        protected override void BeginChanging()
        {
            if (this.SelectedObject != null)
            {
                this.selectedObjects[this.DisplayedObject.ModelKey] = this.SelectedObject.ModelKey;
            }
            base.BeginChanging();
            if (GridConnected)
            {
                this.grid.BeginUpdate();
            }
        }

        protected override void TerminateChanging()
        {
            base.TerminateChanging();
            if (GridConnected)
            {
                this._lockFocusEvent = true;
                this.grid.DataSource = null;
                this.grid.EndUpdate();
                this._lockFocusEvent = false;
            }
        }

        protected override void Connect(IDocumentViewDocument displayedObject)
        {
            ConnectCommon(displayedObject);
            if (this.IsDocSearchFolder)
            {
                this.lblTotal.Text = this.lblTotalDefault + 0;
                return;
            }
            _presenter.ConnectToList(this.DisplayedList);
            base.Connect(displayedObject);
            SubscribeForNewObjectsNotifications(displayedObject);
            IModifiableRuntimeObjectList runtimePlayer = TryGetRealObjectList();
            if (runtimePlayer != null)
            {
                this._listChangeSubscriptions.Add(new ChangedSubscription(runtimePlayer, new ViewableEventHandler(this.OnObjectListChanged)));
                this._listChangeSubscriptions.Add(new ChangingSubscription(runtimePlayer, new ViewableEventHandler(this.OnObjectListChanging)));
                this._listChangeSubscriptions.Add(new AddedTolistSubscriptions(runtimePlayer, this.OnAddedObjectToList));
                this._listChangeSubscriptions.Add(new DeletedFromlistSubscriptions(runtimePlayer, this.OnDeletedObjectFromList));
                this._listChangeSubscriptions.Add(new BeforeRefershSubscription(runtimePlayer, OnBeforeRefreshList));
            }
        }

        protected override void ConnectObject(TalbeVia.BusinessObjects.Interfaces.IDocumentViewDocument displayedObject)
        {
            ConnectCommon(displayedObject);
            if (this.IsDocSearchFolder)
            {
                this.lblTotal.Text = this.lblTotalDefault + 0;
                return;
            }
            _presenter.ConnectToList(this.DisplayedList);
            base.ConnectObject(displayedObject);
            SubscribeForNewObjectsNotifications(displayedObject);
            IModifiableRuntimeObjectList runtimePlayer = TryGetRealObjectList();
            if (runtimePlayer != null)
            {
                this._listChangeSubscriptions.Add(new ChangedSubscription(runtimePlayer, new ViewableEventHandler(this.OnObjectListChanged)));
                this._listChangeSubscriptions.Add(new ChangingSubscription(runtimePlayer, new ViewableEventHandler(this.OnObjectListChanging)));
                this._listChangeSubscriptions.Add(new AddedTolistSubscriptions(runtimePlayer, this.OnAddedObjectToList));
                this._listChangeSubscriptions.Add(new DeletedFromlistSubscriptions(runtimePlayer, this.OnDeletedObjectFromList));
                this._listChangeSubscriptions.Add(new BeforeRefershSubscription(runtimePlayer, OnBeforeRefreshList));
            }
        }

        private IModifiableRuntimeObjectList TryGetRealObjectList()
        {
            if (this.DisplayedList is IObjectListContainer)
            {
                IObjectListContainer container = (IObjectListContainer)this.DisplayedList;
                return container[this.DisplayedList.Name] as IModifiableRuntimeObjectList;
            }
            else
            {
                return this.DisplayedList as IModifiableRuntimeObjectList;
            }

        }

        private void OnBeforeRefreshList(object sender, RefreshListArgs e)
        {
            IObjectList displayedList = this.DisplayedObject as IObjectList;
            if (displayedList == null || e.ObjectList.Name != displayedList.Name)
            {
                log.WarnFormat("OnBeforeRefreshList. List objects mismatch. Displayed={0}, refreshed={1}", this.DisplayedObject, e.ObjectList);
                return;
            }
            Repository.IConstraint constraint = AdjustConstraint(displayedList, null);
            if (constraint != null)
            {
                e.Constraints.Add(constraint);
            }
        }

        private void OnAddedObjectToList(object sender, ListModifyEventArgs e)
        {
            if (ObjectAdded != null)
            {
                ObjectAdded(this, e);
            }
        }

        private void OnDeletedObjectFromList(object sender, ListModifyEventArgs e)
        {
            if (ObjectDeleted != null)
            {
                ObjectDeleted(this, e);
            }
        }

        private void OnObjectListChanging(object sender, ViewableEventArgs e)
        {
            if (ProgressBarStarted != null)
            {
                ProgressBarStarted(this, new EventArgs());
            }
        }

        private void OnObjectListChanged(object sender, ViewableEventArgs e)
        {
            if (ProgressBarEnded != null)
            {
                ProgressBarEnded(this, new EventArgs());
            }
        }

        private void ConnectCommon(IDocumentViewDocument displayedObject)
        {
            this._columnsProperties = null;
            this._objectType = (displayedObject as BusinessObjects.Interfaces.IObjectList).ItemObjectType;
            GetConfigurationSettings(displayedObject);
            this.SetStatusString();
        }

        private void GetConfigurationSettings(TalbeVia.BusinessObjects.Interfaces.IDocumentViewDocument displayedObject)
        {
            string key = GetConfigNode(displayedObject as IObjectList);

            if (this.IsDocSearchFolder)
            {
                BusinessObjects.AbstractSearchFolder docSearchFolder = displayedObject as BusinessObjects.AbstractSearchFolder;
                if (docSearchFolder == null)
                {
                    log.Error("Папка поиска не может быть определена как AbstractSearchFolder");
                    return;
                }
                var objecttype = VocabulariesLists.Instance["OBJECTTYPES"];

                var tableTypes = objecttype._GetContent().Select("Name= 'DOCUMENT'");
                if (tableTypes.Length > 0)
                {
                    var tableId = tableTypes[0].AsLong("ViewTableID");
                    var table = new AbstractTable((long)tableId);
                    if (table["TABLEFILTERS"]._GetContent() == null)
                    {
                        table.Load("AllAttributes", table.ListFilterConstraint());
                    }

                    if (table._GetContent() != null)
                    {
                        var allRows = table._GetContent().Select();
                        var availableSearches = allRows.Where(x => x.AsLong("ID") == docSearchFolder.FilterID).ToArray();
                        if (availableSearches.Length > 0)
                        {
                            var docFilterL = FilterManager.GetFilter(docSearchFolder.FilterID);
                            docFilterL.Load();
                            if (docFilterL.Parameters.Count == 0 || (!docFilterL.IsSql && !docFilterL.CheckForSheafs()))
                            {
                                if (NonAvailableSearch != null)
                                {
                                    NonAvailableSearch(null, null);
                                }

                                var allRowsL = table._GetContent().Select();
                                var availableSearchesL = allRowsL.Where(x => x.AsLong("ID") == docSearchFolder.FilterID).ToArray();
                                if (availableSearchesL.Length > 0)
                                {
                                    var filterIdL = GuidHelper.GetGuid(availableSearchesL[0]["ID"]);
                                    if (filterIdL != Guid.Empty)
                                    {
                                        var filterL = FilterManager.GetFilter(filterIdL);
                                        filterL.Load();
                                        if (filterL.Parameters.Count == 0)
                                        {
                                            HideParameterPanel();
                                            return;
                                        }
                                    }
                                }
                            }

                            this._filterManager.GetSearchFolderSettings(key, this.NeedToApplyDateFilterByDefault);
                            this._filterManager.SearchFolderFilter.Enabled = true;
                            this._filterManager.SearchFolderFilter.FilterID = docSearchFolder.FilterID.ConvertTo<decimal>();
                            this._filterManager.SearchFolderFilter.FilterName = docFilterL.DisplayedName;
                            this._filterManager.SearchFolderFilter.IsParametrized = true;
                            this.allowApplyingAdditionalFilters = false;
                            ShowParameterPanel(docFilterL, isSearchFolderFilter: true, retainFilterParamValues: true);
                        }
                    }

                }

            }

            else
            {
                this._filterManager.GetFilterSettings(key, this.NeedToApplyDateFilterByDefault);

                this.GetRecentUsedFilterListFromConfig();
                this.filterParameterPanel.GetSettings(key);

                if (this._filterManager.UserFilter.Enabled)
                {
                    Filter filter = FilterManager.GetFilter(this._filterManager.UserFilter.FilterID);
                    if (filter != null) filter.Load();

                    if (filter == null || !filter.IsLoaded())
                    {
                        this._filterManager.UserFilter.Enabled = false;
                    }
                }

                if (!this._filterManager.UserFilter.Enabled || !this._filterManager.UserFilter.IsParametrized)
                {
                    this.filterParameterPanel.HidePanel();
                }

                if (this.IsDocFolder)
                {
                    this._filterManager.DateFilter.Enabled = false;
                }
            }

            this.ShowLogicalDeleted = this.DisplayedObject != null && Options.GetBool("DocLogicalDeleting") && TalbeVia.GuiBase.ConfigurationHelper.UserConfig.GetConfigurationBool(this.ConfigurationNode, "ShowLogicalDeleted", false) || this.IsDeletedDocuments;
        }
        #endregion

    }
}
