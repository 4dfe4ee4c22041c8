/*
 * Shows a document copy's properties on a property tab and lets the user edit only its comment.
 * DisplayData casts DisplayedObject to DocumentCopy and fills read-only fields: the name from the
 * original Document, a localized state, the part of CopyNumber before '/', nomenclature details
 * found by FolderID in a vocabulary table, dates and the ID. BeginEdit unlocks the comment memo
 * and EndEdit locks it again. HasChanges compares the memo with the object's Comments, and
 * ApplyChanges copies the memo back. ObjectChanged redraws the tab unless a display is already
 * running.
 */
namespace TalbeVia.SmartControls
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.XtraEditors;
	using DevExpress.XtraSpellChecker;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonConstants;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.GuiBase;
    using TalbeVia.GuiBase.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Repository;
    using System.Collections.Generic;
	
	public class DocCopyPropGeneralTab : ProcessorView
	{
		#region Constructor
		/// <summary>
		/// Builds the controls first, then clears DisplayedObject, so the tab starts with no object
		/// shown.
		/// </summary>
		public DocCopyPropGeneralTab()
		{
            log.Debug("Конструктор, вход");
			InitializeComponent();
			// Handle any other initialization after the call to InitializeComponent().
            DisplayedObject = null;
            log.Debug("Конструктор, выход"); 
		}
		#endregion
		#region Properties
        /// <summary>
        /// The tab always asks for every attribute, whichever object it shows.
        /// </summary>
        protected override string LoadMode
        {
            get {
                log.Debug("Свойство LoadMode, get");
                return "AllAttributes";
            }
        }
        /// <summary>
        /// A common instruction folder gets the "INSTRUCTIONFOLDER" schema with all groups plus
        /// SUBFOLDERS, CreateDateTime and Creator. Any other object gets all attribute groups.
        /// </summary>
        protected override LoadSchema LoadSchema
        {
            get
            {
                // The result depends on DisplayedObject at the moment the property is read, so a
                // different object can get a different schema.
                if (InstructionFolder.IsFolderOfClass(DisplayedObject, InstructionConstants.FolderClass.Common))
                return new LoadSchema("INSTRUCTIONFOLDER",
                    GroupAttributes.All, new[] { "SUBFOLDERS", "CreateDateTime", "Creator" });
                else
                return new LoadSchema(GroupAttributes.All);
            }
        }
        /// <summary>
        /// pnlHolder holds all the data controls and starts hidden (Visible = false in
        /// InitializeComponent); lblNoElements is a sibling of pnlHolder, not a child.
        /// </summary>
        protected override Control DataControl
        {
            get { return pnlHolder; }
        }
		#endregion

		/// <summary>
		/// Designer layout: every editor is created read-only. txtComment is the only one BeginEdit
		/// makes editable, and its MaxLength of 512 limits what can be typed there. lblNoElements
		/// is not declared in this class and is only resized here.
		/// </summary>
		private void InitializeComponent()
		{
            this.txtDocCopyReference = new DevExpress.XtraEditors.TextEdit();
            this.lblReferenceToOriginal = new System.Windows.Forms.Label();
            this.txtDocCopyState = new DevExpress.XtraEditors.TextEdit();
            this.lblState = new System.Windows.Forms.Label();
            this.lblTopSeparator = new System.Windows.Forms.Label();
            this.txtName = new DevExpress.XtraEditors.TextEdit();
            this.txtPage = new DevExpress.XtraEditors.TextEdit();
            this.txtDateCreate = new DevExpress.XtraEditors.TextEdit();
            this.lblDateCreate = new System.Windows.Forms.Label();
            this.lblJournalSepararor = new System.Windows.Forms.Label();
            this.lblDocCopyIssue = new System.Windows.Forms.Label();
            this.txtVolume = new DevExpress.XtraEditors.TextEdit();
            this.lblDocCopyVolume = new System.Windows.Forms.Label();
            this.txtIssue = new DevExpress.XtraEditors.TextEdit();
            this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
            this.txtIdetifier = new DevExpress.XtraEditors.TextEdit();
            this.lblIdentifier = new System.Windows.Forms.Label();
            this.lblIdentifierSeparator = new System.Windows.Forms.Label();
            this.lblCopyDestroySeparator = new System.Windows.Forms.Label();
            this.pnlCommonProps = new DevExpress.XtraEditors.PanelControl();
            this.groupDocCopyDestroy = new DevExpress.XtraEditors.GroupControl();
            this.lblDateDestroy = new System.Windows.Forms.Label();
            this.txtDateDestroy = new DevExpress.XtraEditors.TextEdit();
            this.groupDocCopyWriteOff = new DevExpress.XtraEditors.GroupControl();
            this.lblDateWriteOff = new System.Windows.Forms.Label();
            this.txtDateWriteOff = new DevExpress.XtraEditors.TextEdit();
            this.lblDocCopyDepartment = new System.Windows.Forms.Label();
            this.txtDepartment = new DevExpress.XtraEditors.TextEdit();
            this.lblDocCopyPage = new System.Windows.Forms.Label();
            this.lblDocCopyYear = new System.Windows.Forms.Label();
            this.txtYear = new DevExpress.XtraEditors.TextEdit();
            this.lblObjectType = new System.Windows.Forms.Label();
            this.imgType = new System.Windows.Forms.PictureBox();
            this.lblNumber = new System.Windows.Forms.Label();
            this.txtDocCopyNumber = new DevExpress.XtraEditors.TextEdit();
            this.lblContainsSeparator = new System.Windows.Forms.Label();
            this.pnlComment = new DevExpress.XtraEditors.PanelControl();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtComment = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocCopyReference.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocCopyState.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateCreate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVolume.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIssue.Properties)).BeginInit();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdetifier.Properties)).BeginInit();
            this.pnlCommonProps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupDocCopyDestroy)).BeginInit();
            this.groupDocCopyDestroy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateDestroy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupDocCopyWriteOff)).BeginInit();
            this.groupDocCopyWriteOff.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateWriteOff.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDepartment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtYear.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocCopyNumber.Properties)).BeginInit();
            this.pnlComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(479, 594);
            // 
            // txtDocCopyReference
            // 
            this.txtDocCopyReference.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDocCopyReference.Location = new System.Drawing.Point(129, 136);
            this.txtDocCopyReference.Name = "txtDocCopyReference";
            this.txtDocCopyReference.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDocCopyReference.Properties.ReadOnly = true;
            this.txtDocCopyReference.Size = new System.Drawing.Size(341, 18);
            this.txtDocCopyReference.TabIndex = 4;
            // 
            // lblReferenceToOriginal
            // 
            this.lblReferenceToOriginal.Location = new System.Drawing.Point(3, 138);
            this.lblReferenceToOriginal.Name = "lblReferenceToOriginal";
            this.lblReferenceToOriginal.Size = new System.Drawing.Size(120, 18);
            this.lblReferenceToOriginal.TabIndex = 19;
            this.lblReferenceToOriginal.Text = "lblReferenceToOriginal";
            // 
            // txtDocCopyState
            // 
            this.txtDocCopyState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDocCopyState.Location = new System.Drawing.Point(129, 85);
            this.txtDocCopyState.Name = "txtDocCopyState";
            this.txtDocCopyState.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDocCopyState.Properties.ReadOnly = true;
            this.txtDocCopyState.Size = new System.Drawing.Size(341, 18);
            this.txtDocCopyState.TabIndex = 2;
            this.txtDocCopyState.TabStop = false;
            // 
            // lblState
            // 
            this.lblState.Location = new System.Drawing.Point(3, 87);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(120, 18);
            this.lblState.TabIndex = 16;
            this.lblState.Text = "lblState";
            // 
            // lblTopSeparator
            // 
            this.lblTopSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTopSeparator.Enabled = false;
            this.lblTopSeparator.Location = new System.Drawing.Point(4, 76);
            this.lblTopSeparator.Name = "lblTopSeparator";
            this.lblTopSeparator.Size = new System.Drawing.Size(469, 2);
            this.lblTopSeparator.TabIndex = 15;
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(38, 22);
            this.txtName.Name = "txtName";
            this.txtName.Properties.ReadOnly = true;
            this.txtName.Size = new System.Drawing.Size(435, 20);
            this.txtName.TabIndex = 0;
            // 
            // txtPage
            // 
            this.txtPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPage.Location = new System.Drawing.Point(123, 106);
            this.txtPage.Name = "txtPage";
            this.txtPage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtPage.Properties.ReadOnly = true;
            this.txtPage.Size = new System.Drawing.Size(339, 18);
            this.txtPage.TabIndex = 8;
            this.txtPage.TabStop = false;
            // 
            // txtDateCreate
            // 
            this.txtDateCreate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDateCreate.Location = new System.Drawing.Point(129, 118);
            this.txtDateCreate.Name = "txtDateCreate";
            this.txtDateCreate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDateCreate.Properties.ReadOnly = true;
            this.txtDateCreate.Size = new System.Drawing.Size(341, 18);
            this.txtDateCreate.TabIndex = 3;
            this.txtDateCreate.TabStop = false;
            // 
            // lblDateCreate
            // 
            this.lblDateCreate.Location = new System.Drawing.Point(3, 120);
            this.lblDateCreate.Name = "lblDateCreate";
            this.lblDateCreate.Size = new System.Drawing.Size(120, 18);
            this.lblDateCreate.TabIndex = 17;
            this.lblDateCreate.Text = "lblDateCreate";
            // 
            // lblJournalSepararor
            // 
            this.lblJournalSepararor.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblJournalSepararor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblJournalSepararor.Enabled = false;
            this.lblJournalSepararor.Location = new System.Drawing.Point(4, 109);
            this.lblJournalSepararor.Name = "lblJournalSepararor";
            this.lblJournalSepararor.Size = new System.Drawing.Size(469, 2);
            this.lblJournalSepararor.TabIndex = 18;
            // 
            // lblDocCopyIssue
            // 
            this.lblDocCopyIssue.Location = new System.Drawing.Point(3, 56);
            this.lblDocCopyIssue.Name = "lblDocCopyIssue";
            this.lblDocCopyIssue.Size = new System.Drawing.Size(112, 18);
            this.lblDocCopyIssue.TabIndex = 21;
            this.lblDocCopyIssue.Text = "lblDocCopyIssue";
            // 
            // txtVolume
            // 
            this.txtVolume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtVolume.Location = new System.Drawing.Point(123, 80);
            this.txtVolume.Name = "txtVolume";
            this.txtVolume.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtVolume.Properties.ReadOnly = true;
            this.txtVolume.Size = new System.Drawing.Size(339, 18);
            this.txtVolume.TabIndex = 5;
            this.txtVolume.TabStop = false;
            // 
            // lblDocCopyVolume
            // 
            this.lblDocCopyVolume.Location = new System.Drawing.Point(3, 82);
            this.lblDocCopyVolume.Name = "lblDocCopyVolume";
            this.lblDocCopyVolume.Size = new System.Drawing.Size(112, 18);
            this.lblDocCopyVolume.TabIndex = 22;
            this.lblDocCopyVolume.Text = "lblDocCopyVolume";
            // 
            // txtIssue
            // 
            this.txtIssue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIssue.Location = new System.Drawing.Point(123, 54);
            this.txtIssue.Name = "txtIssue";
            this.txtIssue.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIssue.Properties.ReadOnly = true;
            this.txtIssue.Size = new System.Drawing.Size(339, 18);
            this.txtIssue.TabIndex = 6;
            this.txtIssue.TabStop = false;
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.txtIdetifier);
            this.pnlHolder.Controls.Add(this.lblIdentifier);
            this.pnlHolder.Controls.Add(this.lblIdentifierSeparator);
            this.pnlHolder.Controls.Add(this.lblCopyDestroySeparator);
            this.pnlHolder.Controls.Add(this.pnlCommonProps);
            this.pnlHolder.Controls.Add(this.pnlComment);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Margin = new System.Windows.Forms.Padding(0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(479, 594);
            this.pnlHolder.TabIndex = 0;
            this.pnlHolder.Visible = false;
            // 
            // txtIdetifier
            // 
            this.txtIdetifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIdetifier.Location = new System.Drawing.Point(129, 433);
            this.txtIdetifier.Name = "txtIdetifier";
            this.txtIdetifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdetifier.Properties.ReadOnly = true;
            this.txtIdetifier.Size = new System.Drawing.Size(344, 18);
            this.txtIdetifier.TabIndex = 44;
            this.txtIdetifier.TabStop = false;
            // 
            // lblIdentifier
            // 
            this.lblIdentifier.Location = new System.Drawing.Point(9, 435);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new System.Drawing.Size(112, 18);
            this.lblIdentifier.TabIndex = 43;
            this.lblIdentifier.Text = "lblIdentifier";
            // 
            // lblIdentifierSeparator
            // 
            this.lblIdentifierSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIdentifierSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIdentifierSeparator.Enabled = false;
            this.lblIdentifierSeparator.Location = new System.Drawing.Point(7, 463);
            this.lblIdentifierSeparator.Name = "lblIdentifierSeparator";
            this.lblIdentifierSeparator.Size = new System.Drawing.Size(469, 2);
            this.lblIdentifierSeparator.TabIndex = 42;
            // 
            // lblCopyDestroySeparator
            // 
            this.lblCopyDestroySeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCopyDestroySeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCopyDestroySeparator.Enabled = false;
            this.lblCopyDestroySeparator.Location = new System.Drawing.Point(7, 424);
            this.lblCopyDestroySeparator.Name = "lblCopyDestroySeparator";
            this.lblCopyDestroySeparator.Size = new System.Drawing.Size(469, 2);
            this.lblCopyDestroySeparator.TabIndex = 41;
            // 
            // pnlCommonProps
            // 
            this.pnlCommonProps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlCommonProps.Controls.Add(this.groupDocCopyDestroy);
            this.pnlCommonProps.Controls.Add(this.groupDocCopyWriteOff);
            this.pnlCommonProps.Controls.Add(this.txtDocCopyReference);
            this.pnlCommonProps.Controls.Add(this.lblReferenceToOriginal);
            this.pnlCommonProps.Controls.Add(this.txtDocCopyState);
            this.pnlCommonProps.Controls.Add(this.lblObjectType);
            this.pnlCommonProps.Controls.Add(this.lblState);
            this.pnlCommonProps.Controls.Add(this.imgType);
            this.pnlCommonProps.Controls.Add(this.lblTopSeparator);
            this.pnlCommonProps.Controls.Add(this.lblNumber);
            this.pnlCommonProps.Controls.Add(this.txtName);
            this.pnlCommonProps.Controls.Add(this.txtDocCopyNumber);
            this.pnlCommonProps.Controls.Add(this.lblContainsSeparator);
            this.pnlCommonProps.Controls.Add(this.txtDateCreate);
            this.pnlCommonProps.Controls.Add(this.lblDateCreate);
            this.pnlCommonProps.Controls.Add(this.lblJournalSepararor);
            this.pnlCommonProps.Location = new System.Drawing.Point(3, 3);
            this.pnlCommonProps.Name = "pnlCommonProps";
            this.pnlCommonProps.Size = new System.Drawing.Size(476, 418);
            this.pnlCommonProps.TabIndex = 40;
            // 
            // groupDocCopyDestroy
            // 
            this.groupDocCopyDestroy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupDocCopyDestroy.Controls.Add(this.lblDateDestroy);
            this.groupDocCopyDestroy.Controls.Add(this.txtDateDestroy);
            this.groupDocCopyDestroy.Location = new System.Drawing.Point(3, 355);
            this.groupDocCopyDestroy.Name = "groupDocCopyDestroy";
            this.groupDocCopyDestroy.Size = new System.Drawing.Size(467, 57);
            this.groupDocCopyDestroy.TabIndex = 36;
            this.groupDocCopyDestroy.Text = "groupDocCopyDestroy";
            // 
            // lblDateDestroy
            // 
            this.lblDateDestroy.Location = new System.Drawing.Point(3, 30);
            this.lblDateDestroy.Name = "lblDateDestroy";
            this.lblDateDestroy.Size = new System.Drawing.Size(112, 18);
            this.lblDateDestroy.TabIndex = 35;
            this.lblDateDestroy.Text = "lblDateDestroy";
            // 
            // txtDateDestroy
            // 
            this.txtDateDestroy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDateDestroy.Location = new System.Drawing.Point(123, 28);
            this.txtDateDestroy.Name = "txtDateDestroy";
            this.txtDateDestroy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDateDestroy.Properties.ReadOnly = true;
            this.txtDateDestroy.Size = new System.Drawing.Size(339, 18);
            this.txtDateDestroy.TabIndex = 11;
            this.txtDateDestroy.TabStop = false;
            // 
            // groupDocCopyWriteOff
            // 
            this.groupDocCopyWriteOff.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupDocCopyWriteOff.Controls.Add(this.lblDateWriteOff);
            this.groupDocCopyWriteOff.Controls.Add(this.txtDateWriteOff);
            this.groupDocCopyWriteOff.Controls.Add(this.lblDocCopyDepartment);
            this.groupDocCopyWriteOff.Controls.Add(this.txtDepartment);
            this.groupDocCopyWriteOff.Controls.Add(this.lblDocCopyIssue);
            this.groupDocCopyWriteOff.Controls.Add(this.lblDocCopyVolume);
            this.groupDocCopyWriteOff.Controls.Add(this.lblDocCopyPage);
            this.groupDocCopyWriteOff.Controls.Add(this.lblDocCopyYear);
            this.groupDocCopyWriteOff.Controls.Add(this.txtIssue);
            this.groupDocCopyWriteOff.Controls.Add(this.txtPage);
            this.groupDocCopyWriteOff.Controls.Add(this.txtYear);
            this.groupDocCopyWriteOff.Controls.Add(this.txtVolume);
            this.groupDocCopyWriteOff.Location = new System.Drawing.Point(3, 165);
            this.groupDocCopyWriteOff.Name = "groupDocCopyWriteOff";
            this.groupDocCopyWriteOff.Size = new System.Drawing.Size(467, 185);
            this.groupDocCopyWriteOff.TabIndex = 35;
            this.groupDocCopyWriteOff.Text = "groupDocCopyWriteOff";
            // 
            // lblDateWriteOff
            // 
            this.lblDateWriteOff.Location = new System.Drawing.Point(3, 30);
            this.lblDateWriteOff.Name = "lblDateWriteOff";
            this.lblDateWriteOff.Size = new System.Drawing.Size(112, 18);
            this.lblDateWriteOff.TabIndex = 35;
            this.lblDateWriteOff.Text = "lblDateWriteOff";
            // 
            // txtDateWriteOff
            // 
            this.txtDateWriteOff.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDateWriteOff.Location = new System.Drawing.Point(123, 28);
            this.txtDateWriteOff.Name = "txtDateWriteOff";
            this.txtDateWriteOff.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDateWriteOff.Properties.ReadOnly = true;
            this.txtDateWriteOff.Size = new System.Drawing.Size(339, 18);
            this.txtDateWriteOff.TabIndex = 34;
            // 
            // lblDocCopyDepartment
            // 
            this.lblDocCopyDepartment.Location = new System.Drawing.Point(3, 134);
            this.lblDocCopyDepartment.Name = "lblDocCopyDepartment";
            this.lblDocCopyDepartment.Size = new System.Drawing.Size(120, 18);
            this.lblDocCopyDepartment.TabIndex = 33;
            this.lblDocCopyDepartment.Text = "lblDocCopyDepartment";
            // 
            // txtDepartment
            // 
            this.txtDepartment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDepartment.Location = new System.Drawing.Point(123, 132);
            this.txtDepartment.Name = "txtDepartment";
            this.txtDepartment.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDepartment.Properties.ReadOnly = true;
            this.txtDepartment.Size = new System.Drawing.Size(339, 18);
            this.txtDepartment.TabIndex = 9;
            this.txtDepartment.TabStop = false;
            // 
            // lblDocCopyPage
            // 
            this.lblDocCopyPage.Location = new System.Drawing.Point(3, 108);
            this.lblDocCopyPage.Name = "lblDocCopyPage";
            this.lblDocCopyPage.Size = new System.Drawing.Size(112, 18);
            this.lblDocCopyPage.TabIndex = 24;
            this.lblDocCopyPage.Text = "lblDocCopyPage";
            // 
            // lblDocCopyYear
            // 
            this.lblDocCopyYear.Location = new System.Drawing.Point(3, 160);
            this.lblDocCopyYear.Name = "lblDocCopyYear";
            this.lblDocCopyYear.Size = new System.Drawing.Size(112, 18);
            this.lblDocCopyYear.TabIndex = 27;
            this.lblDocCopyYear.Text = "lblDocCopyYear";
            // 
            // txtYear
            // 
            this.txtYear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtYear.Location = new System.Drawing.Point(123, 158);
            this.txtYear.Name = "txtYear";
            this.txtYear.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtYear.Properties.ReadOnly = true;
            this.txtYear.Size = new System.Drawing.Size(339, 18);
            this.txtYear.TabIndex = 10;
            this.txtYear.TabStop = false;
            // 
            // lblObjectType
            // 
            this.lblObjectType.AutoSize = true;
            this.lblObjectType.Location = new System.Drawing.Point(38, 6);
            this.lblObjectType.Name = "lblObjectType";
            this.lblObjectType.Size = new System.Drawing.Size(72, 13);
            this.lblObjectType.TabIndex = 13;
            this.lblObjectType.Text = "lblObjectType";
            // 
            // imgType
            // 
            this.imgType.Location = new System.Drawing.Point(2, 8);
            this.imgType.Name = "imgType";
            this.imgType.Size = new System.Drawing.Size(32, 32);
            this.imgType.TabIndex = 20;
            this.imgType.TabStop = false;
            // 
            // lblNumber
            // 
            this.lblNumber.Location = new System.Drawing.Point(3, 55);
            this.lblNumber.Name = "lblNumber";
            this.lblNumber.Size = new System.Drawing.Size(120, 18);
            this.lblNumber.TabIndex = 14;
            this.lblNumber.Text = "lblNumber";
            this.lblNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtDocCopyNumber
            // 
            this.txtDocCopyNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDocCopyNumber.Location = new System.Drawing.Point(129, 53);
            this.txtDocCopyNumber.Name = "txtDocCopyNumber";
            this.txtDocCopyNumber.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDocCopyNumber.Properties.ReadOnly = true;
            this.txtDocCopyNumber.Size = new System.Drawing.Size(341, 18);
            this.txtDocCopyNumber.TabIndex = 1;
            this.txtDocCopyNumber.TabStop = false;
            // 
            // lblContainsSeparator
            // 
            this.lblContainsSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblContainsSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblContainsSeparator.Enabled = false;
            this.lblContainsSeparator.Location = new System.Drawing.Point(4, 159);
            this.lblContainsSeparator.Name = "lblContainsSeparator";
            this.lblContainsSeparator.Size = new System.Drawing.Size(469, 2);
            this.lblContainsSeparator.TabIndex = 20;
            // 
            // pnlComment
            // 
            this.pnlComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlComment.Controls.Add(this.lblComment);
            this.pnlComment.Controls.Add(this.txtComment);
            this.pnlComment.Location = new System.Drawing.Point(3, 468);
            this.pnlComment.Margin = new System.Windows.Forms.Padding(0);
            this.pnlComment.Name = "pnlComment";
            this.pnlComment.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlComment.Size = new System.Drawing.Size(476, 126);
            this.pnlComment.TabIndex = 38;
            // 
            // lblComment
            // 
            this.lblComment.Location = new System.Drawing.Point(3, 3);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(120, 18);
            this.lblComment.TabIndex = 0;
            this.lblComment.Text = "lblComment";
            // 
            // txtComment
            // 
            this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComment.Location = new System.Drawing.Point(3, 24);
            this.txtComment.Margin = new System.Windows.Forms.Padding(0);
            this.txtComment.Name = "txtComment";
            this.txtComment.Properties.MaxLength = 512;
            this.txtComment.Properties.ReadOnly = true;
            this.txtComment.Size = new System.Drawing.Size(467, 92);
            this.txtComment.TabIndex = 1;
            // 
            // DocCopyPropGeneralTab
            // 
            this.AutoSize = true;
            this.Controls.Add(this.pnlHolder);
            this.Name = "DocCopyPropGeneralTab";
            this.Size = new System.Drawing.Size(479, 594);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtDocCopyReference.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocCopyState.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDateCreate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVolume.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtIssue.Properties)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtIdetifier.Properties)).EndInit();
            this.pnlCommonProps.ResumeLayout(false);
            this.pnlCommonProps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupDocCopyDestroy)).EndInit();
            this.groupDocCopyDestroy.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtDateDestroy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupDocCopyWriteOff)).EndInit();
            this.groupDocCopyWriteOff.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtDateWriteOff.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDepartment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtYear.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocCopyNumber.Properties)).EndInit();
            this.pnlComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
            this.ResumeLayout(false);

		}

		#region Fields
		private DevExpress.XtraEditors.TextEdit txtDocCopyReference;
		private System.Windows.Forms.Label lblReferenceToOriginal;
		private DevExpress.XtraEditors.TextEdit txtDocCopyState;
		private System.Windows.Forms.Label lblState;
		private System.Windows.Forms.Label lblTopSeparator;
		private DevExpress.XtraEditors.TextEdit txtName;
		private DevExpress.XtraEditors.TextEdit txtPage;
		private DevExpress.XtraEditors.TextEdit txtDateCreate;
		private System.Windows.Forms.Label lblDateCreate;
		private System.Windows.Forms.Label lblJournalSepararor;
		private System.Windows.Forms.Label lblDocCopyIssue;
		private DevExpress.XtraEditors.TextEdit txtVolume;
		private System.Windows.Forms.Label lblDocCopyVolume;
		private DevExpress.XtraEditors.TextEdit txtIssue;
		private DevExpress.XtraEditors.PanelControl pnlHolder;
		private System.Windows.Forms.Label lblDocCopyPage;
		private DevExpress.XtraEditors.TextEdit txtDepartment;
		private DevExpress.XtraEditors.TextEdit txtYear;
		private System.Windows.Forms.Label lblDocCopyYear;
		private System.Windows.Forms.Label lblNumber;
		private DevExpress.XtraEditors.TextEdit txtDocCopyNumber;
		private System.Windows.Forms.Label lblContainsSeparator;
		private System.Windows.Forms.PictureBox imgType;
		private System.Windows.Forms.Label lblObjectType;
		private System.Windows.Forms.Label lblComment;
		private DevExpress.XtraEditors.MemoEdit txtComment;
		private DevExpress.XtraEditors.TextEdit txtDateDestroy;
		private System.Windows.Forms.Label lblDateDestroy;
		private DevExpress.XtraEditors.PanelControl pnlComment;
		private DevExpress.XtraEditors.PanelControl pnlCommonProps;
		private System.Windows.Forms.Label lblDocCopyDepartment;
		private DevExpress.XtraEditors.GroupControl groupDocCopyWriteOff;
		private DevExpress.XtraEditors.TextEdit txtDateWriteOff;
		private DevExpress.XtraEditors.GroupControl groupDocCopyDestroy;
        private System.Windows.Forms.Label lblDateWriteOff;
        private TextEdit txtIdetifier;
        private System.Windows.Forms.Label lblIdentifier;
        private System.Windows.Forms.Label lblIdentifierSeparator;
        private System.Windows.Forms.Label lblCopyDestroySeparator;
        /// <summary>
        /// One logger is shared by all instances and is named after the declaring type.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // The base is disposed first, and then DisplayedObject is cleared on explicit disposal
            // only.
            base.Dispose( disposing );
            if (disposing)
            {
                log.Debug("Dispose");
                DisplayedObject = null;
                log.Debug("Dispose, return");
			}
		}

        #region Переопределенные методы

        protected override void DisplayData()
        {
            log.Debug("Метод DisplayData, вход");
            var doc = DisplayedObject as DocumentCopy;
            // Any object that is not a DocumentCopy, including null, leaves every control
            // unchanged and skips the exit log line.
            if (doc == null)
            {
                return;
            }
            else 
            {
                lblObjectType.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",
                                                                               "DocumentCopy");
                imgType.Image = TalbeViaResourceManager.Instance.GetImage("FormsGroup", "icon_doc_copy", new Size(32 ,32));
                // The original document is loaded with only the Common attribute group, because
                // only its Name is read.
                Document originalDoc = Document.GetInstance(doc.DocumentID, GroupAttributes.Common);
                txtName.Text = originalDoc.Attributes.GetString("Name");
                txtDocCopyNumber.Text = doc.Number.ToString();
                string docCopyStateName = string.Empty;
                // A state outside these five cases leaves the state field empty.
                switch (doc.DocCopyState)
                {
                    case DocumentCopy.DocCopyStates.CREATED: docCopyStateName = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup","DocCopyCreated");
                        break;
                    case DocumentCopy.DocCopyStates.MOVED: docCopyStateName = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup","DocCopyMoved");
                        break;
                    case DocumentCopy.DocCopyStates.WRITEDOFF: docCopyStateName = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup","DocCopyWritedOff");
                        break;
                    case DocumentCopy.DocCopyStates.DESTROYED: docCopyStateName = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup","DocCopyDestroyed");
                        break;
                    case DocumentCopy.DocCopyStates.RETURNED: docCopyStateName = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "DocCopyReturned");
                        break;
                }
                txtDocCopyState.Text = docCopyStateName;
                txtDateCreate.Text = doc.DateCreate.ToShortDateString();
                string[] arry;
                // For a CopyNumber such as "12/3", the reference shows "12"; without a slash, the
                // reference field keeps whatever text it already had.
                if (doc.CopyNumber.Contains("/"))
                {
                    arry = doc.CopyNumber.Split('/');
                    txtDocCopyReference.Text = arry[0];
                }
                // DateTime.MinValue marks a missing date, and in that case the write-off field is
                // not touched.
                if (doc.DateWriteOff != DateTime.MinValue)
                {
                    txtDateWriteOff.Text = doc.DateWriteOff.ToShortDateString();
                }
                // A missing or empty FolderID skips the whole nomenclature block.
                if (doc.Attributes["FolderID"] != null && !String.IsNullOrEmpty(doc.Attributes["FolderID"].ToString()))
                {

                    long id = doc.Attributes.GetLong("FolderID");
                    // The NOMENCLATURES vocabulary is searched for rows whose ID equals the folder
                    // ID; only the first match is used.
                    DataRow[] rows = DataSetUtils.SelectEqual(
                        VocabulariesLists.Instance["NOMENCLATURES"]._GetContent(), "ID", id);
                    // With no matching row, Volume and Pages also stay unfilled, even though they
                    // come from the copy itself.
                    if (rows.Length != 0)
                    {
                        txtIssue.Text = rows[0]["NomenclatureName"].ToString();
                        txtVolume.Text = doc.Attributes.GetString("Volume");
                        txtPage.Text = doc.Attributes.GetString("Pages");
                        txtDepartment.Text = rows[0]["DepartmentName"].ToString();
                        txtYear.Text = rows[0]["Year"].ToString();
                    }
                    
                }
                // Same MinValue convention as the write-off date: no destroy date means the field
                // is left as it was.
                if (doc.DateDestroy != DateTime.MinValue)
                {
                    txtDateDestroy.Text = doc.DateDestroy.ToShortDateString();
                }
                txtIdetifier.Text = doc.ID.ToString();
                txtComment.Text = doc.Comments;
                // Base display logic runs only after all fields are filled.
                base.DisplayData();
                //инициализируем spellchecker
                SpellCheckerHelper.Instance.RegisterType(typeof(MemoEdit), SpellCheckerHelper.SpellCheckerControlType.MemoEdit);
                // Spell checking is set up for the comment memo on each display. The returned
                // checkers go into ToDispose so they are released with the tab.
                spellCheckers = SpellCheckerHelper.Instance.InitSpellCheckingForControls(
                    new List<Control> {txtComment});
                if (spellCheckers != null && spellCheckers.Count > 0)
                {
                    spellCheckers.ForEach(p => ToDispose.Add(p));
                }
            }
            log.Debug("Метод DisplayData, выход");
        }

        protected override void ObjectChanged(IList<IDataMember> members)
        {
            base.ObjectChanged(members);
            // While a display is in progress, the change is not redrawn again, which avoids
            // recursive DisplayData calls.
            if (!IsDisplaying)
            {
                DisplayData();
            }
        }
        /// <summary>
        /// Переводит вкладку в состояние Edit
        /// </summary>
        public override void BeginEdit()
        {
            // Only the comment becomes editable. The first spell checker, if any, checks the memo
            // right away.
            txtComment.Properties.ReadOnly = false;
            if (spellCheckers != null && spellCheckers.Count > 0)
            {
                spellCheckers[0].Check(txtComment);
            }
        }
        /// <summary>
        /// Переводит вкладку из состояния Edit
        /// </summary>
        public override void EndEdit()
        {
            // Locks the memo again; the typed text stays until the next display or ApplyChanges.
            txtComment.Properties.ReadOnly = true;
        }

        public override bool ValidateControl()
        {
            // No checks are made; the memo's MaxLength is the only limit on input.
            return true;
        }
        public override bool HasChanges()
        {
            var doc = DisplayedObject as DocumentCopy;
            if (doc == null)
            {
                // With no DocumentCopy shown, there is nothing to compare, so there are no
                // changes.
                return false;
            }
            // A plain string comparison: any difference in the comment text, even whitespace,
            // counts as a change.
            bool hasChanges = doc.Comments != txtComment.Text;
            return hasChanges;
        }

        /// <summary>
        /// Сохранение данных, введенных во вкладке.
        /// </summary>
        public override void ApplyChanges()
        {
            var doc = DisplayedObject as DocumentCopy;
            if (doc == null)
            {
                return ;
            }
            // Only the in-memory object is updated; saving it is left to the caller.
            doc.Comments = txtComment.Text;
        }
        #endregion
    }
}
