/*
 * Shows and prints the electronic-signature details of a document. DisplayInfo fills the read-only
 * boxes from one signature row and passes that row to the embedded EDSDetails view. It also
 * records whether the signature is internal, and the instance PrintEDS reads that flag and the
 * boxes, so DisplayInfo must run first. The static PrintEDS builds a Word summary of internal
 * (eds) and external (ext) signature rows, either in a new document or after the attachment's own
 * content. PrintEdsFastReport turns the same rows into XML report parameters and falls back to the
 * static PrintEDS when no report template is configured; for Word exports it merges the attachment
 * and the generated report through AddFileContentToReport.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Interfaces;
using System.Text;
using DataSetTools=TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools;
using GObjectList=TalbeVia.BusinessObjects.Interfaces.IObjectList;
using GServerTypes=TalbeVia.CommonTypes.ServerTypes;
using IBOM=TalbeVia.BusinessObjects.Interfaces.IObjectManager;
using Word=Microsoft.Office.Interop.Word;
using log4net;
using System.Reflection;

namespace TalbeVia.SmartControls
{
	//Класс - диалог с информацией об электронной подписи объекта.
	public sealed class EDSSignInfo : BaseView
	{
	    /// <summary>
	    /// Resource keys looked up in BusinessObjectsGroup for captions in the printed documents.
	    /// DocName is also read as a FileVersion attribute, FileName is used as a row column and
	    /// table column, and KeyID is read as a column of the legalization rows.
	    /// </summary>
	    private const string InfEDSFile = "InfEDSFile";
	    private const string DocName = "DocName";
	    private const string FileName = "FileName";
	    private const string VersionNumber = "VersionNumber";
	    private const string Action = "Action";
	    private const string ActionDate = "ActionDate";
	    private const string EDSResult = "EDSResult";
	    private const string DateTimeSign = "DateTimeSign";
	    private const string EDSUser = "EDSUser";
	    private const string EDSOrganisation = "EDSOrganisation";
        private const string EDSKeyID = "EDSKeyID";
	    private const string EDSCertificateNumber = "EDSCertificateNumber";
        private const string EDSExecutor = "EDSExecutor";
	    private const string KeyID = "KeyID";
	    private const string SSKeyID = "SSKeyID";
	    private const string SSDateTime = "SSDateTime";
	    private const string CheckUser = "CheckUser";
	    private const string EDSDocument = "EDSDocument";
	    private const string EDSAction = "EDSAction";
	    private const string EDSSignUser = "EDSSignUser";
	    private const string EDSSignUserDepartment = "EDSSignUserDepartment";
	    private const string EDSSignUserOrganisation = "EDSSignUserOrganisation";
	    private const string EDSSignDate = "EDSSignDate";
	    private const string EDSFile = "EDSFile";
	    private const string EDSCheckResult = "EDSCheckResult";
	    private const string EDSInternalList = "EDSInternalList";
	    private const string EDSExternalList = "EDSExternalList";
        private const string EDSSerialNumber = "EDSSerialNumber";
        private const string EDSKeyID2 = "EDSKeyID2";
        private const string EDSLegalize = "EDSLegalize";
        private const string EDSLegalizeDate = "EDSLegalizeDate";

	    /// <summary>
	    /// Controls created in InitializeComponent. The read-only text boxes are filled by
	    /// DisplayInfo, and the instance PrintEDS later copies their Text into the Word table, so
	    /// whatever they show is what gets printed.
	    /// </summary>
	    private System.Windows.Forms.Panel pnlTop;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.XtraEditors.TextEdit txtDocumentName;
        private System.Windows.Forms.Label lblDocName;
        private System.Windows.Forms.Label lblFile;
        private System.Windows.Forms.Label lblFileVersion;
        private DevExpress.XtraEditors.TextEdit txtFileVersion;
        private EDSDetails edsDetails;
        private DevExpress.XtraEditors.TextEdit txtExecDate;
        private System.Windows.Forms.Label lblActionDate;
        private System.Windows.Forms.Label lblOperation;
        private DevExpress.XtraEditors.TextEdit txtAction;
        private DevExpress.XtraEditors.TextEdit txtFile;

        /// <summary>Внутренняя ЭП.</summary>
	    private bool _isInternal;

	    /// <summary>
	    /// A static logger, named after the declaring type found by reflection, so the static print
	    /// methods can log as well as instances.
	    /// </summary>
	    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		//Конструктор
		public EDSSignInfo()
		    : base()
		{
		    // Builds the control tree: panel1 holds document, file and version, panel2 holds
		    // action and date, and edsDetails fills the rest of pnlTop.
		    InitializeComponent();
		}

		/// <summary>
		/// Adds no cleanup of its own; disposal is left entirely to the base view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose( disposing );
		}

		//Инициализация визуала
		private void InitializeComponent()
		{
            this.pnlTop = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblOperation = new System.Windows.Forms.Label();
            this.txtAction = new DevExpress.XtraEditors.TextEdit();
            this.txtExecDate = new DevExpress.XtraEditors.TextEdit();
            this.lblActionDate = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblFileVersion = new System.Windows.Forms.Label();
            this.txtFileVersion = new DevExpress.XtraEditors.TextEdit();
            this.lblFile = new System.Windows.Forms.Label();
            this.txtFile = new DevExpress.XtraEditors.TextEdit();
            this.lblDocName = new System.Windows.Forms.Label();
            this.txtDocumentName = new DevExpress.XtraEditors.TextEdit();
            this.edsDetails = new TalbeVia.SmartControls.EDSDetails();
            this.pnlTop.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtAction.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtExecDate.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtFileVersion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocumentName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.edsDetails);
            this.pnlTop.Controls.Add(this.panel2);
            this.pnlTop.Controls.Add(this.panel1);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(449, 425);
            this.pnlTop.TabIndex = 35;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lblOperation);
            this.panel2.Controls.Add(this.txtAction);
            this.panel2.Controls.Add(this.txtExecDate);
            this.panel2.Controls.Add(this.lblActionDate);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 83);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(449, 56);
            this.panel2.TabIndex = 35;
            // 
            // lblOperation
            // 
            this.lblOperation.AutoSize = true;
            this.lblOperation.Location = new System.Drawing.Point(8, 8);
            this.lblOperation.Name = "lblOperation";
            this.lblOperation.Size = new System.Drawing.Size(63, 13);
            this.lblOperation.TabIndex = 47;
            this.lblOperation.Text = "lblOperation";
            // 
            // txtAction
            // 
            this.txtAction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAction.Location = new System.Drawing.Point(176, 8);
            this.txtAction.Name = "txtAction";
            this.txtAction.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtAction.Properties.Appearance.Options.UseBackColor = true;
            this.txtAction.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtAction.Properties.ReadOnly = true;
            this.txtAction.Size = new System.Drawing.Size(265, 18);
            this.txtAction.TabIndex = 48;
            // 
            // txtExecDate
            // 
            this.txtExecDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExecDate.Location = new System.Drawing.Point(176, 34);
            this.txtExecDate.Name = "txtExecDate";
            this.txtExecDate.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtExecDate.Properties.Appearance.Options.UseBackColor = true;
            this.txtExecDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtExecDate.Properties.ReadOnly = true;
            this.txtExecDate.Size = new System.Drawing.Size(265, 18);
            this.txtExecDate.TabIndex = 37;
            // 
            // lblActionDate
            // 
            this.lblActionDate.AutoSize = true;
            this.lblActionDate.ForeColor = System.Drawing.Color.Black;
            this.lblActionDate.Location = new System.Drawing.Point(8, 34);
            this.lblActionDate.Name = "lblActionDate";
            this.lblActionDate.Size = new System.Drawing.Size(70, 13);
            this.lblActionDate.TabIndex = 30;
            this.lblActionDate.Text = "lblActionDate";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblFileVersion);
            this.panel1.Controls.Add(this.txtFileVersion);
            this.panel1.Controls.Add(this.lblFile);
            this.panel1.Controls.Add(this.txtFile);
            this.panel1.Controls.Add(this.lblDocName);
            this.panel1.Controls.Add(this.txtDocumentName);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(449, 83);
            this.panel1.TabIndex = 35;
            // 
            // lblFileVersion
            // 
            this.lblFileVersion.AutoSize = true;
            this.lblFileVersion.Location = new System.Drawing.Point(8, 60);
            this.lblFileVersion.Name = "lblFileVersion";
            this.lblFileVersion.Size = new System.Drawing.Size(68, 13);
            this.lblFileVersion.TabIndex = 38;
            this.lblFileVersion.Text = "lblFileVersion";
            // 
            // txtFileVersion
            // 
            this.txtFileVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFileVersion.Location = new System.Drawing.Point(176, 64);
            this.txtFileVersion.Name = "txtFileVersion";
            this.txtFileVersion.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtFileVersion.Properties.Appearance.Options.UseBackColor = true;
            this.txtFileVersion.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtFileVersion.Properties.ReadOnly = true;
            this.txtFileVersion.Size = new System.Drawing.Size(265, 18);
            this.txtFileVersion.TabIndex = 39;
            // 
            // lblFile
            // 
            this.lblFile.AutoSize = true;
            this.lblFile.Location = new System.Drawing.Point(8, 34);
            this.lblFile.Name = "lblFile";
            this.lblFile.Size = new System.Drawing.Size(33, 13);
            this.lblFile.TabIndex = 36;
            this.lblFile.Text = "lblFile";
            // 
            // txtFile
            // 
            this.txtFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFile.Location = new System.Drawing.Point(176, 36);
            this.txtFile.Name = "txtFile";
            this.txtFile.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtFile.Properties.Appearance.Options.UseBackColor = true;
            this.txtFile.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtFile.Properties.ReadOnly = true;
            this.txtFile.Size = new System.Drawing.Size(265, 18);
            this.txtFile.TabIndex = 37;
            // 
            // lblDocName
            // 
            this.lblDocName.AutoSize = true;
            this.lblDocName.Location = new System.Drawing.Point(8, 8);
            this.lblDocName.Name = "lblDocName";
            this.lblDocName.Size = new System.Drawing.Size(65, 13);
            this.lblDocName.TabIndex = 29;
            this.lblDocName.Text = "lblDocName";
            // 
            // txtDocumentName
            // 
            this.txtDocumentName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDocumentName.Location = new System.Drawing.Point(176, 8);
            this.txtDocumentName.Name = "txtDocumentName";
            this.txtDocumentName.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.txtDocumentName.Properties.Appearance.Options.UseBackColor = true;
            this.txtDocumentName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDocumentName.Properties.ReadOnly = true;
            this.txtDocumentName.Size = new System.Drawing.Size(265, 18);
            this.txtDocumentName.TabIndex = 30;
            // 
            // edsDetails
            // 
            this.edsDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.edsDetails.Location = new System.Drawing.Point(0, 139);
            this.edsDetails.Name = "edsDetails";
            this.edsDetails.Size = new System.Drawing.Size(449, 286);
            this.edsDetails.TabIndex = 45;
            this.edsDetails.TabStop = false;
            // 
            // EDSSignInfo
            // 
            this.Controls.Add(this.pnlTop);
            this.Name = "EDSSignInfo";
            this.Size = new System.Drawing.Size(449, 425);
            this.pnlTop.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtAction.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtExecDate.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtFileVersion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocumentName.Properties)).EndInit();
            this.ResumeLayout(false);

        }

		//Отобразить информацию для выделенной строки
		public void DisplayInfo(DataRow row, bool internalSignature)
		{
		    // The flag is stored before the security check, so even on an early return it still
		    // decides the table layout used by PrintEDS (12 rows for internal, 10 otherwise).
		    _isInternal = internalSignature;

		    // With security disabled, the method returns at once: no box is filled and edsDetails
		    // is not updated, so the boxes keep whatever they showed before.
		    if (!SecurityContext.Current.Enabled)
		        return;

		    // The row must carry "Object" (the file version id) and "ObjectTypeID". The type is
		    // compared with the link-request type to decide whether file data can be loaded.
		    Guid objectId = DataSetTools.AsGuid(row, "Object");
		    var objectTypeId = DataSetTools.AsGuid(row, "ObjectTypeID");

		    // Converts the link-request object type to a Guid so it can be compared with the row's
		    // ObjectTypeID.
		    var requiredObjectTypeID = CommonTypes.Utils.GuidHelper.GetGuid(ObjectTypes.otLinkRequest);
		    bool isRequest = (objectTypeId == requiredObjectTypeID);

            // Only rows that are not requests have a file version. For request rows the document,
            // file and version boxes are left unchanged.
            if (!isRequest)
            {
                // Gets the FileVersion for the row's object. If DocName was not loaded in advance,
                // Load("ListItem") is called to fetch it before reading.
                var fileVersion = FileVersion.GetInstance(objectId);
                //если не запрошено заранее - догружаем DocName и Version
                if (!fileVersion.Attributes.Contains(DocName))
                    fileVersion.Load("ListItem");
                // Document name comes from the DocName attribute, the version box shows
                // MajorVersion only, and the file box shows FileName.
                txtDocumentName.Text = fileVersion.Attributes.GetString(DocName);
                txtFileVersion.Text = fileVersion.MajorVersion.ToString();
                txtFile.Text = fileVersion.FileName;
            }
            
            // Internal signatures take their date and operation name from the row's SignDate and
            // OperationName columns. External ones hide panel2, so the action and date lines are
            // not shown.
            if (_isInternal)
            {
                txtExecDate.Text = DataSetTools.AsString(row, "SignDate");
                txtAction.Text = DataSetTools.AsString(row, "OperationName");
            }
            else
            {
                panel2.Visible = false;
            }
            
            // Turns on the detail part of edsDetails, sets its caption from the FormsGroup
            // resource, and then gives it the same row and flag to show the check result.
            edsDetails.ShowDetails = true;
            edsDetails.Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "groupBoxEDSResult", String.Empty);//Результат проверки ЭП
            edsDetails.DisplayInfo(row, internalSignature);
		}

		//Реализация интерфейса IBaseView
		public override void InitializeBars(IBarManagerSafe manager)
		{
			// The base view registers its own bars first; then the same manager is passed on to
			// the embedded edsDetails view.
			base.InitializeBars(manager);
			edsDetails.InitializeBars(manager);
		}

        //Вывод информации по ЭП в MS Word без содержания файла
	    public void PrintEDS()
	    {
	        //Инициализация Word, создание документа
	        Word.Application app = null;
	        // Word is started through COM from a class id and cast to Word.Application. Any
	        // failure shows the errWord message and ends the method before any document exists.
	        try
	        {
				app = (Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
	        }
	        catch
	        {
	            GuiBase.ResourceMessageBox.ShowError(this, "errWord");
	            return;
	        }
			
			// Word stays hidden while the document is being filled and is made visible only at the
			// end of the method.
			app.Visible = false;

	        object missing = Type.Missing;
	        // Adds a new blank document. Its first paragraph, paragraphs[1], receives the title
	        // from the InfEDSFile resource.
	        Word.Document doc = app.Documents.Add(ref missing, ref missing, ref missing, ref missing);
            Word.Paragraphs paragraphs = doc.Paragraphs;
	        Word.Paragraph paragraph = paragraphs[1];
	        // Title formatting: 16pt Arial, italic, not bold, centred.
	        paragraph.Range.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", InfEDSFile, String.Empty);//Информация о файле
	        paragraph.Range.Font.Size = 16;
	        paragraph.Range.Font.Name = "Arial";
	        paragraph.Range.Font.Italic = 1;
	        paragraph.Range.Font.Bold = 0;
	        paragraph.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
	        // Two names for the same Missing value. pMissing is used for the paragraphs added
	        // later in the method.
	        object oMissing = System.Reflection.Missing.Value;
	        object pMissing = System.Reflection.Missing.Value;
	        // Two empty paragraphs are appended to the document. The paragraph variable still
	        // points at the first paragraph, which is then switched to 11pt non-italic Arial.
	        doc.Paragraphs.Add(ref oMissing);
	        doc.Paragraphs.Add(ref oMissing);
	        paragraph.Range.Font.Italic = 0;
	        paragraph.Range.Font.Size = 11;
	        paragraph.Range.Font.Name = "Arial";

	        // The main table is added at the range of the paragraph held in paragraph, with Word 9
	        // table behaviour and auto-fit to the window.
	        Word.Range tableRange = paragraph.Range;
	        object oh = Word.WdDefaultTableBehavior.wdWord9TableBehavior;
	        object oa = Word.WdAutoFitBehavior.wdAutoFitWindow;
	        // Row count example: internal gives 3 file rows, plus 2 action/date rows, plus 7
	        // signature rows, which is 12. External drops the 2 action rows, giving 10. The fill
	        // code below must keep this count.
	        var tbl = doc.Tables.Add(tableRange, _isInternal ? 12 : 10, 2, ref oh, ref oa);

	        // Column 1 holds resource captions and column 2 the values. Rows 1 to 3 are document
	        // name, file name and version, taken from the text boxes.
	        var r = tbl.Cell(1,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",DocName, String.Empty);//Имя документа
	        
	        r = tbl.Cell(1,2).Range;
	        // Bold is cleared only on this value cell; no other cell gets this setting.
	        r.Bold = 0;
	        r.Text = txtDocumentName.Text;
	        
	        r = tbl.Cell(2,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",FileName, String.Empty);//Имя файла
	        
	        r = tbl.Cell(2,2).Range;
	        r.Text = txtFile.Text;

	        r = tbl.Cell(3,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",VersionNumber, String.Empty);//Номер версии
	        
	        r = tbl.Cell(3, 2).Range;
	        r.Text = txtFileVersion.Text;


	        // Rows 4 and 5 (action and action date) exist only for internal signatures, which is
	        // why the table has two extra rows in that case.
	        if(_isInternal)
	        {
	            r = tbl.Cell(4,1).Range;
	            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",Action, String.Empty);//Действие
	        
	            r = tbl.Cell(4,2).Range;
	            r.Text = txtAction.Text;

                r = tbl.Cell(5, 1).Range;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", ActionDate, String.Empty);//Дата действия

	            r = tbl.Cell(5,2).Range;
	            r.Text = txtExecDate.Text;
	        }


	        // Signature rows start right after the rows above: row 6 for internal, row 4 for
	        // external. Each pair below moves one row down.
	        int rowNumber = _isInternal ? 6 : 4;
	        r = tbl.Cell(rowNumber,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",EDSResult, String.Empty);//Результат ЭП
	        
	        r = tbl.Cell(rowNumber,2).Range;
	        // The values in the signature block come from properties of edsDetails, so DisplayInfo
	        // must have passed it a row first.
	        r.Text = edsDetails.EDSResult;
	        ++rowNumber;
	        
	        r = tbl.Cell(rowNumber,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",DateTimeSign, String.Empty);//Дата и время подписи
	        
	        r = tbl.Cell(rowNumber,2).Range;
	        // SignDate is turned into text with ToString, so it follows the current culture's date
	        // format.
	        r.Text = edsDetails.SignDate.ToString();
	        ++rowNumber;
	        
	        r = tbl.Cell(rowNumber,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",EDSUser, String.Empty);//Пользователь, от имени которого сделана подпись
	        
	        r = tbl.Cell(rowNumber,2).Range;
	        r.Text = edsDetails.User;
	        ++rowNumber;
	        
	        r = tbl.Cell(rowNumber,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",EDSOrganisation, String.Empty);//Организация
	        
	        r = tbl.Cell(rowNumber,2).Range;
	        r.Text = edsDetails.Organisation;
	        ++ rowNumber;

	        r = tbl.Cell(rowNumber,1).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSKeyID, String.Empty);//Идентификатор сертификата
	        
	        r = tbl.Cell(rowNumber,2).Range;
	        r.Text = edsDetails.Key;
	        ++ rowNumber;

            r = tbl.Cell(rowNumber, 1).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSCertificateNumber, String.Empty);//Серийный номер сертификата

            r = tbl.Cell(rowNumber, 2).Range;
            r.Text = edsDetails.CertificateNumber;
            ++rowNumber;

            r = tbl.Cell(rowNumber,1).Range;
	        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup","SignatureCheckDetails", String.Empty);//Детали проверки подписи
	        
	        r = tbl.Cell(rowNumber,2).Range;
	        // The check details fill the last row (12 internal, 10 external), so rowNumber is not
	        // advanced again.
	        r.Text = edsDetails.Details;

	        #region Легализация
	        // A second table, with legalization results, is built only when edsDetails has at
	        // least one row in LegalizeSignatures.
	        if (edsDetails.LegalizeSignatures.Rows.Count > 0)
	        {
	            // An empty paragraph is appended and the selection moved to the end of the
	            // document, so the new table is placed at the selection, after the main table.
	            doc.Paragraphs.Add(ref pMissing);
                object untiMovetoEnd = Word.WdUnits.wdStory;
                object move = Word.WdMovementType.wdMove;
	            app.Selection.EndKey(ref untiMovetoEnd, ref move);

                // Rows are count + 2: a title row, a header row, and one row per legalization. For
                // example, 3 legalizations give 5 rows of 5 columns.
                Word.Table table = doc.Tables.Add(app.Selection.Range, edsDetails.LegalizeSignatures.Rows.Count + 2, 5, ref oh, ref oa);
                // The title row is merged from right to left. Each merge joins a cell with its
                // right neighbour, so the indexes still to be used stay valid, and the row ends as
                // one cell (1,1).
                table.Cell(1, 4).Merge(table.Cell(1, 5));
                table.Cell(1, 3).Merge(table.Cell(1, 4));
                table.Cell(1, 2).Merge(table.Cell(1, 3));
                table.Cell(1, 1).Merge(table.Cell(1, 2));

                // The merged title cell and the five header cells of row 2 are bold and take their
                // captions from resources.
                r = table.Cell(1, 1).Range;
                r.Font.Bold = 1;
	            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSLegalize, String.Empty);//Легализована на уровне ГИС МЭДОУ

                r = table.Cell(2, 1).Range;
	            r.Font.Bold = 1;
	            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSCheckResult, String.Empty);//Результат проверки подписи

	            r = table.Cell(2, 2).Range;
	            r.Font.Bold = 1;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSLegalizeDate, String.Empty);//Дата легализации

                r = table.Cell(2, 3).Range;
	            r.Font.Bold = 1;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSignUser, String.Empty);//Пользователь ИС-удостоверяющего центра, выполнивший проверку подписи

	            r = table.Cell(2, 4).Range;
	            r.Font.Bold = 1;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSerialNumber, String.Empty);//Серийный номер сертификата

                r = table.Cell(2, 5).Range;
	            r.Font.Bold = 1;
	            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSKeyID2, String.Empty);//Идентификатор сертификата

	            // The CheckSign attribute of OBJECTESIGN is fetched once. Its EnumValues map a
	            // numeric check result to a string.
	            var attribute = SessionContext.CurrentContext.RepositoryManager.GetAttribute(
	                                "OBJECTESIGN", "CheckSign");
	            for (int i = 0; i < edsDetails.LegalizeSignatures.Rows.Count; i++)
	            {
	                var sigRow = edsDetails.LegalizeSignatures.Rows[i];

	                // Signature i goes to table row 3 + i, below the title and header rows. Its
	                // columns are result, legalization date, signer, certificate number and key
	                // id.
	                r = table.Cell(3 + i, 1).Range;
	                // The row's CheckSign number selects the enum value. Its StringValue is then
	                // used as a FormsGroup resource key, with the value itself as the fallback
	                // text.
	                string s = attribute.EnumValues[DataSetTools.AsInt(sigRow, "CheckSign")].StringValue;
	                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", s, s);

	                r = table.Cell(3 + i, 2).Range;
	                r.Text = DataSetTools.AsString(sigRow, "LegalizeDate");

	                r = table.Cell(3 + i, 3).Range;
	                r.Text = DataSetTools.AsString(sigRow, "SignerName");

	                r = table.Cell(3 + i, 4).Range;
	                r.Text = DataSetTools.AsString(sigRow, "CertificateNumber");

	                r = table.Cell(3 + i, 5).Range;
	                r.Text = DataSetTools.AsString(sigRow, KeyID);
	            }
	        }
	        #endregion

	        // Two empty paragraphs are appended and the selection moved to the end of the document
	        // before the footer text is written.
	        doc.Paragraphs.Add(ref pMissing);
	        doc.Paragraphs.Add(ref pMissing);
            //Перемещаемся в конец документа.
            object untiMovetoDocEnd = Word.WdUnits.wdStory;
            object moveEnd = Word.WdMovementType.wdMove;
            app.Selection.EndKey(ref untiMovetoDocEnd, ref moveEnd);

	        // The footer uses the CheckUser format string with the current user's name, or an
	        // empty name when there is no current user. It is set as 11pt bold Arial.
	        paragraph.Range.Font.Size = 11;
	        paragraph.Range.Font.Name = "Arial";
	        paragraph.Range.Font.Bold = 1;
	        var bo = ObjectManager.Instance.CurrentUser;
	        paragraph.Range.Text = String.Format(GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", CheckUser, String.Empty), bo == null ? "" : bo.Name);

            //Перемещаемся в начало документа.
	        object untiMovetoHome = Word.WdUnits.wdStory;
	        object moveHome = Word.WdMovementType.wdMove;
	        // The cursor is moved back to the top of the document, so the user sees the title
	        // first.
	        app.Selection.HomeKey(ref untiMovetoHome, ref moveHome);
			
            // Word is shown, restored if it was minimized, and activated. The document is left
            // open and unsaved for the user; Word is not closed here.
            app.Visible = true;
            if (app.WindowState == Word.WdWindowState.wdWindowStateMinimize)
            {
                app.WindowState = Word.WdWindowState.wdWindowStateNormal;
            }
	        app.Activate();
	    }

        /// <summary>
        /// Writes a signature summary for internal rows (eds) and external rows (ext). fileName is
        /// an object because Documents.Open takes it by ref. When it names a file, that file's
        /// content comes first in the result.
        /// </summary>
        public static void PrintEDS(IList<IDataRow> eds,
            IList<IDataRow> ext, string documentName, object fileName, IBusinessObject signedObject, IWin32Window owner)
        {
            //Инициализация Word, создание документа
            Word.Application app;
            // Two placeholders for omitted COM arguments. missingValue is the one passed to
            // Paragraphs.Add and Range.
            object missing = Type.Missing;
            object missingValue = Missing.Value;
            try
            {
                // As in the instance version: any failure to create Word shows errWord and returns
                // before any document exists.
                app = (Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
            }
            catch
            {
                GuiBase.ResourceMessageBox.ShowError(owner, "errWord");
                return;
            }

            app.Visible = false;

            Word.Document doc;
            Word.Paragraphs paragraphs;
            Word.Paragraph paragraph;

            // Three cases: no file name gives a blank document; a name ending in "txt" (any case,
            // dot not checked) has its text copied into a new document; any other name is opened
            // as a Word document.
            if (fileName != null && fileName.ToString() != string.Empty)
            {
                if (fileName.ToString().EndsWith("txt", StringComparison.OrdinalIgnoreCase))
                {
                    log.Debug("PrintEDS. Файл формата txt");
                    doc = app.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                    paragraphs = doc.Paragraphs;
                    paragraph = paragraphs[1];
                    // The file is read with the system default encoding, but a byte-order mark
                    // found at the start takes precedence.
                    using (
                        StreamReader sr = new StreamReader(fileName.ToString(), Encoding.Default, true)
                        )
                    {
                        string text = sr.ReadToEnd();
                        paragraph.Range.Text = text;
                    }
                    //Файл необходимо удалить т.к. при печати он был создан специально.
                    if (File.Exists(fileName.ToString()))
                    {
                        // The text file is removed after it has been read. This is why
                        // PrintEdsFastReport reports canDeleteFile as false when it falls back to
                        // this method.
                        File.Delete(fileName.ToString());
                    }

                    // Two empty paragraphs separate the file text from the signature summary that
                    // follows.
                    doc.Paragraphs.Add(ref missingValue);
                    doc.Paragraphs.Add(ref missingValue);
                }
                else //Документ MS Word
                {
                    log.Debug("PrintEDS. Файл формата doc");
                    // The file is opened by the path held in fileName. Every other Open argument
                    // is left at its default.
                    doc = app.Documents.Open(ref fileName, ref missing, ref missing,
                                             ref missing, ref missing, ref missing,
                                             ref missing, ref missing, ref missing,
                                             ref missing, ref missing, ref missing,
                                             ref missing, ref missing, ref missing,
                                             ref missing);
                    // Two empty paragraphs are appended to the opened document, and the last
                    // paragraph becomes the place where the summary starts.
                    doc.Paragraphs.Add(ref missingValue);
                    doc.Paragraphs.Add(ref missingValue);
                    paragraphs = doc.Paragraphs;
                    paragraph = paragraphs[paragraphs.Count];
                    // A protected document is not edited directly. Its whole range is copied into
                    // a new document with its original formatting, the original is closed without
                    // saving, and work continues on the copy's last paragraph.
                    if (doc.ProtectionType != Word.WdProtectionType.wdNoProtection)
                    {
                        log.Debug("PrintEDS. Защищенный режим");
                        Word.Document unprotectedDoc = app.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                        paragraphs = unprotectedDoc.Paragraphs;
                        paragraph = paragraphs[1];
                        Word.Selection selection = app.Selection;
                        // Range with both arguments missing covers the whole document, so the
                        // entire content is copied to the clipboard.
                        doc.Range(ref missingValue, ref missingValue).Copy();
                        selection.PasteAndFormat(Word.WdRecoveryType.wdFormatOriginalFormatting);
                        //Закрываем исходный документ.
                        object b = false;
                        doc.Close(ref b, ref missing, ref missing);
                        doc = unprotectedDoc;
                        paragraphs = unprotectedDoc.Paragraphs;
                        paragraph = paragraphs[paragraphs.Count];
                    }
                }
            }
            else
            {
                // No file name given: only the summary is produced, in a blank document starting
                // at its first paragraph.
                log.Debug("PrintEDS. Содержимое файла игнорируется");
                doc = app.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                paragraphs = doc.Paragraphs;
                paragraph = paragraphs[1];
            }

            // The heading from EDSDocument is set in 12pt bold Arial, aligned left.
            paragraph.Range.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSDocument, String.Empty);
            paragraph.Range.Font.Size = 12;
            paragraph.Range.Font.Name = "Arial";
            paragraph.Range.Font.Italic = 0;
            paragraph.Range.Font.Bold = 1;
            paragraph.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
            // After a paragraph is added, the same paragraph variable is restyled to 9pt bold and
            // receives the document name passed in by the caller.
            doc.Paragraphs.Add(ref missingValue);
            paragraph.Range.Font.Italic = 0;
            paragraph.Range.Font.Bold = 1;
            paragraph.Range.Font.Size = 9;
            paragraph.Range.Font.Name = "Arial";
            paragraph.Range.Text = documentName;
            doc.Paragraphs.Add(ref missingValue);
            doc.Paragraphs.Add(ref missingValue);
            // The caption for the internal list is written only when there are external signatures
            // as well; with internal signatures alone the table has no caption.
            if (ext != null && ext.Count > 0)
            {
                //Таблица внутренних подписей.
                paragraph.Range.Font.Italic = 0;
                paragraph.Range.Font.Bold = 1;
                paragraph.Range.Font.Size = 9;
                paragraph.Range.Font.Name = "Arial";
                paragraph.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                paragraph.Range.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSInternalList, String.Empty);
                doc.Paragraphs.Add(ref missingValue);
            }
            Word.Range tableRange = paragraph.Range;
            object oh = Word.WdDefaultTableBehavior.wdWord9TableBehavior;
            object oa = Word.WdAutoFitBehavior.wdAutoFitWindow;
            // One header row plus one row per internal signature, in 6 columns. For example, 4
            // rows in eds give a table of 5 rows.
            Word.Table tbl = doc.Tables.Add(tableRange, eds.Count + 1, 6, ref oh, ref oa);
            // Header captions, in order: action, signer, department, date, file, check result.
            Word.Range r = tbl.Cell(1, 1).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSAction, String.Empty);//Действие
            r = tbl.Cell(1, 2).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSignUser, String.Empty);//Пользователь, подписавший документ
            r = tbl.Cell(1, 3).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSignUserDepartment, String.Empty);//Подразделение пользователя
            r = tbl.Cell(1, 4).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSignDate, String.Empty);//Дата и время подписи
            r = tbl.Cell(1, 5).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSFile, String.Empty);//Файл
            r = tbl.Cell(1, 6).Range;
            r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSCheckResult, String.Empty);//Результат проверки
            // Signature i is written to table row i + 2, just below the header.
            for (int i = 0; i < eds.Count; i++)
            {
                IDataRow row = eds[i];
                int rowNumber = i + 2;
                r = tbl.Cell(rowNumber, 1).Range;
                r.Font.Bold = 0;
                r.Text = row.GetString("OperationName");
                r = tbl.Cell(rowNumber, 2).Range;
                r.Font.Bold = 0;
                string physicalUser = row.GetString("PhysicalUser");
                r.Text = physicalUser;
                var logicalUser = row.GetString("LogicalUser");
                // When the signer acted for someone else, the cell shows the physical user
                // followed by " / за " and the logical user; otherwise it shows the physical user
                // only.
                if (physicalUser != logicalUser)
                {
                    r.Text = r.Text + " / за " + logicalUser;
                }
                // The department is looked up in the USERS vocabulary, with the Card attribute
                // group, only when PhysicalUserID is positive. Otherwise column 3 stays empty.
                long physicalUserId = row.GetLong("PhysicalUserID");
                if (physicalUserId > 0)
                {
                    IBusinessObject physicalUserInfo = VocabulariesLists.Instance["USERS"].ForceGet((TalbeVia.CommonTypes.CompoundKey)physicalUserId, TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Card);
                    r = tbl.Cell(rowNumber, 3).Range;
                    r.Font.Bold = 0;
                    r.Text = physicalUserInfo.Attributes.GetString("DepartmentName");
                }
                r = tbl.Cell(rowNumber, 4).Range;
                r.Font.Bold = 0;
                r.Text = row.GetString("SignDate");
                r = tbl.Cell(rowNumber, 5).Range;
                r.Font.Bold = 0;
                r.Text = row.GetString("ObjectName");
                r = tbl.Cell(rowNumber, 6).Range;
                r.Font.Bold = 0;
                // The CheckSign enum is fetched again for each row. A value not in EnumValues is
                // logged and leaves column 6 empty, but the row stays in the table.
                var attribute = SessionContext.CurrentContext.RepositoryManager.GetAttribute(
                                    "OBJECTESIGN", "CheckSign");
                int val = row.GetInt("CheckSign");
                if (!attribute.EnumValues.ContainsKey(val))
                {
                    log.ErrorFormat("PrintEDS(): неверное значение проверки подписи: [{0}]", val);
                }
                else
                {
                    string checkResult = attribute.EnumValues[val].StringValue;
                    r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", checkResult, checkResult);
                }
            }

            // The external table is built only when ext has rows. It gets its own centred caption
            // and has ext.Count + 1 rows of 6 columns.
            if (ext != null && ext.Count > 0)
            {
                doc.Paragraphs.Add(ref missingValue);
                paragraph.Range.Font.Italic = 0;
                paragraph.Range.Font.Bold = 1;
                paragraph.Range.Font.Size = 9;
                paragraph.Range.Font.Name = "Arial";
                paragraph.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                paragraph.Range.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSExternalList, String.Empty);
                doc.Paragraphs.Add(ref missingValue);
                tableRange = paragraph.Range;
                oh = Word.WdDefaultTableBehavior.wdWord9TableBehavior;
                oa = Word.WdAutoFitBehavior.wdAutoFitWindow;
                tbl = doc.Tables.Add(tableRange, ext.Count + 1, 6, ref oh, ref oa);
                // External rows hold the signer's organisation instead of the action. Captions:
                // signer, organisation, department, date, file, check result.
                r = tbl.Cell(1, 1).Range;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSignUser, String.Empty);//Пользователь, подписавший документ
                r = tbl.Cell(1, 2).Range;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "EDSSignUserOrganisation", String.Empty);//Организация пользователя
                r = tbl.Cell(1, 3).Range;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSignUserDepartment, String.Empty);//Подразделение пользователя
                r = tbl.Cell(1, 4).Range;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSSignDate, String.Empty);//Дата и время подписи
                r = tbl.Cell(1, 5).Range;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSFile, String.Empty);//Файл
                r = tbl.Cell(1, 6).Range;
                r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", EDSCheckResult, String.Empty);//Результат проверки
                for (int i = 0; i < ext.Count; i++)
                {
                    IDataRow row = ext[i];
                    int rowNumber = i + 2;
                    r = tbl.Cell(rowNumber, 1).Range;
                    r.Font.Bold = 0;
                    r.Text = row.GetString("SignerName");
                    r = tbl.Cell(rowNumber, 2).Range;
                    r.Font.Bold = 0;
                    r.Text = row.GetString("SignerOrganisation");
                    r = tbl.Cell(rowNumber, 3).Range;
                    r.Font.Bold = 0;
                    r.Text = row.GetString("SignerDepartment");
                    r = tbl.Cell(rowNumber, 4).Range;
                    r.Font.Bold = 0;
                    r.Text = row.GetString("SignDate");
                    r = tbl.Cell(rowNumber, 5).Range;
                    r.Font.Bold = 0;
                    // The FileName constant is used directly as the column name of the external
                    // row.
                    r.Text = row.GetString(FileName);                    
                    r = tbl.Cell(rowNumber, 6).Range;
                    r.Font.Bold = 0;
                    var attribute = SessionContext.CurrentContext.RepositoryManager.GetAttribute(
                                       "OBJECTESIGN", "CheckSign");
                    // Same CheckSign handling as in the internal table: an unknown value is logged
                    // and its cell is left blank.
                    int val = row.GetInt("CheckSign");
                    if (!attribute.EnumValues.ContainsKey(val))
                    {
                        log.ErrorFormat("PrintEDS(): неверное значение проверки подписи: [{0}]", val);
                    }
                    else
                    {
                        string checkResult = attribute.EnumValues[val].StringValue;
                        r.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", checkResult, checkResult);                        
                    }
                }
            }
            // A trailing paragraph is added, then the selection moves to the end of the document
            // so the footer text comes after the tables.
            doc.Paragraphs.Add(ref missingValue);

            //Перемещаемся в конец документа.
            object untiMovetoEnd = Word.WdUnits.wdStory;
            object move = Word.WdMovementType.wdMove;
            app.Selection.EndKey(ref untiMovetoEnd, ref move);

            // The footer uses 10pt Arial, not bold, and the CheckUser format with the current
            // user's name, or an empty name.
            paragraph.Range.Font.Size = 10;
            paragraph.Range.Font.Name = "Arial";
            paragraph.Range.Font.Bold = 0;
            var bo = ObjectManager.Instance.CurrentUser;
            paragraph.Range.Text = String.Format(GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", CheckUser, String.Empty), bo == null ? "" : bo.Name);

            //Перемещаемся в начало документа.
            object untiMovetoHome = Word.WdUnits.wdStory;
            object moveHome = Word.WdMovementType.wdMove;
            // The cursor goes back to the top, then Word is shown, restored from minimized, and
            // activated, leaving the document open for the user.
            app.Selection.HomeKey(ref untiMovetoHome, ref moveHome);
            app.Visible = true;
            if (app.WindowState == Word.WdWindowState.wdWindowStateMinimize)
            {
                app.WindowState = Word.WdWindowState.wdWindowStateNormal;
            }
            app.Activate();
        }

        /// <summary>
        /// Builds the signature report from a report template. canDeleteFile tells the caller
        /// whether it may delete fileName itself once the report has been produced.
        /// </summary>
        public static void PrintEdsFastReport(IList<IDataRow> eds, IList<IDataRow> ext, long docId, string documentName,
            string fileName, IBusinessObject signedObject, IWin32Window owner, out bool canDeleteFile)
        {
            IBusinessObject report;
            // TryGetReport shows its own error message. The older Word-built summary is then
            // produced instead, and canDeleteFile is false because that path deletes a txt file on
            // its own.
            if (!TryGetReport(owner, out report))
            {
                log.Error("PrintEdsFastReport. Шаблон отчёта FatsReport.Net для печати ЭП документа не найден. Будет вызвана предыдущая версия отчёта.");
                PrintEDS(eds, ext, documentName, fileName, signedObject, owner);
                canDeleteFile = false;
                return;
            }
            // Only file names ending in "txt", checked after lower-casing, may be deleted by the
            // caller. A null name gives false.
            canDeleteFile = fileName != null && fileName.ToLower().EndsWith("txt");
            // The template's ID attribute selects the report parameters and is carried into the
            // builder and the template info.
            int reportId = report.Attributes.GetInt("ID");
            CommonTypes.ReportParameters parameters;
            try
            {
                // A missing template directory or template file shows a specific message and ends
                // the method. Any other exception is passed on to the caller.
                parameters = (TalbeVia.CommonTypes.ReportParameters)SessionContext.CurrentContext.DataSource.GetNewReportParameters(reportId, string.Empty);
            }
            catch (CommonTypes.Exceptions.GetReportParamDirNotFoundException ex)
            {
                log.Error("PrintEdsFastReport. Не найдена директория шаблонов отчетов.", ex);
                GuiBase.ResourceMessageBox.ShowError(owner, "errTemplateDirNotFound");
                return;
            }
            catch (CommonTypes.Exceptions.GetReportParamFileNotFoundException ex)
            {
                log.Error("PrintEdsFastReport. Не найден шаблон отчета.", ex);
                GuiBase.ResourceMessageBox.ShowError(owner, "errTemplateFileNotFound");
                return;
            }
            //Заголовок
            parameters[1].Value = documentName;

            //Пользователь, печатающий отчет
            var currUser = ObjectManager.Instance.CurrentUser;
            // Parameter slots 1 and 2 hold the title and the printing user's name, which is empty
            // when there is no current user. Slot 0 is not set here.
            parameters[2].Value = currUser == null ? "" : currUser.Name;

            //Таблица internal
            var edsTable = new DataTable("eds");
            // The internal rows are copied into a DataTable. SignDate is typed as DateTime, and
            // every other column is a string.
            var edsData = string.Empty;
            edsTable.Columns.Add("OperationName");
            edsTable.Columns.Add("SignerName");            
            edsTable.Columns.Add("SignerDepartment");
            edsTable.Columns.Add("SignerID");
            edsTable.Columns.Add("SignerPosition");
            edsTable.Columns.Add("SignDate", typeof(DateTime));
            edsTable.Columns.Add("ObjectName");
            edsTable.Columns.Add("CheckSign");
            foreach (IDataRow row in eds)
            {
                var newRow = edsTable.NewRow();
                newRow["OperationName"] = row.GetString("OperationName");

                // A replaced signer is formatted with the FormsGroup format EDSRelpacedSignerFmt,
                // with the physical user as {0} and the logical user as {1}.
                var physicalUser = row.GetString("PhysicalUser");
                var logicalUser = row.GetString("LogicalUser");
                if (physicalUser != logicalUser)
                {
                    string format = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "EDSRelpacedSignerFmt");
                    newRow["SignerName"] = string.Format(format, physicalUser, logicalUser);
                }
                else
                {
                    newRow["SignerName"] = physicalUser;
                }
                

                // SignerID, department and position are filled only for a positive PhysicalUserID.
                // For other rows these columns stay empty.
                var physicalUserId = row.GetLong("PhysicalUserID");
                if (physicalUserId > 0)
                {
                    newRow["SignerID"] = physicalUserId;
                    var physicalUserInfo = VocabulariesLists.Instance["USERS"].ForceGet((TalbeVia.CommonTypes.CompoundKey)physicalUserId, GServerTypes.GroupAttributes.Card);
                    newRow["SignerDepartment"] = physicalUserInfo.Attributes.GetString("DepartmentName");
                    newRow["SignerPosition"] = physicalUserInfo.Attributes.GetString("PositionName");
                }
                newRow["SignDate"] = row.GetDate("SignDate");
                newRow["ObjectName"] = row.GetString("ObjectName");

                var attribute = SessionContext.CurrentContext.RepositoryManager.GetAttribute("OBJECTESIGN", "CheckSign");
                int val = row.GetInt("CheckSign");
                // Unlike the Word version, a row with an unknown CheckSign value is logged and
                // left out of the table. For example, 3 input rows with one bad value give 2
                // report rows.
                if (!attribute.EnumValues.ContainsKey(val))
                {
                    log.ErrorFormat("PrintEdsFastReport. неверное значение проверки подписи: [{0}]", val);
                }
                else
                {
                    string checkResult = attribute.EnumValues[val].StringValue;
                    newRow["CheckSign"] = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", checkResult, checkResult);
                    edsTable.Rows.Add(newRow);
                }                
            }
            // The table is written as XML including its schema, so the column types travel with
            // the data. The XML string goes into parameter slot 3.
            using (var writer = new StringWriter())
            {
                edsTable.WriteXml(writer, XmlWriteMode.WriteSchema);
                edsData = writer.ToString();
            }
            parameters[3].Value = edsData;

            // External rows go to slot 4 in the same XML form, and only when there are any. Rows
            // with an unknown CheckSign are skipped here too.
            if (ext != null && ext.Count > 0)
            {
                var extData = string.Empty;
                var extTable = new DataTable("ext");
                extTable.Columns.Add("SignerName");
                extTable.Columns.Add("SignerOrganisation");
                extTable.Columns.Add("SignerDepartment");
                extTable.Columns.Add("SignerPosition");
                extTable.Columns.Add("SignDate", typeof(DateTime));
                extTable.Columns.Add(FileName);
                extTable.Columns.Add("CheckSign");
                for (int i = 0; i < ext.Count; i++)
                {
                    var row = ext[i];
                    var newRow = extTable.NewRow();
                    newRow["SignerName"] = row.GetString("SignerName");
                    newRow["SignerOrganisation"] = row.GetString("SignerOrganisation");
                    newRow["SignerDepartment"] = row.GetString("SignerDepartment");
                    newRow["SignDate"] = row.GetDate("SignDate");
                    // The FileName constant is used both as the source column and as the target
                    // column name.
                    newRow[FileName] = row.GetString(FileName);
                    newRow["SignerPosition"] = row.GetString("SignerPosition");
                    var attribute1 = SessionContext.CurrentContext.RepositoryManager.GetAttribute("OBJECTESIGN", "CheckSign");
                    int val = row.GetInt("CheckSign");
                    if (!attribute1.EnumValues.ContainsKey(val))
                    {
                        log.ErrorFormat("PrintEdsFastReport. неверное значение проверки подписи: [{0}]", val);
                    }
                    else
                    {
                        string checkResult = attribute1.EnumValues[val].StringValue;
                        newRow["CheckSign"] = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", checkResult, checkResult);
                        extTable.Rows.Add(newRow);
                    }
                }
                using (var writer = new StringWriter())
                {
                    extTable.WriteXml(writer, XmlWriteMode.WriteSchema);
                    extData = writer.ToString();
                }
                parameters[4].Value = extData;
            }

            //id документа
            parameters[5].Value = docId;

            //Даты
            System.Globalization.DateTimeFormatInfo dateInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            // Slots 6 and 7 receive the current culture's long date pattern and full date-time
            // pattern, as strings.
            parameters[6].Value = dateInfo.LongDatePattern;
            parameters[7].Value = dateInfo.FullDateTimePattern;

            // The builder adds the report id and the current user's UserID and PhysicalUserID,
            // each converted to a Guid, to the filled parameters.
            var builder = new Talbevia.Client.CommonTypes.ReportParametersBuilder(parameters) {
                ReportID = reportId,
                UserID = CommonTypes.Utils.GuidHelper.GetGuid(TalbeVia.BusinessObjects.ObjectManager.Instance.CurrentUser.UserID),
                PhysicalUserID = CommonTypes.Utils.GuidHelper.GetGuid(TalbeVia.BusinessObjects.ObjectManager.Instance.CurrentUser.PhysicalUserID) 
            };

            CommonTypes.ReportParameters newParameters = builder.Build();
            // Describes the template to WindowManager: its id, the ReportTypeID attribute and the
            // Name attribute.
            CommonTypes.ReportTemplateInfo reportTemplateInfo = new TalbeVia.CommonTypes.ReportTemplateInfo
            {
                Id = reportId,
                ReportTypeId = report.Attributes.GetInt("ReportTypeID"),
                Name = report.Attributes.GetString("Name")
            };
            // Post-processing opens the generated report file in Word, so it runs only for the Word 2000
            // and Word 2007 exports. Other export modes show the report without the file content.
            if (parameters.FastReportExportMode == CommonTypes.Report.FastReportExportType.Word ||
                parameters.FastReportExportMode == CommonTypes.Report.FastReportExportType.Word2007)
            {
                log.Debug("PrintEdsFastReport. Формируем отчет с постобработкой");
                // The callback gets the path of the generated report file and merges it with the
                // attachment named by fileName.
                WindowManager.FormAndShowReport(owner, reportTemplateInfo, newParameters, (rptFile) => AddFileContentToReport(fileName, rptFile, owner));
            }
            else
            {
                // Other export modes show the report as it is. The attachment is not opened and
                // its content is not added.
                log.Debug("PrintEdsFastReport. Формируем отчет без постобработки");
                WindowManager.FormAndShowReport(owner, reportTemplateInfo, newParameters);
            }
        }

        /// <summary>
        /// Добавить содержимое файла ldFile(вложения документа) к отчёту rptFile
        /// (docx), подписанному ЭП.
        /// </summary>
        /// <param name="ldFile">Файл вложения документа.</param>
        private static string AddFileContentToReport(string ldFile, string rptFile, IWin32Window owner)
        {
            // With no attachment there is nothing to merge, so the report path is returned
            // unchanged and Word is never started.
            if (ldFile == null || ldFile == string.Empty)
            {
                log.Debug("AddFileContentToReport. Содержимое файла игнорируется");
                return rptFile;
            }

            object missing = Type.Missing;

            Word.Application app;

            //Инициализация Word, создание документа
            try
            {
                // If Word cannot be created, errWord is shown and null is returned instead of a
                // file path.
                app = (Word.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("000209FF-0000-0000-C000-000000000046")));
            }
            catch
            {
                GuiBase.ResourceMessageBox.ShowError(owner, "errWord");
                return null;
            }

            app.Visible = false;

            // Same txt test as in PrintEDS: a case-insensitive check on the last three letters of
            // the name.
            if (ldFile.EndsWith("txt", StringComparison.OrdinalIgnoreCase))
            {
                log.Debug("AddFileContentToReport. Файл формата txt");
                string text;
                // The whole attachment text is read with the system default encoding. A byte-order
                // mark, if present, takes precedence.
                using (StreamReader sr = new StreamReader(ldFile, Encoding.Default, true))
                {
                    text = sr.ReadToEnd();
                }
                // The generated report is opened so the text can be written into it directly.
                object reportFile = rptFile;
                Word.Document doc = app.Documents.Open(ref reportFile, ref missing, ref missing,
                                         ref missing, ref missing, ref missing,
                                         ref missing, ref missing, ref missing,
                                         ref missing, ref missing, ref missing,
                                         ref missing, ref missing, ref missing,
                                         ref missing);
                // Paragraphs.Add inserts the new paragraph before the given range. Chaining it
                // three times from the first paragraph puts the new paragraphs ahead of the report
                // content, and the text lands there, above the summary.
                var paragraph = doc.Paragraphs[1];
                object paragraphRange = paragraph.Range;
                paragraph = doc.Paragraphs.Add(ref paragraphRange);
                paragraph.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                paragraphRange = paragraph.Range;
                paragraph = doc.Paragraphs.Add(ref paragraphRange);
                paragraph.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                paragraphRange = paragraph.Range;
                paragraph = doc.Paragraphs.Add(ref paragraphRange);
                paragraph.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                // The attachment text is written in 12pt Arial, not italic and not bold, aligned
                // left.
                paragraph.Range.Font.Size = 12;
                paragraph.Range.Font.Name = "Arial";
                paragraph.Range.Font.Italic = 0;
                paragraph.Range.Font.Bold = 0;
                paragraph.Range.Text = text;
                // The report file is saved in place and Word is closed. The returned path is the
                // report, which now also holds the text.
                doc.Save();
                app.Quit(ref missing, ref missing, ref missing);
                return rptFile;
            }

            log.Debug("AddFileContentToReport. Файл формата doc");
            // Any attachment that is not a txt file is opened as a Word document, and the report
            // is later pasted into it.
            object sourceFile = ldFile;
            Word.Document sourceDoc = app.Documents.Open(ref sourceFile, ref missing, ref missing,
                                     ref missing, ref missing, ref missing,
                                     ref missing, ref missing, ref missing,
                                     ref missing, ref missing, ref missing,
                                     ref missing, ref missing, ref missing,
                                     ref missing);
            // A protected attachment is copied into a new document. The original is closed without
            // saving, and the copy is saved under the same full path and format, so the file on
            // disk becomes the unprotected copy.
            if (sourceDoc.ProtectionType != Word.WdProtectionType.wdNoProtection)
            {
                log.Debug("AddFileContentToReport. Защищенный режим");
                Word.Document unprotectedDoc = app.Documents.Add(ref missing, ref missing, ref missing, ref missing);
                Word.Selection selection = app.Selection;
                sourceDoc.Range(ref missing, ref missing).Copy();
                selection.PasteAndFormat(Word.WdRecoveryType.wdFormatOriginalFormatting);
                // The full path and SaveFormat are read before Close, while sourceDoc is still
                // open.
                object fullName = Path.Combine(sourceDoc.Path, sourceDoc.Name);
                object saveFormat = sourceDoc.SaveFormat;
                //Закрываем исходный документ и сохраняем копию на его место.
                object saveChanges = false;
                sourceDoc.Close(ref saveChanges, ref missing, ref missing);
                unprotectedDoc.SaveAs(ref fullName, ref saveFormat, ref missing,
                                      ref missing, ref missing, ref missing,
                                      ref missing, ref missing, ref missing,
                                      ref missing, ref missing, ref missing,
                                      ref missing, ref missing, ref missing,
                                      ref missing);
                sourceDoc = unprotectedDoc;
            }

            //Вставляем содержимое отчёта в конец файла.
            Word.Paragraph lastParagraph = sourceDoc.Paragraphs[sourceDoc.Paragraphs.Count];
            object lastRange = lastParagraph.Range;
            lastParagraph = sourceDoc.Paragraphs.Add(ref lastRange);
            lastParagraph.Range.Select();
            Word.Selection target = app.Selection;
            object reportTemplate = rptFile;
            // Documents.Add with the report path as template creates a new document from the
            // report. Its whole range is copied and pasted at the selection with the original
            // formatting.
            Word.Document reportDoc = app.Documents.Add(ref reportTemplate, ref missing, ref missing, ref missing);
            reportDoc.Range(ref missing, ref missing).Copy();
            target.PasteAndFormat(Word.WdRecoveryType.wdFormatOriginalFormatting);
            // The attachment is saved and Word closed. The returned path is the attachment file,
            // which now ends with the report.
            sourceDoc.Save();
            app.Quit(ref missing, ref missing, ref missing);
            return ldFile;
        }

        /// <summary>
        /// Copies page settings from one document to another: paper size, margins, header and
        /// footer distances, and layout mode.
        /// </summary>
        private static void CopyPageSetup(Word.PageSetup source, Word.PageSetup target)
        {
            target.PaperSize = source.PaperSize;
            // Orientation is not assigned directly. TogglePortrait switches between portrait and
            // landscape, so it is called only when the two orientations differ.
            if (source.Orientation != target.Orientation)
            {
                target.TogglePortrait();
            }
            target.TopMargin = source.TopMargin;
            target.BottomMargin = source.BottomMargin;
            target.RightMargin = source.RightMargin;
            target.LeftMargin = source.LeftMargin;
            target.FooterDistance = source.FooterDistance;
            target.HeaderDistance = source.HeaderDistance;
            target.LayoutMode = source.LayoutMode;
        }

        /// <summary>
        /// Looks up the signature report template. Every failure shows its own message to owner, so
        /// callers only need to check the result.
        /// </summary>
        private static bool TryGetReport(IWin32Window owner, out IBusinessObject report)
        {
            report = null;
            // The template id comes from the ESignReportID option. Zero or a negative value means
            // no template is set.
            int reportId = Options.GetValueInt("ESignReportID");
            if (reportId <= 0)
            {
                GuiBase.ResourceMessageBox.ShowError(owner, "errMailEDSReportNotPointed");
                return false;
            }
            // The REPORTS vocabulary is looked up by the id as a CompoundKey. A null result means
            // the id matches no known template.
            report = VocabulariesLists.Instance["REPORTS"][(TalbeVia.CommonTypes.CompoundKey)reportId];
            if (report == null)
            {
                GuiBase.ResourceMessageBox.ShowError(owner, "errUnknownReportTemplate");
                return false;
            }
            return true;
        }
	}
}
