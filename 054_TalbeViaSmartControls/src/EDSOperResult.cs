/*
 * Shows one signed operation object and the results of checking its signatures, lists the
 * signature objects linked to it, and can export a summary to Word. InitializeBars gets a context
 * item and a popup menu from the bar manager and attaches them to the linked-objects grid.
 * DisplayData casts DisplayedObject to Operation, fills the read-only fields, runs CheckSignature
 * and CheckChildSignatures, and puts one result line into each of the two list views. PrintEDS
 * builds its Word tables from those same controls, including the first item of each list, so it
 * relies on DisplayData having run for the current object. The details button shows or hides the
 * memo that holds the error text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using MSWord = Microsoft.Office.Interop.Word;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
	public class EDSOperResult : ProcessorView
	{
		#region Const
		
		/// <summary>
		/// Resource keys looked up in the "BusinessObjectsGroup" section. PrintEDS uses them for
		/// the title, the "checked by" line and the left-hand labels of its two Word tables.
		/// </summary>
		private const string EDSResult = "EDSResult";
		private const string CheckUser = "CheckUser";
		private const string EDSResultOper = "EDSResultOper";
		private const string ResultOper = "ResultOper";
		private const string DocNumber = "DocNumber";
		private const string RegDate = "RegDate";
		private const string DocJournal = "DocJournal";
		private const string DocOper = "DocOper";
		private const string DocOperDate = "DocOperDate";
		private const string EDSUser = "EDSUser";
		private const string EDSKeyID = "EDSKeyID";
		
		/// <summary>
		/// Item names that InitializeBars passes to the bar manager together with PetitionerID.
		/// </summary>
		private const string LinkedPopupMenu = "popupMenuLinked";
		private const string ViewContext = "contextEDSView";
		
		#endregion
        
		private System.Windows.Forms.Panel pnlTop;
		private ObjectListGridView gridLinkedObjects;
		private System.Windows.Forms.Label lblLinkedEDS;
		private System.Windows.Forms.Label lblEDSResult;
		private System.Windows.Forms.GroupBox groupBoxEDSResult;
		private System.Windows.Forms.TextBox txtOperation;
		private System.Windows.Forms.Label lblOperation;
		private System.Windows.Forms.ListView listViewResult;
		private System.Windows.Forms.TextBox txtExecDate;
		private System.Windows.Forms.Label lblActionDate;
		private DevExpress.XtraEditors.DateEdit dateEditOperDate;
		private System.Windows.Forms.TextBox txtKey;
		private System.Windows.Forms.Label lblEDSOperResult;
		private System.Windows.Forms.TextBox txtUser;
		private DevExpress.XtraEditors.DateEdit dateEditSBDate;
		private System.Windows.Forms.Button buttonDetails;
		private System.Windows.Forms.Label lblSBDate;
		private System.Windows.Forms.ListView listEDSResult;
		private System.Windows.Forms.Label lblKeyID;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblSBKey;
		private System.Windows.Forms.Label lblOperDate;
		private System.Windows.Forms.TextBox txtSBKey;
		private System.Windows.Forms.Button btnDetails;
		private DevExpress.XtraEditors.MemoEdit memEditDetails;

		private System.ComponentModel.Container components = null;		
        private System.Windows.Forms.Label lblDocName;
        private System.Windows.Forms.TextBox txtDocumentName;
        private PopupMenu PopupMenuLinked;
        private string refObjectName;
        private IBarItem ContextView;

		/// <summary>
		/// Replaces the base view's load mode name with the fixed value "EDS".
		/// </summary>
		protected override string LoadMode
		{
			get { return "EDS"; }
		}

        public string RefObjectName
        {
            set { refObjectName = value; }
        }
		
		/// <summary>
		/// The memo starts out visible, so the "&lt;&lt; " prefix that DisplayData puts on
		/// btnDetails matches its state on first display. Both list views use ImageManager's small
		/// image list, which supplies the icons that DisplayData adds by name. No object is shown
		/// until a caller assigns DisplayedObject.
		/// </summary>
		public EDSOperResult() : base()
		{
			InitializeComponent();
            memEditDetails.Visible = true;
            this.listViewResult.SmallImageList = ImageManager.Instance.SmallImages; ;
            this.listEDSResult.SmallImageList = ImageManager.Instance.SmallImages; ;
            this.DisplayedObject = null;
		}

		/// <summary>
		/// The base class is disposed first, and DisplayedObject is cleared only on an explicit
		/// dispose, not during finalization.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			
			if (disposing)
			{
				this.DisplayedObject = null;
			}
		}
		
		#region Component Designer generated code
		private void InitializeComponent()
		{
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
			this.gridLinkedObjects = new ObjectListGridView();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.lblDocName = new System.Windows.Forms.Label();
			this.txtDocumentName = new System.Windows.Forms.TextBox();
			this.btnDetails = new System.Windows.Forms.Button();
			this.memEditDetails = new DevExpress.XtraEditors.MemoEdit();
			this.txtExecDate = new System.Windows.Forms.TextBox();
			this.lblActionDate = new System.Windows.Forms.Label();
			this.listViewResult = new System.Windows.Forms.ListView();
			this.groupBoxEDSResult = new System.Windows.Forms.GroupBox();
			this.dateEditOperDate = new DevExpress.XtraEditors.DateEdit();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.lblEDSOperResult = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.dateEditSBDate = new DevExpress.XtraEditors.DateEdit();
			this.buttonDetails = new System.Windows.Forms.Button();
			this.lblSBDate = new System.Windows.Forms.Label();
			this.listEDSResult = new System.Windows.Forms.ListView();
			this.lblKeyID = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.lblSBKey = new System.Windows.Forms.Label();
			this.lblOperDate = new System.Windows.Forms.Label();
			this.txtSBKey = new System.Windows.Forms.TextBox();
			this.lblEDSResult = new System.Windows.Forms.Label();
			this.txtOperation = new System.Windows.Forms.TextBox();
			this.lblLinkedEDS = new System.Windows.Forms.Label();
			this.lblOperation = new System.Windows.Forms.Label();
			this.pnlTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.memEditDetails.Properties)).BeginInit();
			this.groupBoxEDSResult.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dateEditOperDate.Properties.VistaTimeProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditOperDate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditSBDate.Properties.VistaTimeProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditSBDate.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// gridLinkedObjects
			// 
			this.gridLinkedObjects.AllowFiltering = false;
			this.gridLinkedObjects.AllowGrouping = false;
			this.gridLinkedObjects.AllowMultipleSelection = true;
			this.gridLinkedObjects.AllowSorting = true;
			this.gridLinkedObjects.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.gridLinkedObjects.BlankView = null;
			this.gridLinkedObjects.ConfigurationNode = null;
			this.gridLinkedObjects.CurrentLoadModeName = "DefaultAttributesClient";
			this.gridLinkedObjects.CurrentSchemaName = null;
			this.gridLinkedObjects.DelaySelection = true;
			this.gridLinkedObjects.DisabledGroupBox = false;
			this.gridLinkedObjects.DisplayedObject = null;
			this.gridLinkedObjects.Editable = false;
			this.gridLinkedObjects.ExtensionColumn = "Extension";
			this.gridLinkedObjects.FileMode = false;
			this.gridLinkedObjects.HasBlank = false;
			this.gridLinkedObjects.Location = new System.Drawing.Point(8, 319);
			this.gridLinkedObjects.Name = "gridLinkedObjects";
			this.gridLinkedObjects.NameColumn = "Name";
			this.gridLinkedObjects.ObjectType = null;
			this.gridLinkedObjects.RowFilter = "";
			this.gridLinkedObjects.Size = new System.Drawing.Size(428, 88);
			this.gridLinkedObjects.TabIndex = 32;
			this.gridLinkedObjects.UseFilterParameterPanel = false;
			// 
			// pnlTop
			// 
			this.pnlTop.Controls.Add(this.lblDocName);
			this.pnlTop.Controls.Add(this.txtDocumentName);
			this.pnlTop.Controls.Add(this.btnDetails);
			this.pnlTop.Controls.Add(this.memEditDetails);
			this.pnlTop.Controls.Add(this.txtExecDate);
			this.pnlTop.Controls.Add(this.lblActionDate);
			this.pnlTop.Controls.Add(this.listViewResult);
			this.pnlTop.Controls.Add(this.groupBoxEDSResult);
			this.pnlTop.Controls.Add(this.lblEDSResult);
			this.pnlTop.Controls.Add(this.txtOperation);
			this.pnlTop.Controls.Add(this.lblLinkedEDS);
			this.pnlTop.Controls.Add(this.gridLinkedObjects);
			this.pnlTop.Controls.Add(this.lblOperation);
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(444, 541);
			this.pnlTop.TabIndex = 35;
			// 
			// lblDocName
			// 
			this.lblDocName.AutoSize = true;
			this.lblDocName.Location = new System.Drawing.Point(8, 34);
			this.lblDocName.Name = "lblDocName";
			this.lblDocName.Size = new System.Drawing.Size(65, 13);
			this.lblDocName.TabIndex = 55;
			this.lblDocName.Text = "lblDocName";
			// 
			// txtDocumentName
			// 
			this.txtDocumentName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtDocumentName.BackColor = System.Drawing.SystemColors.Control;
			this.txtDocumentName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDocumentName.Location = new System.Drawing.Point(160, 34);
			this.txtDocumentName.Name = "txtDocumentName";
			this.txtDocumentName.ReadOnly = true;
			this.txtDocumentName.Size = new System.Drawing.Size(273, 13);
			this.txtDocumentName.TabIndex = 56;
			// 
			// btnDetails
			// 
			this.btnDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDetails.ForeColor = System.Drawing.Color.Black;
			this.btnDetails.Location = new System.Drawing.Point(352, 415);
			this.btnDetails.Name = "btnDetails";
			this.btnDetails.Size = new System.Drawing.Size(82, 22);
			this.btnDetails.TabIndex = 53;
			this.btnDetails.Text = "btnDetails";
			this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
			// 
			// memEditDetails
			// 
			this.memEditDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.memEditDetails.EditValue = "";
			this.memEditDetails.Location = new System.Drawing.Point(8, 447);
			this.memEditDetails.Name = "memEditDetails";
			this.memEditDetails.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.memEditDetails.Properties.Appearance.Options.UseBackColor = true;
			this.memEditDetails.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.memEditDetails.Properties.ReadOnly = true;
			this.memEditDetails.Size = new System.Drawing.Size(428, 52);
			this.memEditDetails.TabIndex = 54;
			// 
			// txtExecDate
			// 
			this.txtExecDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtExecDate.BackColor = System.Drawing.SystemColors.Control;
			this.txtExecDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtExecDate.Location = new System.Drawing.Point(160, 79);
			this.txtExecDate.Name = "txtExecDate";
			this.txtExecDate.ReadOnly = true;
			this.txtExecDate.Size = new System.Drawing.Size(273, 13);
			this.txtExecDate.TabIndex = 41;
			// 
			// lblActionDate
			// 
			this.lblActionDate.AutoSize = true;
			this.lblActionDate.ForeColor = System.Drawing.Color.Black;
			this.lblActionDate.Location = new System.Drawing.Point(8, 79);
			this.lblActionDate.Name = "lblActionDate";
			this.lblActionDate.Size = new System.Drawing.Size(70, 13);
			this.lblActionDate.TabIndex = 40;
			this.lblActionDate.Text = "lblActionDate";
			// 
			// listViewResult
			// 
			this.listViewResult.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
			this.listViewResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.listViewResult.BackColor = System.Drawing.SystemColors.Control;
			this.listViewResult.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewResult.FullRowSelect = true;
			this.listViewResult.GridLines = true;
			this.listViewResult.HideSelection = false;
			this.listViewResult.LabelWrap = false;
			this.listViewResult.Location = new System.Drawing.Point(160, 8);
			this.listViewResult.Name = "listViewResult";
			this.listViewResult.Scrollable = false;
			this.listViewResult.Size = new System.Drawing.Size(273, 24);
			this.listViewResult.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewResult.TabIndex = 39;
			this.listViewResult.UseCompatibleStateImageBehavior = false;
			this.listViewResult.View = System.Windows.Forms.View.SmallIcon;
			// 
			// groupBoxEDSResult
			// 
			this.groupBoxEDSResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxEDSResult.Controls.Add(this.dateEditOperDate);
			this.groupBoxEDSResult.Controls.Add(this.txtKey);
			this.groupBoxEDSResult.Controls.Add(this.lblEDSOperResult);
			this.groupBoxEDSResult.Controls.Add(this.txtUser);
			this.groupBoxEDSResult.Controls.Add(this.dateEditSBDate);
			this.groupBoxEDSResult.Controls.Add(this.buttonDetails);
			this.groupBoxEDSResult.Controls.Add(this.lblSBDate);
			this.groupBoxEDSResult.Controls.Add(this.listEDSResult);
			this.groupBoxEDSResult.Controls.Add(this.lblKeyID);
			this.groupBoxEDSResult.Controls.Add(this.lblUser);
			this.groupBoxEDSResult.Controls.Add(this.lblSBKey);
			this.groupBoxEDSResult.Controls.Add(this.lblOperDate);
			this.groupBoxEDSResult.Controls.Add(this.txtSBKey);
			this.groupBoxEDSResult.Location = new System.Drawing.Point(8, 103);
			this.groupBoxEDSResult.Name = "groupBoxEDSResult";
			this.groupBoxEDSResult.Size = new System.Drawing.Size(433, 184);
			this.groupBoxEDSResult.TabIndex = 38;
			this.groupBoxEDSResult.TabStop = false;
			this.groupBoxEDSResult.Text = "groupBoxEDSResult";
			// 
			// dateEditOperDate
			// 
			this.dateEditOperDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.dateEditOperDate.EditValue = new System.DateTime(2005, 6, 30, 0, 0, 0, 0);
			this.dateEditOperDate.Location = new System.Drawing.Point(152, 48);
			this.dateEditOperDate.Name = "dateEditOperDate";
			this.dateEditOperDate.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.dateEditOperDate.Properties.Appearance.Options.UseBackColor = true;
			this.dateEditOperDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.dateEditOperDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, false, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, false)});
			this.dateEditOperDate.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.dateEditOperDate.Properties.Mask.EditMask = "G";
			this.dateEditOperDate.Properties.Mask.UseMaskAsDisplayFormat = true;
			this.dateEditOperDate.Properties.ReadOnly = true;
			this.dateEditOperDate.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
			this.dateEditOperDate.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.dateEditOperDate.Size = new System.Drawing.Size(273, 22);
			this.dateEditOperDate.TabIndex = 53;
			// 
			// txtKey
			// 
			this.txtKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtKey.BackColor = System.Drawing.SystemColors.Control;
			this.txtKey.Location = new System.Drawing.Point(152, 106);
			this.txtKey.Name = "txtKey";
			this.txtKey.ReadOnly = true;
			this.txtKey.Size = new System.Drawing.Size(273, 20);
			this.txtKey.TabIndex = 52;
			// 
			// lblEDSOperResult
			// 
			this.lblEDSOperResult.AutoSize = true;
			this.lblEDSOperResult.ForeColor = System.Drawing.Color.Black;
			this.lblEDSOperResult.Location = new System.Drawing.Point(8, 19);
			this.lblEDSOperResult.Name = "lblEDSOperResult";
			this.lblEDSOperResult.Size = new System.Drawing.Size(92, 13);
			this.lblEDSOperResult.TabIndex = 58;
			this.lblEDSOperResult.Text = "lblEDSOperResult";
			// 
			// txtUser
			// 
			this.txtUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtUser.BackColor = System.Drawing.SystemColors.Control;
			this.txtUser.Location = new System.Drawing.Point(152, 75);
			this.txtUser.Name = "txtUser";
			this.txtUser.ReadOnly = true;
			this.txtUser.Size = new System.Drawing.Size(193, 20);
			this.txtUser.TabIndex = 51;
			// 
			// dateEditSBDate
			// 
			this.dateEditSBDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.dateEditSBDate.EditValue = new System.DateTime(2005, 6, 30, 0, 0, 0, 0);
			this.dateEditSBDate.Location = new System.Drawing.Point(224, 153);
			this.dateEditSBDate.Name = "dateEditSBDate";
			this.dateEditSBDate.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.dateEditSBDate.Properties.Appearance.Options.UseBackColor = true;
			this.dateEditSBDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.dateEditSBDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, false, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, false)});
			this.dateEditSBDate.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.dateEditSBDate.Properties.Mask.EditMask = "G";
			this.dateEditSBDate.Properties.Mask.UseMaskAsDisplayFormat = true;
			this.dateEditSBDate.Properties.ReadOnly = true;
			this.dateEditSBDate.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
			this.dateEditSBDate.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.dateEditSBDate.Size = new System.Drawing.Size(201, 22);
			this.dateEditSBDate.TabIndex = 57;
			// 
			// buttonDetails
			// 
			this.buttonDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDetails.ForeColor = System.Drawing.Color.Black;
			this.buttonDetails.Location = new System.Drawing.Point(353, 75);
			this.buttonDetails.Name = "buttonDetails";
			this.buttonDetails.Size = new System.Drawing.Size(72, 22);
			this.buttonDetails.TabIndex = 50;
			this.buttonDetails.Text = "buttonDetails";
			// 
			// lblSBDate
			// 
			this.lblSBDate.AutoSize = true;
			this.lblSBDate.ForeColor = System.Drawing.Color.Black;
			this.lblSBDate.Location = new System.Drawing.Point(224, 137);
			this.lblSBDate.Name = "lblSBDate";
			this.lblSBDate.Size = new System.Drawing.Size(54, 13);
			this.lblSBDate.TabIndex = 56;
			this.lblSBDate.Text = "lblSBDate";
			// 
			// listEDSResult
			// 
			this.listEDSResult.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
			this.listEDSResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.listEDSResult.BackColor = System.Drawing.SystemColors.Control;
			this.listEDSResult.FullRowSelect = true;
			this.listEDSResult.GridLines = true;
			this.listEDSResult.HideSelection = false;
			this.listEDSResult.LabelWrap = false;
			this.listEDSResult.Location = new System.Drawing.Point(152, 19);
			this.listEDSResult.Name = "listEDSResult";
			this.listEDSResult.Scrollable = false;
			this.listEDSResult.Size = new System.Drawing.Size(273, 24);
			this.listEDSResult.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listEDSResult.TabIndex = 59;
			this.listEDSResult.UseCompatibleStateImageBehavior = false;
			this.listEDSResult.View = System.Windows.Forms.View.SmallIcon;
			// 
			// lblKeyID
			// 
			this.lblKeyID.AutoSize = true;
			this.lblKeyID.ForeColor = System.Drawing.Color.Black;
			this.lblKeyID.Location = new System.Drawing.Point(8, 106);
			this.lblKeyID.Name = "lblKeyID";
			this.lblKeyID.Size = new System.Drawing.Size(46, 13);
			this.lblKeyID.TabIndex = 49;
			this.lblKeyID.Text = "lblKeyID";
			// 
			// lblUser
			// 
			this.lblUser.AutoSize = true;
			this.lblUser.ForeColor = System.Drawing.Color.Black;
			this.lblUser.Location = new System.Drawing.Point(8, 77);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(39, 13);
			this.lblUser.TabIndex = 48;
			this.lblUser.Text = "lblUser";
			// 
			// lblSBKey
			// 
			this.lblSBKey.AutoSize = true;
			this.lblSBKey.ForeColor = System.Drawing.Color.Black;
			this.lblSBKey.Location = new System.Drawing.Point(8, 137);
			this.lblSBKey.Name = "lblSBKey";
			this.lblSBKey.Size = new System.Drawing.Size(49, 13);
			this.lblSBKey.TabIndex = 54;
			this.lblSBKey.Text = "lblSBKey";
			// 
			// lblOperDate
			// 
			this.lblOperDate.AutoSize = true;
			this.lblOperDate.ForeColor = System.Drawing.Color.Black;
			this.lblOperDate.Location = new System.Drawing.Point(8, 48);
			this.lblOperDate.Name = "lblOperDate";
			this.lblOperDate.Size = new System.Drawing.Size(63, 13);
			this.lblOperDate.TabIndex = 47;
			this.lblOperDate.Text = "lblOperDate";
			// 
			// txtSBKey
			// 
			this.txtSBKey.BackColor = System.Drawing.SystemColors.Control;
			this.txtSBKey.Location = new System.Drawing.Point(8, 155);
			this.txtSBKey.Name = "txtSBKey";
			this.txtSBKey.ReadOnly = true;
			this.txtSBKey.Size = new System.Drawing.Size(200, 20);
			this.txtSBKey.TabIndex = 55;
			// 
			// lblEDSResult
			// 
			this.lblEDSResult.AutoSize = true;
			this.lblEDSResult.Location = new System.Drawing.Point(8, 8);
			this.lblEDSResult.Name = "lblEDSResult";
			this.lblEDSResult.Size = new System.Drawing.Size(69, 13);
			this.lblEDSResult.TabIndex = 36;
			this.lblEDSResult.Text = "lblEDSResult";
			// 
			// txtOperation
			// 
			this.txtOperation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtOperation.BackColor = System.Drawing.SystemColors.Control;
			this.txtOperation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtOperation.Location = new System.Drawing.Point(160, 56);
			this.txtOperation.Name = "txtOperation";
			this.txtOperation.ReadOnly = true;
			this.txtOperation.Size = new System.Drawing.Size(273, 13);
			this.txtOperation.TabIndex = 37;
			// 
			// lblLinkedEDS
			// 
			this.lblLinkedEDS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblLinkedEDS.Location = new System.Drawing.Point(8, 295);
			this.lblLinkedEDS.Name = "lblLinkedEDS";
			this.lblLinkedEDS.Size = new System.Drawing.Size(428, 18);
			this.lblLinkedEDS.TabIndex = 34;
			this.lblLinkedEDS.Text = "lblLinkedEDS";
			// 
			// lblOperation
			// 
			this.lblOperation.AutoSize = true;
			this.lblOperation.Location = new System.Drawing.Point(8, 55);
			this.lblOperation.Name = "lblOperation";
			this.lblOperation.Size = new System.Drawing.Size(63, 13);
			this.lblOperation.TabIndex = 30;
			this.lblOperation.Text = "lblOperation";
			// 
			// EDSOperResult
			// 
			this.Controls.Add(this.pnlTop);
			this.Name = "EDSOperResult";
			this.Size = new System.Drawing.Size(444, 541);
			this.Controls.SetChildIndex(this.pnlTop, 0);
			this.pnlTop.ResumeLayout(false);
			this.pnlTop.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.memEditDetails.Properties)).EndInit();
			this.groupBoxEDSResult.ResumeLayout(false);
			this.groupBoxEDSResult.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dateEditOperDate.Properties.VistaTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditOperDate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditSBDate.Properties.VistaTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateEditSBDate.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Bar manager

		/// <summary>
		/// The base call runs first because Manager is read right after it. Both bar items are
		/// looked up under PetitionerID. ContextView_ItemClick depends on this method having run,
		/// since that is where the handler is attached.
		/// </summary>
		public override void InitializeBars(IBarManagerSafe manager)
		{
			base.InitializeBars(manager);
			this.ContextView = this.Manager.GetBarItem(PetitionerID, EDSOperResult.ViewContext);
			
			this.PopupMenuLinked = this.Manager.GetBarPopupMenu(PetitionerID, EDSOperResult.LinkedPopupMenu);
			
			ContextView.ItemClick += this.ContextView_ItemClick;
			this.Manager.SetBarPopupMenuToGrid(gridLinkedObjects, PopupMenuLinked);
		}

		#endregion		

		/// <summary>
		/// Precondition: DisplayedObject must be an Operation that also implements
		/// IObjectListContainer, because both casts use "as" and the results are used without a
		/// null check. The left list (listEDSResult) reports only the operation's own signature.
		/// The top list (listViewResult) reports the combined result, which also includes the child
		/// signatures.
		/// </summary>
		protected override void DisplayData()
		{
            // Always sets the "<< " prefix, whatever the memo's current visibility.
            this.btnDetails.Text = "<< " + TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblDetails", btnDetails.Text);
			
			BusinessObjects.Operation opr = this.DisplayedObject as BusinessObjects.Operation;
			txtOperation.Text = opr.Attributes.GetString("Name");
			txtUser.Text = opr.Attributes.GetString("PhysicalUser");
			txtExecDate.Text = opr.Attributes.GetString("SignDateTime");
			dateEditOperDate.EditValue = opr.Attributes.GetDateTime("StartDateTime");
            this.txtDocumentName.Text = opr.Attributes.GetString("DocName");			
			
			// SignInfo is disposed as soon as its three values are copied into controls. When it
			// is null, the key, timestamp and user fields are cleared.
			using (SignInfo sign = opr.GetSignatureInfo())
			{
				if (sign != null)
				{	
					txtKey.Text = sign.KeyID;
					dateEditSBDate.EditValue = sign.Timestamp;
					txtSBKey.Text = sign.UserSID;
				}
				else
				{
					txtKey.Text = string.Empty;
					dateEditSBDate.EditValue = null;
					txtSBKey.Text = string.Empty;
				}
			}


			//проверка эцп
			listEDSResult.BeginUpdate();

			// Both lists are cleared and then get exactly one item on every path through the code
			// below. PrintEDS reads Items[0] from each of them.
			listEDSResult.Clear();
			
			listViewResult.BeginUpdate();
	
			listViewResult.Clear();
			
			
			// When the security context is disabled, no signature check runs at all. Both lists
			// show the same SS_RES_ERROR text with the not-checked icon, and the memo explains
			// why.
			if (SecurityContext.Current.Enabled)
			{
				//проверяем операцию
				SignCheckResult result = SignCheckResult.Success;
				SignCheckResult resultCertificate; 
				//по умолчанию нет ошибок
				string resError = null;
				
				// A SecurityClientException becomes OtherError, and its error code string is used
				// as the resource key for the details text in the OtherError branch below. Any
				// other exception leaves this method before EndUpdate is called on either list.
				try
				{					
					// Any result other than Success from this call makes the combined result fail,
					// even when the child signatures pass.
					resultCertificate = opr.CheckSignature();								
				}
				catch (SecurityClientException e)
				{
					resultCertificate = SignCheckResult.OtherError;
					resError = e.ErrorCode.ToString();
				}
				
				// The overall result starts as Success and only ever moves to OtherError, so it
				// stays Success only when both the operation's own signature and the child
				// signatures check as Success.
				if (resultCertificate != SignCheckResult.Success)
				{
					result = SignCheckResult.OtherError;
				}
				
				string res;
				
				// Picks the text and icon for the left list from the operation's own check. For
				// example, SignInvalid shows SSWrongSignature with IncorrectIco. The memo text is
				// set only in the OtherError and default branches, so for the other outcomes it
				// keeps whatever text it had before.
				switch (resultCertificate)
				{
						case SignCheckResult.Success:
								res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSOk");
								listEDSResult.Items.Add(res, ImageManager.Instance["FormsGroup", "CorrectIco"]);
								
								break;
						case SignCheckResult.SignInvalid:
								res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSignature");
								listEDSResult.Items.Add(res, ImageManager.Instance["FormsGroup", "IncorrectIco"]);
								
								break;
						case SignCheckResult.NoSign:
								res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "txtNoSignature");
								listEDSResult.Items.Add(res, ImageManager.Instance["FormsGroup", "NotCheckedIco"]);
								
								break;
						case SignCheckResult.NotSignedByServer:
								res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "txtNotSignedByServer");
								listEDSResult.Items.Add(res, ImageManager.Instance["FormsGroup", "NotCertifiedIco"]);
								
								break;
						// resError is set only by the catch above. If CheckSignature itself
						// returns OtherError, the details lookup runs with a null key.
						case SignCheckResult.OtherError:
								res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT");
								listEDSResult.Items.Add(res, ImageManager.Instance["FormsGroup", "CheckErrorIco"]);
								memEditDetails.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", resError);				
								break;
			    		default:			    	
								res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT");
								listEDSResult.Items.Add(res, ImageManager.Instance["FormsGroup", "CheckErrorIco"]);
								memEditDetails.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT");
								break;
				}	
										
				//проверяем вложенные связанные с операцией ЭЦП
				SignCheckResult resultC = opr.CheckChildSignatures();
				
				// Worked case: the operation check returns Success but the child check returns
				// NoSign. The left list then shows SSOk, while result becomes OtherError, so the
				// top list shows SS_RES_DEFAULT with CheckErrorIco.
				if (resultC != SignCheckResult.Success)
				{
					result = SignCheckResult.OtherError;
				}
				
				if (result == SignCheckResult.Success)
				{
					res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_OK", "SS_RES_OK");
					listViewResult.Items.Add(res, ImageManager.Instance["FormsGroup", "CorrectIco"]);
				}
				else
				{
					res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT", "SS_RES_DEFAULT");
					listViewResult.Items.Add(res, ImageManager.Instance["FormsGroup", "CheckErrorIco"]);
				}
			}
			else
			{
				// This one string is added to both lists.
				string res = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_ERROR");

				listEDSResult.Items.Add(res, ImageManager.Instance["FormsGroup", "NotCheckedIco"]);
				listViewResult.Items.Add(res, ImageManager.Instance["FormsGroup", "NotCheckedIco"]);
				memEditDetails.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_SECURITYSYSTEM_DISABLED");
			}
			
			// The lists are ended in the same order they were begun. Until EndUpdate runs, neither
			// list repaints.
			listEDSResult.EndUpdate();
			listViewResult.EndUpdate();
			
			// Binds the linked grid to the displayed object's "OBJECTESIGNS" list.
			// ContextView_ItemClick later reads rows from this grid. The base DisplayData call
			// comes last, after every control has been filled.
			this.gridLinkedObjects.DisplayedObject = (this.DisplayedObject as IObjectListContainer)["OBJECTESIGNS"];
			
			base.DisplayData();
		}
		
		/// <summary>
		/// Toggles the memo and rebuilds the button text: "&lt;&lt; " while the memo is visible,
		/// "&gt;&gt; " while it is hidden.
		/// </summary>
		private void btnDetails_Click(object sender, System.EventArgs e)
		{
			memEditDetails.Visible = !memEditDetails.Visible;
            this.btnDetails.Text = (memEditDetails.Visible ? "<< " : ">> ") + TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblDetails", btnDetails.Text);
		}

        /// <summary>
        /// Does nothing unless an Operation is displayed. If Word cannot be started, it shows the
        /// "errWord" message and returns without creating a document.
        /// </summary>
        public void PrintEDS()
        {
            if (!(DisplayedObject is Operation))
            {
                return;
            }

            MSWord.Application wordApp = null;

            try
            {
				wordApp = new MSWord.Application();
            }
            catch
            {
                ResourceMessageBox.ShowError(this, "errWord");
                return;
            }

            // Word stays hidden while the document is being built and is shown only at the end.
            wordApp.Visible = false;

            // Type.Missing fills the optional COM arguments of Documents.Add.
            object opt = Type.Missing;
            MSWord.Document doc = wordApp.Documents.Add(ref opt, ref opt, ref opt, ref opt);

            //Паграфы
            MSWord.Paragraphs paragraphs = doc.Paragraphs;
            
			//Заголовок
			MSWord.Paragraph firstParagraph = paragraphs[1];
            firstParagraph.Range.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSResultOper, string.Empty);
            firstParagraph.Range.Font.Size = 16;
            firstParagraph.Range.Font.Name = "Arial";
            firstParagraph.Range.Font.Italic = 1;
            firstParagraph.Range.Font.Bold  = 0;
            firstParagraph.Alignment = MSWord.WdParagraphAlignment.wdAlignParagraphCenter;
            object missing = System.Reflection.Missing.Value;

            // The two empty paragraphs move the title off firstParagraph. The font changes below then apply
            // to what becomes the first table.
            doc.Paragraphs.Add(ref missing);
            doc.Paragraphs.Add(ref missing);

            // The first table takes its number, registration date and journal name from the
            // operation's "DOCUMENT" reference.
            IBusinessObject operationDocument = ((Operation)this.DisplayedObject).GetReference("DOCUMENT");

            IAttributeCollection docAttributes = operationDocument.Attributes;

            firstParagraph.Range.Font.Italic = 0;
            firstParagraph.Range.Font.Size = 11;
            firstParagraph.Range.Font.Name = "Arial";

            #region Свойства документа
            MSWord.Range paragraph0Range = firstParagraph.Range;
            object optDefaultTableBehavior = MSWord.WdDefaultTableBehavior.wdWord9TableBehavior;
            object optAutoFitBehavior = MSWord.WdAutoFitBehavior.wdAutoFitWindow;
            // The first table replaces firstParagraph's range. From here on, firstParagraph refers to whatever
            // paragraph now comes first in the document, not to the title.
            MSWord.Table tbl = doc.Tables.Add(paragraph0Range, 4, 2, ref optDefaultTableBehavior, ref optAutoFitBehavior);

            // The first table has four label and value rows: combined result, document number,
            // registration date, journal. The labels come from resources and the values from the
            // data.
            MSWord.Range fhRange = tbl.Cell(1, 1).Range;
            fhRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSResult, string.Empty);

            fhRange = tbl.Cell(1, 2).Range;
            fhRange.Bold = 0;
            // The combined result is the text of the top list's single item, as set by
            // DisplayData.
            fhRange.Text = listViewResult.Items[0].Text;

            fhRange = tbl.Cell(2, 1).Range;
            fhRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", DocNumber, string.Empty);

            fhRange = tbl.Cell(2, 2).Range;
            fhRange.Text = docAttributes.GetString("Number");


            fhRange = tbl.Cell(3, 1).Range;
            fhRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", RegDate, string.Empty);

            fhRange = tbl.Cell(3, 2).Range;
            fhRange.Text = docAttributes.GetString("RegistrationDate");
          
            fhRange = tbl.Cell(4, 1).Range;
            fhRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", DocJournal, string.Empty);

            fhRange = tbl.Cell(4, 2).Range;
            
            fhRange.Text = docAttributes.GetString("JournalName");

            doc.Paragraphs.Add(ref missing);
            doc.Paragraphs.Add(ref missing);

            // Moves the selection to the end of the document, so the next table is inserted after
            // the two empty paragraphs instead of over the first table.
            object what = MSWord.WdUnits.wdStory;
            object move = MSWord.WdMovementType.wdMove;
            wordApp.Selection.EndKey(ref what, ref move);
            #endregion

            #region Свойства ЭСП
       
            // The second table has five rows: operation name, signing date, user, key ID, and the
            // operation's own check result. Every value is copied from a control that DisplayData
            // filled.
            MSWord.Table fnTable = doc.Tables.Add(wordApp.Selection.Range, 5, 2, ref optDefaultTableBehavior, ref optAutoFitBehavior);

            MSWord.Range fnRange = fnTable.Cell(1, 1).Range;
            fnRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", DocOper, string.Empty);

            fnRange = fnTable.Cell(1, 2).Range;
            fnRange.Text = this.txtOperation.Text;

            fnRange = fnTable.Cell(2, 1).Range;
            fnRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", DocOperDate, string.Empty);

            fnRange = fnTable.Cell(2, 2).Range;
            // The value in this row is the SignDateTime attribute that DisplayData placed in
            // txtExecDate, not the StartDateTime shown in dateEditOperDate.
            fnRange.Text = this.txtExecDate.Text;

            fnRange = fnTable.Cell(3, 1).Range;
            fnRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSUser, string.Empty);

            fnRange = fnTable.Cell(3, 2).Range;
            fnRange.Text = this.txtUser.Text;

            fnRange = fnTable.Cell(4, 1).Range;
            fnRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSKeyID, string.Empty);

            fnRange = fnTable.Cell(4, 2).Range;
            fnRange.Text = this.txtKey.Text;

            fnRange = fnTable.Cell(5, 1).Range;
            fnRange.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", ResultOper, string.Empty);

            fnRange = fnTable.Cell(5, 2).Range;
            // This row takes the text of the left list's single item, so it shows only the
            // operation's own result, not the combined one.
            fnRange.Text = listEDSResult.Items[0].Text;

            doc.Paragraphs.Add(ref missing);
            doc.Paragraphs.Add(ref missing);

            what = MSWord.WdUnits.wdStory;
            move = MSWord.WdMovementType.wdMove;
            wordApp.Selection.EndKey(ref what, ref move);
            #endregion

            // By this point firstParagraph is again the first paragraph. Its text is replaced by the
            // "checked by" line, formatted with the current user's name, or an empty name when
            // there is no current user.
            firstParagraph.Range.Font.Size = 11;
            firstParagraph.Range.Font.Name = "Arial";
            firstParagraph.Range.Font.Bold = 1;
			
			// The CheckUser resource is used as a format string, and the current user's name is
			// its only argument.
			ICurrentUser user = ((IObjectManager)ObjectManager.Instance).CurrentUser;       	
			firstParagraph.Range.Text = string.Format(TalbeViaResourceManager.Instance.
                GetString("BusinessObjectsGroup", CheckUser, string.Empty),
                user == null ? "" : user.Name);           

            what = MSWord.WdUnits.wdStory;
            move = MSWord.WdMovementType.wdMove;
            // The cursor goes back to the top of the document before Word is made visible.
            wordApp.Selection.HomeKey(ref what, ref move);

            wordApp.Visible = true;

            // A minimized Word window is restored to normal before Activate brings it to the
            // front.
            if (wordApp.WindowState == MSWord.WdWindowState.wdWindowStateMinimize)
            {
                wordApp.WindowState = MSWord.WdWindowState.wdWindowStateNormal;
            }

            wordApp.Activate();
        }

        /// <summary>
        /// Opens details for the grid's focused row. The grid is the one bound to "OBJECTESIGNS" in
        /// DisplayData.
        /// </summary>
        private void ContextView_ItemClick(object sender, ItemClickEventArgs e)
        {
            BaseView.WindowManager.OpenOperInfo(this.gridLinkedObjects.Grid.GetDataRow(this.gridLinkedObjects.Grid.FocusedRowHandle), true);
        }
	}
}
