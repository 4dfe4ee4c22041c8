namespace TalbeVia.SmartControls
{
	partial class DocPropHistoryTab
	{
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
			this.buttonCheckSignature = new DevExpress.XtraEditors.SimpleButton();
			this.grid = new TalbeVia.SmartControls.ObjectListGridView();
			this.txtEvent = new DevExpress.XtraEditors.MemoEdit();
			this.lblEventText = new System.Windows.Forms.Label();
			this.lblDocEvents = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).BeginInit();
			this.pnlHolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtEvent.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblNoElements
			// 
			this.lblNoElements.Size = new System.Drawing.Size(460, 491);
			// 
			// pnlHolder
			// 
			this.pnlHolder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlHolder.Controls.Add(this.buttonCheckSignature);
			this.pnlHolder.Controls.Add(this.grid);
			this.pnlHolder.Controls.Add(this.txtEvent);
			this.pnlHolder.Controls.Add(this.lblEventText);
			this.pnlHolder.Controls.Add(this.lblDocEvents);
			this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHolder.Location = new System.Drawing.Point(0, 0);
			this.pnlHolder.Name = "pnlHolder";
			this.pnlHolder.Size = new System.Drawing.Size(460, 491);
			this.pnlHolder.TabIndex = 1;
			this.pnlHolder.Visible = false;
			// 
			// buttonCheckSignature
			// 
			this.buttonCheckSignature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCheckSignature.Location = new System.Drawing.Point(314, 461);
			this.buttonCheckSignature.Name = "buttonCheckSignature";
			this.buttonCheckSignature.Size = new System.Drawing.Size(140, 23);
			this.buttonCheckSignature.TabIndex = 5;
			this.buttonCheckSignature.Text = "buttonCheckSignature";
			this.buttonCheckSignature.Click += new System.EventHandler(this.buttonCheckSignature_Click);
			// 
			// grid
			// 
			this.grid.AllowFiltering = true;
			this.grid.AllowFindPanel = true;
			this.grid.AllowGrouping = true;
			this.grid.AllowMultipleSelection = true;
			this.grid.AllowSorting = true;
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grid.BlankView = null;
			this.grid.ColumnSettingsConfigNodeName = null;
			this.grid.ConfigurationNode = null;
			this.grid.ConfigurationNodePrefix = null;
			this.grid.CurrentLoadModeName = "DefaultAttributesClient";
			this.grid.CurrentSchemaName = null;
			this.grid.DelaySelection = true;
			this.grid.DisabledGroupBox = false;
			this.grid.DisplayedObject = null;
			this.grid.Editable = false;
			this.grid.ExtensionColumn = "Extension";
			this.grid.FileMode = false;
			this.grid.HasBlank = false;
			this.grid.ItemActivate += new System.EventHandler(this.grid_ItemActivate);
			this.grid.Location = new System.Drawing.Point(6, 22);
			this.grid.Name = "grid";
			this.grid.NameColumn = "Name";
			this.grid.NeedApplyFilters = true;
			this.grid.NeedRestoreFocus = true;
			this.grid.ObjectType = null;
			this.grid.RowFilter = "";
			this.grid.ShowDeletedInstructions = true;
			this.grid.ShowLogicalDeleted = false;
			this.grid.Size = new System.Drawing.Size(448, 310);
			this.grid.StatusBarVisible = true;
			this.grid.TabIndex = 4;
			this.grid.UseFilterParameterPanel = false;
			this.grid.SelectedObjectChanged += new System.EventHandler(this.grid_SelectedObjectChanged);
			// 
			// txtEvent
			// 
			this.txtEvent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtEvent.EditValue = "";
			this.txtEvent.Location = new System.Drawing.Point(6, 356);
			this.txtEvent.Name = "txtEvent";
			this.txtEvent.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.txtEvent.Properties.ReadOnly = true;
			this.txtEvent.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.txtEvent.Size = new System.Drawing.Size(448, 63);
			this.txtEvent.TabIndex = 3;
			// 
			// lblEventText
			// 
			this.lblEventText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblEventText.Location = new System.Drawing.Point(6, 335);
			this.lblEventText.Name = "lblEventText";
			this.lblEventText.Size = new System.Drawing.Size(100, 18);
			this.lblEventText.TabIndex = 2;
			this.lblEventText.Text = "lblEventText";
			// 
			// lblDocEvents
			// 
			this.lblDocEvents.AutoSize = true;
			this.lblDocEvents.Location = new System.Drawing.Point(6, 6);
			this.lblDocEvents.Name = "lblDocEvents";
			this.lblDocEvents.Size = new System.Drawing.Size(70, 13);
			this.lblDocEvents.TabIndex = 0;
			this.lblDocEvents.Text = "lblDocEvents";
			// 
			// DocPropHistoryTab
			// 
			this.Controls.Add(this.pnlHolder);
			this.Name = "DocPropHistoryTab";
			this.Size = new System.Drawing.Size(460, 491);
			this.Controls.SetChildIndex(this.lblNoElements, 0);
			this.Controls.SetChildIndex(this.pnlHolder, 0);
			((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).EndInit();
			this.pnlHolder.ResumeLayout(false);
			this.pnlHolder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtEvent.Properties)).EndInit();
			this.ResumeLayout(false);

        }
		#endregion

		private DevExpress.XtraEditors.PanelControl pnlHolder;
		private System.Windows.Forms.Label lblDocEvents;
		private ObjectListGridView grid;
		private System.Windows.Forms.Label lblEventText;
		private DevExpress.XtraEditors.SimpleButton buttonCheckSignature;
		private DevExpress.XtraEditors.MemoEdit txtEvent;

        #region protected
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела истории подпапки инструкций
        /// </summary>
        private const string InstructionFolderEvents = "lblInstructionFolderEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Журнальной карточки ЖЭД
        /// </summary>
        private const string JournalEvents = "lblJournalEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Карточки папки проекта документа
        /// </summary>
        private const string DocumentFolderEvents = "lblDocumentFolderEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Карточки файла проекта документа
        /// </summary>
        private const string DocumentFileEvents = "lblDocumentFileEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Карточки копии файла ЭД
        /// </summary>
        private const string DocumentCopyEvents = "lblDocumentCopyEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Карточки инструкции
        /// </summary>
        private const string InstructionEvents = "lblInstructionEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Словарной статьи
        /// </summary>
        private const string VocabularyEntryEvents = "lblVocabularyEntryEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Словарной версии статьи
        /// </summary>
        private const string VocabularyVersionEntryEvents = "lblVocabularyVersionEntryEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Папки словаря
        /// </summary>
        private const string VocabularyEvents = "lblVocabularyEvents";
        /// <summary>
        /// Константа файла локализации для загрузки имени раздела Задачи
        /// </summary>
        private const string TaskEvents = "lblTaskEvents";
        #endregion
    }
}
