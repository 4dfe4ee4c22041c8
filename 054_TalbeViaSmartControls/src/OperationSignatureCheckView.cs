/*
 * Shows and prints the result of checking an operation's electronic signature, including the
 * signatures of its child objects. DisplayData checks the operation's own signature and its child
 * signatures and fills the result field, the text boxes, the embedded signature-details control
 * and the child-signature grid. It also fills the memo with translated messages. The grid calls
 * back when loading finishes, which adds a certificate button column and re-runs the child check.
 * PrintEDS reads the values already on screen and builds a Word document from them, so it reflects
 * the last DisplayData call. Bar items, the grid context menu and the details toggle open or show
 * related cards and certificates.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using Microsoft.Office.Interop.Word;
using application = Microsoft.Office.Interop.Word.Application;
using CTU = TalbeVia.CommonTypes.Utils;
using IBarManagerSafe = TalbeVia.SmartControls.Interfaces.IBarManagerSafe;
using IObjectListGridView = TalbeVia.SmartControls.Interfaces.IObjectListGridView;

#endregion

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Отображение результата проверки ЭП операции.
    /// </summary>
    public sealed class OperationSignatureCheckView : ProcessorView
    {
        /// <summary>
        /// Resource group for the captions in the printed Word report; the keys below are looked up
        /// in it with an empty default.
        /// </summary>
        private const string BusinessObjectsGroup = "BusinessObjectsGroup";

        /// <summary>
        /// Resource keys for the report captions and table headers. EDSCheckResult, EDSSignUser,
        /// EDSSerialNumber and EDSKeyID2 are shared by the legalization table and the
        /// child-signature table.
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
        private const string EDSOrganisation = "EDSOrganisation";
        private const string EDSCertificateNumber = "EDSCertificateNumber";
        private const string EDSChildObject = "EDSChildObject";
        private const string EDSChildObjectType = "EDSChildObjectType";
        private const string EDSCheckResult = "EDSCheckResult";
        private const string EDSSignDate = "EDSSignDate";
        private const string EDSSignUser = "EDSSignUser";
        private const string EDSSerialNumber = "EDSSerialNumber";
        private const string EDSKeyID2 = "EDSKeyID2";
        private const string EDSLegalize = "EDSLegalize";
        private const string EDSLegalizeDate = "EDSLegalizeDate";

        /// <summary>
        /// Names of the bar popup menu and bar item that InitializeBars fetches from the bar
        /// manager under this view's PetitionerID.
        /// </summary>
        private const string LinkedPopupMenu = "popupMenuLinked";
        private const string ViewContext = "contextEDSView";

        /// <summary>
        /// Context-menu item for the child-signature grid; its Enabled state is recomputed before
        /// each popup.
        /// </summary>
        private TalbeVia.GuiBase.IBarItem _contextView;
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl pnlDataControl;
        private DevExpress.XtraLayout.LayoutControl _dataLayoutControl;
        /// <summary>
        /// Shows the overall check result; PrintEDS copies its Text into the first report table.
        /// </summary>
        private TalbeVia.SmartControls.SignatureCheckResult _totalCheckResult;
        private DevExpress.XtraLayout.LayoutControlGroup _dataControlGroup;
        private DevExpress.XtraLayout.LayoutControlItem lblEDSResult;
        private DevExpress.XtraEditors.TextEdit txtEditDocumentTitle;
        private DevExpress.XtraLayout.LayoutControlItem lblDocName;
        private DevExpress.XtraEditors.TextEdit txtEditOperationType;
        private DevExpress.XtraLayout.LayoutControlItem lblOperation;
        private DevExpress.XtraEditors.DateEdit datEditOperationDate;
        private DevExpress.XtraLayout.LayoutControlItem lblActionDate;
        private DevExpress.XtraEditors.MemoEdit memEditDetails;
        private DevExpress.XtraLayout.LayoutControlItem _detailsControlItem;
        /// <summary>
        /// Grid of child-object signatures. A Certificate button column is added to it after its
        /// first successful load.
        /// </summary>
        private ObjectListGridView gridViewChildObjectSigns;
        private DevExpress.XtraLayout.LayoutControlItem lblLinkedEDS;
		private SimpleButton btnDetails;
		private LayoutControlItem _btnDetailsLayoutControlItem;
        private DevExpress.XtraLayout.EmptySpaceItem _btnDetailsEmptySpace;
		private LayoutControlItem lblEDSDetails;
        /// <summary>
        /// Shows the operation's own signature. PrintEDS takes user, organisation, key, certificate
        /// number, result and the legalization rows from its properties.
        /// </summary>
        private EDSDetails edsDetails;

        /// <summary>
        /// Конструктор класса <see cref="OperationSignatureCheckView"/>.
        /// </summary>
        public OperationSignatureCheckView()
        {
            // Controls must exist before the runtime setup below touches the grid and edsDetails;
            // in design mode the constructor stops after building them.
            InitializeComponent();

            if (GuiBase.WinFormsUtils.DesignModeRight)
            {
                return;
            }

            DisplayedObject = null;
            // The grid loads its data asynchronously relative to DisplayData, so the certificate
            // column and the child re-check run from this completion event.
            gridViewChildObjectSigns.LoadSucceedCompleted += OnGridLoadSucceedCompleted;
			// The caption is taken from FormsGroup with an empty default, replacing the
			// placeholder text set during control setup.
			edsDetails.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "grpOperationSignatureCheckResult", string.Empty);
		}

		/// <summary>
		/// Load mode name reported to the base view; it is a fixed value.
		/// </summary>
		protected override string LoadMode
		{
			get
			{
				return "EDS";
			}
		}

        /// <summary>
        /// Подготовить бары.
        /// </summary>
        /// <param name="manager">Менеджер баров.</param>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            // Manager is used right after the base call, so the base initialization runs first.
            base.InitializeBars(manager);

            // The popup menu and the context item are looked up by petitioner ID and fixed names
            // and are expected to exist in the bar manager for this view.
            PopupMenu childObjectSignPopupMenu = Manager.GetBarPopupMenu(
                PetitionerID, LinkedPopupMenu);
            childObjectSignPopupMenu.BeforePopup += popupMenuChildObjectSigns_BeforePopup;

            _contextView = Manager.GetBarItem(PetitionerID, ViewContext);
            _contextView.ItemClick += contextView_ItemClick;
            
            // Attaches the fetched popup menu to the child-signature grid, so right-clicking the
            // grid raises BeforePopup and then shows the context item.
            Manager.SetBarPopupMenuToGrid((IObjectListGridView) gridViewChildObjectSigns, childObjectSignPopupMenu);

			// The embedded details control sets up its own bars from the same manager.
			edsDetails.InitializeBars(manager);      
        }

        /// <summary>
        /// Отобразить данные из свойства <see cref="BaseView.DisplayedObject"/>.
        /// </summary>
        protected override void DisplayData()
        {
            // DisplayedObject is cast directly, so this view expects an Operation here.
            var oper = (BusinessObjects.Operation)DisplayedObject;

            // result is the overall verdict shown at the top, while operResult covers only the
            // operation's own signature and goes to edsDetails. resultDetails gathers resource
            // keys or exception messages that are translated at the end.
            TalbeVia.Security.Client.Interfaces.SignCheckResult result = TalbeVia.Security.Client.Interfaces.SignCheckResult.NoSign;
            TalbeVia.Security.Client.Interfaces.SignCheckResult operResult = TalbeVia.Security.Client.Interfaces.SignCheckResult.NoSign;
            var resultDetails = new System.Collections.Generic.List<string>();

            // signature stays null when security is disabled or CheckSignature throws, which also
            // skips the signer SID comparison below.
            TalbeVia.Security.Client.FullSignatureInfoEx signature = null;

            // With security enabled, the total starts as Success and only ever moves to OtherError. With
            // security disabled, both results stay NoSign and the memo shows the disabled notice.
            if (TalbeVia.Security.Client.SecurityContext.Current.Enabled)
            {
                result = TalbeVia.Security.Client.Interfaces.SignCheckResult.Success;
                try
                {
                    // FullSignatureInfo is read only after CheckSignature returns, so a throwing
                    // check leaves signature null.
                    operResult = oper.CheckSignature();
                    signature = oper.FullSignatureInfo;
                }
				catch (TalbeVia.Security.Client.SecurityClientException ex)
                {
                    // A security-client failure counts as OtherError for the operation's own
                    // signature, and its message is shown in the memo.
                    operResult = TalbeVia.Security.Client.Interfaces.SignCheckResult.OtherError;
                    resultDetails.Add(ex.Message);
                }

                // A failed or non-Success check of the operation's own signature makes the total an
                // error, but the child signatures are still checked.
                if (operResult != TalbeVia.Security.Client.Interfaces.SignCheckResult.Success)
                {
                    result = TalbeVia.Security.Client.Interfaces.SignCheckResult.OtherError;
                }

                try
                {
                    // Any child result other than Success only downgrades the total; operResult
                    // and the edsDetails display are not affected.
                    var childResult = oper.CheckChildSignatures();
                    if (childResult != TalbeVia.Security.Client.Interfaces.SignCheckResult.Success)
                    {
                        result = TalbeVia.Security.Client.Interfaces.SignCheckResult.OtherError;
                    }
                }
				catch (TalbeVia.BusinessObjects.Interfaces.Exceptions.BusinessLayerException ex)
                {
                    resultDetails.Add(ex.Message);
                    result = TalbeVia.Security.Client.Interfaces.SignCheckResult.OtherError;
                }
            }
            else
            {
                // Both results are set explicitly, and the disabled notice key is translated like
                // every other key below.
                result = operResult = TalbeVia.Security.Client.Interfaces.SignCheckResult.NoSign;
                resultDetails.Add("SS_RES_SECURITYSYSTEM_DISABLED");
            }

            // MEMBER and PhysicalUserID references are compared further down to decide whether the
            // operation was signed in deputy mode.
            TalbeVia.BusinessObjects.Interfaces.IIdentifiableBusinessObject member = oper.GetReference("MEMBER");

            TalbeVia.BusinessObjects.Interfaces.IIdentifiableBusinessObject physicalUser = oper.GetReference("PhysicalUserID");

            // If the signing SID differs from the recorded physical user, the signer is looked up
            // by SID as of the sign date. A hit replaces the displayed user. A miss marks both
            // results as OtherError with the SSWrongUserID key.
            if (signature != null && physicalUser.Attributes.GetString("SID") != signature.UserSignature.SID)
            {
                // The signer is searched by SID as of the signature's sign date, under the view's
                // Context.
                var signUser = TalbeVia.BusinessObjects.SignCheckHelper.GetUserBySID(signature.UserSignature.SID, signature.UserSignature.SignDate, Context);

                if (signUser == null)
                {
                    result = operResult = TalbeVia.Security.Client.Interfaces.SignCheckResult.OtherError;
                    resultDetails.Add("SSWrongUserID");
                }
                else
                {
                    physicalUser = signUser;
                }
            }

            // The overall verdict is shown before the remaining fields are filled.
            _totalCheckResult.Value = result;

            // The document-name row is hidden when the operation has no DocName attribute, and
            // shown and filled otherwise.
            if (oper.Attributes["DocName"] == null)
            {
                lblDocName.Visibility = LayoutVisibility.Never;
            }
            else
            {
                lblDocName.Visibility = LayoutVisibility.Always;
                txtEditDocumentTitle.Text = oper.Attributes.GetString("DocName");
            }

            txtEditOperationType.Text = oper.Attributes.GetString("Name");
            // EditValue takes the raw attribute; the date editor formats it with the general
            // date-time pattern "G".
            datEditOperationDate.EditValue = oper.Attributes["ExecDateTime"];

            string memberName = null;

            // When the signing physical user differs from the member, both names are combined.
            // With the fallback template "{0}/за {1}", a physical user named A signing for member
            // B gives "A/за B".
            if (physicalUser.ID != member.ID)
            {
                memberName = String.Format(TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "SignedInDeputyMode",
                                                    "{0}/за {1}"), physicalUser.Attributes.GetString("Name"), member.Attributes.GetString("Name"));
            }
            else
            {
                memberName = physicalUser.Attributes.GetString("Name");
            }

            // edsDetails receives operResult, not the total, so its result reflects only the
            // operation's own signature. The physical user's ID is converted to a Guid for it.
            edsDetails.DisplayInfo(operResult, TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(physicalUser.ID), memberName, physicalUser.Attributes.GetString("DepartmentName"), signature, true);

            // Binding the grid starts its load, which ends in OnGridLoadSucceedCompleted.
            gridViewChildObjectSigns.DisplayedObject = oper["OBJECTESIGNS"];

            // The "<< " prefix matches the expanded state used by btnDetails_Click. Each
            // DisplayData call resets the button text this way without changing the memo's
            // visibility.
            btnDetails.Text = "<< " + TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblDetails", btnDetails.Text);

            // Each entry is looked up in FormsGroup with itself as the default, so an exception
            // message that is not a resource key passes through unchanged.
            if (resultDetails.Count > 0)
            {
                for (int i = 0; i < resultDetails.Count; i++)
                {
                    resultDetails[i] = GuiBase.TalbeViaResourceManager.Instance.GetString(
                        "FormsGroup", resultDetails[i], resultDetails[i]);
                }
                memEditDetails.Text = CTU.StringUtils.Join(resultDetails);
            }
            else
            {
                // With no collected messages, the memo shows the SSOk text, falling back to the
                // key itself.
                memEditDetails.Text = GuiBase.TalbeViaResourceManager.Instance.GetString(
                    "FormsGroup", "SSOk", "SSOk");
            }
        
            // The base display runs after all fields are filled.
            base.DisplayData();
        }

        private void OnGridLoadSucceedCompleted(object sender, EventArgs e)
        {
            // Runs on every successful load; RegisterCertificateButton checks for an existing
            // column, so repeated loads do not add a second one.
            RegisterCertificateButton();

            // The re-check and the data-source refresh happen only when the grid's displayed
            // object is an Operation; otherwise only the column setup runs.
            BusinessObjects.Operation oper = gridViewChildObjectSigns.DisplayedObject as BusinessObjects.Operation;
            if (oper != null)
            {
                oper.CheckChildSignatures();
                gridViewChildObjectSigns.UpdateDataSource();
            }
        }

        /// <summary>
        /// Data control.
        /// </summary>
        protected override Control DataControl
        {
            // The base view uses this panel as its data area; it holds the whole layout control.
            get { return pnlDataControl; }
        }

		/// <summary>
		/// Печать результатов проверки ЭП.
		/// </summary>
        public void PrintEDS()
        {
            // Printing does nothing unless an Operation is displayed.
            if (!(DisplayedObject is BusinessObjects.Operation))
                return;

            application WordApp;
			try
			{
				// If Word cannot be started, any exception shows the errWord message and printing
				// stops with no document created.
				WordApp = new application();
			}
			catch
			{
				GuiBase.ResourceMessageBox.ShowError(this, "errWord");
				return;
			}
			// Word stays hidden while the document is built and is shown at the end.
			WordApp.Visible = false;

			// Missing fills the optional COM parameters of Documents.Add.
			object missing = System.Type.Missing;
			var doc = WordApp.Documents.Add(ref missing, ref missing, ref missing, ref missing);

			Paragraphs paragraphs = doc.Paragraphs;
			// Word collections are 1-based, so index 1 is the first paragraph of the new document,
			// which receives the report title.
			Paragraph titleParagraph = paragraphs[1];
			titleParagraph.Range.Text = TalbeViaResourceManager.Instance.GetString(
						BusinessObjectsGroup, EDSResultOper, string.Empty);
			titleParagraph.Range.Font.Size = 16;
			titleParagraph.Range.Font.Name = "Arial";
			titleParagraph.Range.Font.Italic = 1;
			titleParagraph.Range.Font.Bold = 0;
			titleParagraph.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;

			object space = System.Reflection.Missing.Value;
			// Two empty paragraphs are added after the title.
			doc.Paragraphs.Add(ref space);
			doc.Paragraphs.Add(ref space);
        
			// Document number, registration date and journal come from the operation's DOCUMENT
			// reference.
			var document = ((BusinessObjects.Operation)DisplayedObject).GetReference("DOCUMENT");
			var docAttrs = document.Attributes;

			// The font is switched back to 11pt, non-italic Arial on the first paragraph's range
			// before that range is used as the anchor for the first table.
			titleParagraph.Range.Font.Italic = 0;
			titleParagraph.Range.Font.Size = 11;
			titleParagraph.Range.Font.Name = "Arial";
			Range tableRange = titleParagraph.Range;
			object defaultTableBehavior = WdDefaultTableBehavior.wdWord9TableBehavior;
			object autoFitBehavior = WdAutoFitBehavior.wdAutoFitWindow;
			// A 4×2 table of caption and value pairs: overall result, document number,
			// registration date and journal.
			Table table = doc.Tables.Add(tableRange, 4, 2, ref defaultTableBehavior, ref autoFitBehavior);

			Range cellRange = table.Cell(1, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, EDSResult, string.Empty);
			cellRange = table.Cell(1, 2).Range;
			cellRange.Bold = 0;
			// The overall result is printed as the text currently shown in the result control, not
			// recomputed.
			cellRange.Text = _totalCheckResult.Text;

			cellRange = table.Cell(2, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, DocNumber, string.Empty);
			cellRange = table.Cell(2, 2).Range;
			cellRange.Text = docAttrs.GetString("Number");

			cellRange = table.Cell(3, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, RegDate, string.Empty);
			cellRange = table.Cell(3, 2).Range;
			cellRange.Text = docAttrs.GetString("RegistrationDate");

			cellRange = table.Cell(4, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, DocJournal, string.Empty);
			cellRange = table.Cell(4, 2).Range;
			cellRange.Text = docAttrs.GetString("JournalName");
			

			doc.Paragraphs.Add(ref space);
			doc.Paragraphs.Add(ref space);
        
			// Переходим в конец документа.
			object defaultTheme = WdUnits.wdStory;
			object moveType = WdMovementType.wdMove;
			// EndKey with wdStory moves the selection to the end of the document, so the next
			// table is appended after everything written so far.
			WordApp.Selection.EndKey(ref defaultTheme, ref moveType);


	      
			// A 7×2 operation table filled from the on-screen text boxes and edsDetails, so it
			// matches the last DisplayData call.
			Table operationTable = doc.Tables.Add(WordApp.Selection.Range, 7, 2, ref defaultTableBehavior,
										  ref autoFitBehavior);

			cellRange = operationTable.Cell(1, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, DocOper, string.Empty);
			cellRange = operationTable.Cell(1, 2).Range;
			cellRange.Text = txtEditOperationType.Text;

			cellRange = operationTable.Cell(2, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, DocOperDate, string.Empty);
			cellRange = operationTable.Cell(2, 2).Range;
			cellRange.Text = datEditOperationDate.Text;

			cellRange = operationTable.Cell(3, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, EDSUser, string.Empty);
			cellRange = operationTable.Cell(3, 2).Range;
			cellRange.Text = edsDetails.User;

			cellRange = operationTable.Cell(4, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, EDSOrganisation, string.Empty);
			cellRange = operationTable.Cell(4, 2).Range;
			cellRange.Text = edsDetails.Organisation;

			cellRange = operationTable.Cell(5, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, EDSKeyID, string.Empty);
			cellRange = operationTable.Cell(5, 2).Range;
			cellRange.Text = edsDetails.Key;

			cellRange = operationTable.Cell(6, 1).Range;
			cellRange.Text = TalbeViaResourceManager.Instance.GetString(
							BusinessObjectsGroup, EDSCertificateNumber, string.Empty);
			cellRange = operationTable.Cell(6, 2).Range;
			cellRange.Text = edsDetails.CertificateNumber;

			cellRange = operationTable.Cell(7, 1).Range;
            cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                        BusinessObjectsGroup, ResultOper, string.Empty);
			cellRange = operationTable.Cell(7, 2).Range;
			cellRange.Text = edsDetails.EDSResult;

            // The legalization table is printed only when edsDetails has legalization rows.
            if (edsDetails.LegalizeSignatures.Rows.Count > 0)
            {
                doc.Paragraphs.Add(ref space);
                // Переходим в конец документа.
                defaultTheme = WdUnits.wdStory;
                moveType = WdMovementType.wdMove;
                WordApp.Selection.EndKey(ref defaultTheme, ref moveType);

                // Row count is the data rows plus two, for the title row and the header row. For
                // example, 3 signatures give a 5×5 table with data in rows 3 to 5.
                Table legalizeSignaturesTable = doc.Tables.Add(WordApp.Selection.Range,
                                                               edsDetails.LegalizeSignatures.Rows.Count + 2, 5,
                                                               ref defaultTableBehavior,
                                                               ref autoFitBehavior);
                // Row 1 is merged from the right into one title cell. Each merge lowers the cell
                // count by one (5→4→3→2→1), so working leftward keeps the remaining cell indexes
                // valid.
                legalizeSignaturesTable.Cell(1, 4).Merge(legalizeSignaturesTable.Cell(1, 5));
                legalizeSignaturesTable.Cell(1, 3).Merge(legalizeSignaturesTable.Cell(1, 4));
                legalizeSignaturesTable.Cell(1, 2).Merge(legalizeSignaturesTable.Cell(1, 3));
                legalizeSignaturesTable.Cell(1, 1).Merge(legalizeSignaturesTable.Cell(1, 2));

                cellRange = legalizeSignaturesTable.Cell(1, 1).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSLegalize, string.Empty);

                cellRange = legalizeSignaturesTable.Cell(2, 1).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSCheckResult, string.Empty);

                cellRange = legalizeSignaturesTable.Cell(2, 2).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSLegalizeDate, string.Empty);

                cellRange = legalizeSignaturesTable.Cell(2, 3).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSSignUser, string.Empty);

                cellRange = legalizeSignaturesTable.Cell(2, 4).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSSerialNumber, string.Empty);

                cellRange = legalizeSignaturesTable.Cell(2, 5).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSKeyID2, string.Empty);

                // Enum values of the OBJECTESIGN CheckSign attribute, indexed by each row's
                // integer CheckSign to get the name that is then translated.
                var signEnumValues = TalbeVia.Repository.IRepositoryManagerExtender.GetAttribute(
                    BusinessObjects.Base.SessionContext.CurrentContext.RepositoryManager, "OBJECTESIGN",
                    "CheckSign").EnumValues;


                for (int i = 0; i < edsDetails.LegalizeSignatures.Rows.Count; i++)
                {
                    var row = edsDetails.LegalizeSignatures.Rows[i];

                    // Data rows start at table row 3, after the title and header rows.
                    cellRange = legalizeSignaturesTable.Cell(3 + i, 1).Range;
                    string checkResName = signEnumValues[DataSetTools.AsInt(row, "CheckSign")].StringValue;
                    // The enum name is translated in FormsGroup, falling back to the name itself.
                    cellRange.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", checkResName, checkResName);

                    cellRange = legalizeSignaturesTable.Cell(3 + i, 2).Range;
                    cellRange.Text = DataSetTools.AsString(row, "LegalizeDate");

                    cellRange = legalizeSignaturesTable.Cell(3 + i, 3).Range;
                    cellRange.Text = DataSetTools.AsString(row, "SignerName");

                    cellRange = legalizeSignaturesTable.Cell(3 + i, 4).Range;
                    cellRange.Text = DataSetTools.AsString(row, "CertificateNumber");

                    cellRange = legalizeSignaturesTable.Cell(3 + i, 5).Range;
                    cellRange.Text = DataSetTools.AsString(row, "KeyID");
                }
            }

            // Child-signature table with the same title-plus-header layout as the legalization
            // table, but six columns, the first being the object name.
            if (gridViewChildObjectSigns.gridView.RowCount > 0)
            {
                doc.Paragraphs.Add(ref space);
                // Переходим в конец документа.
                defaultTheme = WdUnits.wdStory;
                moveType = WdMovementType.wdMove;
                WordApp.Selection.EndKey(ref defaultTheme, ref moveType);

                Table childObjectSignsTable = doc.Tables.Add(WordApp.Selection.Range,
                                                               gridViewChildObjectSigns.gridView.RowCount + 2, 6,
                                                               ref defaultTableBehavior,
                                                               ref autoFitBehavior);
                // Row 1 is merged right-to-left into a single title cell, as in the legalization
                // table.
                childObjectSignsTable.Cell(1, 5).Merge(childObjectSignsTable.Cell(1, 6));
                childObjectSignsTable.Cell(1, 4).Merge(childObjectSignsTable.Cell(1, 5));
                childObjectSignsTable.Cell(1, 3).Merge(childObjectSignsTable.Cell(1, 4));
                childObjectSignsTable.Cell(1, 2).Merge(childObjectSignsTable.Cell(1, 3));
                childObjectSignsTable.Cell(1, 1).Merge(childObjectSignsTable.Cell(1, 2));

                cellRange = childObjectSignsTable.Cell(1, 1).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSChildObject, string.Empty);

                cellRange = childObjectSignsTable.Cell(2, 1).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSChildObjectType, string.Empty);

                cellRange = childObjectSignsTable.Cell(2, 2).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSCheckResult, string.Empty);

                cellRange = childObjectSignsTable.Cell(2, 3).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSSignDate, string.Empty);

                cellRange = childObjectSignsTable.Cell(2, 4).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSSignUser, string.Empty);

                cellRange = childObjectSignsTable.Cell(2, 5).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSSerialNumber, string.Empty);

                cellRange = childObjectSignsTable.Cell(2, 6).Range;
                cellRange.Font.Bold = 1;
                cellRange.Text = TalbeViaResourceManager.Instance.GetString(
                            BusinessObjectsGroup, EDSKeyID2, string.Empty);

                var signEnumValues = TalbeVia.Repository.IRepositoryManagerExtender.GetAttribute(
                    BusinessObjects.Base.SessionContext.CurrentContext.RepositoryManager, "OBJECTESIGN",
                    "CheckSign").EnumValues;


                // Each grid data row is read back through the grid view, so the rows follow the
                // grid's current order.
                for (int i = 0; i < gridViewChildObjectSigns.gridView.DataRowCount; i++)
                {
                    var row = gridViewChildObjectSigns.gridView.GetDataRow(i);

                    cellRange = childObjectSignsTable.Cell(3 + i, 1).Range;
                    cellRange.Text = DataSetTools.AsString(row, "ObjectName");

                    cellRange = childObjectSignsTable.Cell(3 + i, 2).Range;
                    string checkResName = signEnumValues[DataSetTools.AsInt(row, "CheckSign")].StringValue;
                    cellRange.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", checkResName, checkResName);

                    cellRange = childObjectSignsTable.Cell(3 + i, 3).Range;
                    cellRange.Text = DataSetTools.AsString(row, "SignDate");

                    cellRange = childObjectSignsTable.Cell(3 + i, 4).Range;
                    cellRange.Text = DataSetTools.AsString(row, "PhysicalUser");

                    cellRange = childObjectSignsTable.Cell(3 + i, 5).Range;
                    cellRange.Text = DataSetTools.AsString(row, "CertificateNumber");

                    cellRange = childObjectSignsTable.Cell(3 + i, 6).Range;
                    cellRange.Text = DataSetTools.AsString(row, "KeyID");
                }
            }

            doc.Paragraphs.Add(ref space);
            doc.Paragraphs.Add(ref space);
            // Переходим в конец документа.
            defaultTheme = WdUnits.wdStory;
            moveType = WdMovementType.wdMove;
            WordApp.Selection.EndKey(ref defaultTheme, ref moveType);

			// The closing "checked by" line in bold goes at the end of the document.
			Range checkedByRange = WordApp.Selection.Range;
        
			// The current user's name fills the CheckUser template; an empty name is used when
			// there is no current user.
			var cU = ((BusinessObjects.Interfaces.IObjectManager)BusinessObjects.ObjectManager.Instance).CurrentUser;

			// The template comes from BusinessObjectsGroup with an empty default, so a missing
			// resource yields an empty line.
			checkedByRange.Text =
				string.Format(TalbeViaResourceManager.Instance.GetString(
								BusinessObjectsGroup, CheckUser, string.Empty),
							  cU == null ? "" : cU.Name);
			checkedByRange.Font.Size = 11;
			checkedByRange.Font.Name = "Arial";
			checkedByRange.Font.Bold = 1;

			// Переходим в начало документа.
			defaultTheme = WdUnits.wdStory;
			moveType = WdMovementType.wdMove;
			// The selection returns to the start so the document opens at its top.
			WordApp.Selection.HomeKey(ref defaultTheme, ref moveType);

			WordApp.Visible = true;
			// A minimized Word window is restored before Activate brings it forward.
			if (WordApp.WindowState == WdWindowState.wdWindowStateMinimize)
				WordApp.WindowState = WdWindowState.wdWindowStateNormal;
			WordApp.Activate();
        }

		private void btnDetails_Click(object sender, EventArgs e)
		{
			// The toggle reads the memo item's current visibility, so it stays in step with
			// whatever state DisplayData left.
			bool expand = !_detailsControlItem.Visible;

			_detailsControlItem.Visibility = expand ? LayoutVisibility.Always : LayoutVisibility.Never;
			// "<< " marks the expanded state and ">> " the collapsed one; the caption falls back
			// to the current button text.
			btnDetails.Text = (expand ? "<< " : ">> ") + TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblDetails", btnDetails.Text);
		}

      	private void popupMenuChildObjectSigns_BeforePopup(object sender, CancelEventArgs e)
	    {
            // The view item is enabled only when the focused grid row is a data row.
            _contextView.Enabled = gridViewChildObjectSigns.Grid.IsDataRow(gridViewChildObjectSigns.Grid.FocusedRowHandle);
        }

        private void contextView_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenOperInfo();
        }

		/// <summary>
		/// Activating a grid row, wired during control setup, does the same as the context menu
		/// item.
		/// </summary>
		private void gridViewChildObjectSigns_ItemActivate(object sender, EventArgs e)
		{
			OpenOperInfo();
		}

        private void OpenOperInfo()
        {
            // Opens information for the focused grid row.
            BaseView.WindowManager.OpenOperInfo(gridViewChildObjectSigns.Grid.GetDataRow(gridViewChildObjectSigns.Grid.FocusedRowHandle), true);
        }

		private void RegisterCertificateButton()
		{
			// The column is looked up by name so that it is added only once, no matter how many
			// times the grid reloads.
			if (gridViewChildObjectSigns.Grid.Columns.ColumnByName("Certificate") == null)
			{
				// The text editor is disabled so the cell works only as a button.
				var repositoryItemButtonEdit =
					new RepositoryItemButtonEdit
						{
							AutoHeight = false,
							TextEditStyle = TextEditStyles.DisableTextEditor
						};

				Image B1Image = TalbeViaResourceManager.Instance.GetImage("FormsGroup", "Certificate", 16);
				repositoryItemButtonEdit.Buttons.Clear();
				// A single glyph button with a 16-pixel certificate image; clicking it goes to
				// OpenCert_ButtonClick.
				repositoryItemButtonEdit.Buttons.AddRange(new[]{new EditorButton(ButtonPredefines.Glyph, B1Image, (DevExpress.Utils.SuperToolTip)null)  { Enabled = true }  });
				repositoryItemButtonEdit.ButtonClick += OpenCert_ButtonClick;

				var gridColumn = new GridColumn()
									{
										Name = "Certificate"
									};

                // The column is added to the grid before its caption, position and editor are set.
                gridViewChildObjectSigns.Grid.Columns.Add(gridColumn);

				gridColumn.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCertificate");
				gridColumn.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
				gridColumn.Visible = true;
				// Placed at visible index 5 with a width of 60 pixels; FieldName binds it to the
				// rows' Certificate field.
				gridColumn.VisibleIndex = 5;
				gridColumn.Width = 60;
				gridColumn.ColumnEdit = repositoryItemButtonEdit;
				gridColumn.FieldName = "Certificate";
				gridColumn.OptionsColumn.AllowEdit = true;

				// The grid must be editable for the button to react, so every other column is made
				// non-editable to keep the data read-only.
				gridViewChildObjectSigns.Grid.OptionsBehavior.Editable = true;

				foreach (GridColumn obj in gridViewChildObjectSigns.Grid.Columns)
					if (obj != gridColumn)
						obj.OptionsColumn.AllowEdit = false;
			}
		}

		private void OpenCert_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
            // The click acts on the focused row, which is the row whose button was pressed.
            var row = gridViewChildObjectSigns.Grid.GetDataRow(gridViewChildObjectSigns.Grid.FocusedRowHandle);
			if (row != null)
			{
				// Only a byte-array Certificate value opens the certificate window; a null or
				// non-binary value does nothing.
				var certBinary = row["Certificate"] as byte[];
				if (certBinary != null)
				{
					BaseView.WindowManager.ShowCertificate(certBinary, new WindowInfo(this));
				}
			}
		}

		private void buttonDetails_Click(object sender, EventArgs e)
		{
			var oper = (BusinessObjects.Operation)DisplayedObject;
			// PhysicalUserID is stored as a decimal and converted to long to index the USERS
			// vocabulary, whose entry is opened as a card.
			long userId = (long) oper.Attributes.GetDecimal("PhysicalUserID");
			var user = BusinessObjects.VocabulariesLists.Instance["USERS"][userId];
			BaseView.WindowManager.OpenCard(user);
		}


		protected override void Dispose(bool disposing)
		{
			// Components are disposed only on explicit disposal, not during finalization.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and lays out the controls from top to bottom: result at y=0, document name at 24,
		/// operation at 48, date at 72, signature details at 96, child grid at 321, details button
		/// row at 441 and memo at 467. BeginInit and EndInit pairs bracket the setup so layout is
		/// applied once.
		/// </summary>
		private void InitializeComponent()
		{
			DevExpress.Utils.SerializableAppearanceObject appD = new DevExpress.Utils.SerializableAppearanceObject();
			this.edsDetails = new TalbeVia.SmartControls.EDSDetails();
			this.pnlDataControl = new DevExpress.XtraEditors.PanelControl();
			this._dataLayoutControl = new DevExpress.XtraLayout.LayoutControl();
			this.btnDetails = new DevExpress.XtraEditors.SimpleButton();
			this.gridViewChildObjectSigns = new TalbeVia.SmartControls.ObjectListGridView();
			this.memEditDetails = new DevExpress.XtraEditors.MemoEdit();
			this.datEditOperationDate = new DevExpress.XtraEditors.DateEdit();
			this.txtEditOperationType = new DevExpress.XtraEditors.TextEdit();
			this.txtEditDocumentTitle = new DevExpress.XtraEditors.TextEdit();
			this._totalCheckResult = new TalbeVia.SmartControls.SignatureCheckResult();
			this._dataControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
			this.lblEDSResult = new DevExpress.XtraLayout.LayoutControlItem();
			this.lblDocName = new DevExpress.XtraLayout.LayoutControlItem();
			this.lblOperation = new DevExpress.XtraLayout.LayoutControlItem();
			this.lblActionDate = new DevExpress.XtraLayout.LayoutControlItem();
			this._detailsControlItem = new DevExpress.XtraLayout.LayoutControlItem();
			this.lblEDSDetails = new DevExpress.XtraLayout.LayoutControlItem();
			this.lblLinkedEDS = new DevExpress.XtraLayout.LayoutControlItem();
			this._btnDetailsLayoutControlItem = new DevExpress.XtraLayout.LayoutControlItem();
			this._btnDetailsEmptySpace = new DevExpress.XtraLayout.EmptySpaceItem();
			((System.ComponentModel.ISupportInitialize)(this.pnlDataControl)).BeginInit();
			this.pnlDataControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._dataLayoutControl)).BeginInit();
			this._dataLayoutControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.memEditDetails.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.datEditOperationDate.Properties.CalendarTimeProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.datEditOperationDate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtEditOperationType.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtEditDocumentTitle.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._dataControlGroup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblEDSResult)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblDocName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblOperation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblActionDate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._detailsControlItem)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblEDSDetails)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lblLinkedEDS)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._btnDetailsLayoutControlItem)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._btnDetailsEmptySpace)).BeginInit();
			this.SuspendLayout();
			// 
			// lblNoElements
			// 
			this.lblNoElements.Size = new System.Drawing.Size(460, 610);
			// 
			// edsDetails
			// 
			this.edsDetails.Caption = "groupBoxEDSResult";
			this.edsDetails.DisplayedObject = null;
			this.edsDetails.Location = new System.Drawing.Point(10, 106);
			this.edsDetails.Margin = new System.Windows.Forms.Padding(0);
			this.edsDetails.Name = "edsDetails";
			this.edsDetails.ShowDetails = false;
			this.edsDetails.Size = new System.Drawing.Size(436, 225);
			this.edsDetails.TabIndex = 45;
			this.edsDetails.TabStop = false;
			// 
			// pnlDataControl
			// 
			this.pnlDataControl.Controls.Add(this._dataLayoutControl);
			this.pnlDataControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlDataControl.Location = new System.Drawing.Point(0, 0);
			this.pnlDataControl.Name = "pnlDataControl";
			this.pnlDataControl.Size = new System.Drawing.Size(460, 610);
			this.pnlDataControl.TabIndex = 1;
			// 
			// _dataLayoutControl
			// 
			this._dataLayoutControl.AllowCustomizationMenu = false;
			this._dataLayoutControl.Controls.Add(this.btnDetails);
			this._dataLayoutControl.Controls.Add(this.gridViewChildObjectSigns);
			this._dataLayoutControl.Controls.Add(this.memEditDetails);
			this._dataLayoutControl.Controls.Add(this.datEditOperationDate);
			this._dataLayoutControl.Controls.Add(this.txtEditOperationType);
			this._dataLayoutControl.Controls.Add(this.txtEditDocumentTitle);
			this._dataLayoutControl.Controls.Add(this._totalCheckResult);
			this._dataLayoutControl.Controls.Add(this.edsDetails);
			this._dataLayoutControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._dataLayoutControl.Location = new System.Drawing.Point(2, 2);
			this._dataLayoutControl.Name = "_dataLayoutControl";
			this._dataLayoutControl.Root = this._dataControlGroup;
			this._dataLayoutControl.Size = new System.Drawing.Size(456, 606);
			this._dataLayoutControl.TabIndex = 2;
			// 
			// btnDetails
			// 
			this.btnDetails.Location = new System.Drawing.Point(348, 453);
			this.btnDetails.Name = "btnDetails";
			this.btnDetails.Size = new System.Drawing.Size(96, 22);
			this.btnDetails.StyleController = this._dataLayoutControl;
			this.btnDetails.TabIndex = 18;
			this.btnDetails.Text = "btnDetails";
			this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
			// 
			// gridViewChildObjectSigns
			// 
			this.gridViewChildObjectSigns.AllowCustomizeColumns = true;
			this.gridViewChildObjectSigns.AllowFiltering = false;
			this.gridViewChildObjectSigns.AllowFindPanel = false;
			this.gridViewChildObjectSigns.AllowGrouping = false;
			this.gridViewChildObjectSigns.AllowMultipleSelection = false;
			this.gridViewChildObjectSigns.AllowSelectGroupRow = false;
			this.gridViewChildObjectSigns.AllowSorting = true;
			this.gridViewChildObjectSigns.BlankView = null;
			this.gridViewChildObjectSigns.ColumnSettingsConfigNodeName = null;
			this.gridViewChildObjectSigns.ConfigurationNode = null;
			this.gridViewChildObjectSigns.ConfigurationNodePrefix = null;
			this.gridViewChildObjectSigns.CurrentLoadModeName = "DefaultAttributesClient";
			this.gridViewChildObjectSigns.CurrentSchemaName = null;
			this.gridViewChildObjectSigns.DelaySelection = true;
			this.gridViewChildObjectSigns.DisabledGroupBox = false;
			this.gridViewChildObjectSigns.DisplayedGroupKey = new System.Guid("00000000-0000-0000-0000-000000000000");
			this.gridViewChildObjectSigns.DisplayedObject = null;
			this.gridViewChildObjectSigns.Editable = false;
			this.gridViewChildObjectSigns.ExtensionColumn = "Extension";
			this.gridViewChildObjectSigns.FileMode = false;
			this.gridViewChildObjectSigns.HasBlank = true;
			this.gridViewChildObjectSigns.IsProcessChangingGroups = false;
			this.gridViewChildObjectSigns.Location = new System.Drawing.Point(12, 349);
			this.gridViewChildObjectSigns.Name = "gridViewChildObjectSigns";
			this.gridViewChildObjectSigns.NameColumn = "Name";
			this.gridViewChildObjectSigns.NeedApplyFilters = false;
			this.gridViewChildObjectSigns.NeedRestoreFocus = false;
			this.gridViewChildObjectSigns.ObjectType = null;
			this.gridViewChildObjectSigns.ParentVocabulary = null;
			this.gridViewChildObjectSigns.RowFilter = "";
			this.gridViewChildObjectSigns.Size = new System.Drawing.Size(432, 100);
			this.gridViewChildObjectSigns.StatusBarVisible = true;
			this.gridViewChildObjectSigns.TabIndex = 17;
			this.gridViewChildObjectSigns.UseFilterParameterPanel = false;
			this.gridViewChildObjectSigns.ItemActivate += new System.EventHandler(this.gridViewChildObjectSigns_ItemActivate);
			// 
			// memEditDetails
			// 
			this.memEditDetails.Location = new System.Drawing.Point(12, 479);
			this.memEditDetails.Name = "memEditDetails";
			this.memEditDetails.Properties.ReadOnly = true;
			this.memEditDetails.Size = new System.Drawing.Size(432, 115);
			this.memEditDetails.StyleController = this._dataLayoutControl;
			this.memEditDetails.TabIndex = 9;
			this.memEditDetails.UseOptimizedRendering = true;
			// 
			// datEditOperationDate
			// 
			this.datEditOperationDate.EditValue = null;
			this.datEditOperationDate.Location = new System.Drawing.Point(78, 84);
			this.datEditOperationDate.Name = "datEditOperationDate";
			this.datEditOperationDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(null)), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), appD, "", null, null, true)});
			this.datEditOperationDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.datEditOperationDate.Properties.DisplayFormat.FormatString = "G";
			this.datEditOperationDate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
			this.datEditOperationDate.Properties.Mask.EditMask = "";
			this.datEditOperationDate.Properties.ReadOnly = true;
			this.datEditOperationDate.Size = new System.Drawing.Size(366, 20);
			this.datEditOperationDate.StyleController = this._dataLayoutControl;
			this.datEditOperationDate.TabIndex = 7;
			// 
			// txtEditOperationType
			// 
			this.txtEditOperationType.Location = new System.Drawing.Point(78, 60);
			this.txtEditOperationType.Name = "txtEditOperationType";
			this.txtEditOperationType.Properties.ReadOnly = true;
			this.txtEditOperationType.Size = new System.Drawing.Size(366, 20);
			this.txtEditOperationType.StyleController = this._dataLayoutControl;
			this.txtEditOperationType.TabIndex = 6;
			// 
			// txtEditDocumentTitle
			// 
			this.txtEditDocumentTitle.Location = new System.Drawing.Point(78, 36);
			this.txtEditDocumentTitle.Name = "txtEditDocumentTitle";
			this.txtEditDocumentTitle.Properties.ReadOnly = true;
			this.txtEditDocumentTitle.Size = new System.Drawing.Size(366, 20);
			this.txtEditDocumentTitle.StyleController = this._dataLayoutControl;
			this.txtEditDocumentTitle.TabIndex = 5;
			// 
			// _totalCheckResult
			// 
			this._totalCheckResult.Location = new System.Drawing.Point(78, 12);
			this._totalCheckResult.Name = "_totalCheckResult";
			this._totalCheckResult.Size = new System.Drawing.Size(366, 20);
			this._totalCheckResult.TabIndex = 4;
			// 
			// _dataControlGroup
			// 
			this._dataControlGroup.CustomizationFormText = "Root";
			this._dataControlGroup.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this._dataControlGroup.GroupBordersVisible = false;
			this._dataControlGroup.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.lblEDSResult,
            this.lblDocName,
            this.lblOperation,
            this.lblActionDate,
            this._detailsControlItem,
            this.lblEDSDetails,
            this.lblLinkedEDS,
            this._btnDetailsLayoutControlItem,
            this._btnDetailsEmptySpace});
			this._dataControlGroup.Location = new System.Drawing.Point(0, 0);
			this._dataControlGroup.Name = "Root";
			this._dataControlGroup.Size = new System.Drawing.Size(456, 606);
			this._dataControlGroup.Text = "Root";
			this._dataControlGroup.TextVisible = false;
			// 
			// lblEDSResult
			// 
			this.lblEDSResult.Control = this._totalCheckResult;
			this.lblEDSResult.CustomizationFormText = "lblEDSResult";
			this.lblEDSResult.Location = new System.Drawing.Point(0, 0);
			this.lblEDSResult.MaxSize = new System.Drawing.Size(0, 24);
			this.lblEDSResult.MinSize = new System.Drawing.Size(191, 24);
			this.lblEDSResult.Name = "lblEDSResult";
			this.lblEDSResult.Size = new System.Drawing.Size(436, 24);
			this.lblEDSResult.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lblEDSResult.Text = "lblEDSResult";
			this.lblEDSResult.TextSize = new System.Drawing.Size(63, 13);
			// 
			// lblDocName
			// 
			this.lblDocName.Control = this.txtEditDocumentTitle;
			this.lblDocName.CustomizationFormText = "lblDocName";
			this.lblDocName.Location = new System.Drawing.Point(0, 24);
			this.lblDocName.MaxSize = new System.Drawing.Size(0, 24);
			this.lblDocName.MinSize = new System.Drawing.Size(141, 24);
			this.lblDocName.Name = "lblDocName";
			this.lblDocName.Size = new System.Drawing.Size(436, 24);
			this.lblDocName.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lblDocName.Text = "lblDocName";
			this.lblDocName.TextSize = new System.Drawing.Size(63, 13);
			// 
			// lblOperation
			// 
			this.lblOperation.Control = this.txtEditOperationType;
			this.lblOperation.CustomizationFormText = "lblOperation";
			this.lblOperation.Location = new System.Drawing.Point(0, 48);
			this.lblOperation.MaxSize = new System.Drawing.Size(0, 24);
			this.lblOperation.MinSize = new System.Drawing.Size(141, 24);
			this.lblOperation.Name = "lblOperation";
			this.lblOperation.Size = new System.Drawing.Size(436, 24);
			this.lblOperation.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lblOperation.Text = "lblOperation";
			this.lblOperation.TextSize = new System.Drawing.Size(63, 13);
			// 
			// lblActionDate
			// 
			this.lblActionDate.Control = this.datEditOperationDate;
			this.lblActionDate.CustomizationFormText = "lblActionDate";
			this.lblActionDate.Location = new System.Drawing.Point(0, 72);
			this.lblActionDate.MaxSize = new System.Drawing.Size(0, 24);
			this.lblActionDate.MinSize = new System.Drawing.Size(141, 24);
			this.lblActionDate.Name = "lblActionDate";
			this.lblActionDate.Size = new System.Drawing.Size(436, 24);
			this.lblActionDate.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lblActionDate.Text = "lblActionDate";
			this.lblActionDate.TextSize = new System.Drawing.Size(63, 13);
			// 
			// _detailsControlItem
			// 
			this._detailsControlItem.Control = this.memEditDetails;
			this._detailsControlItem.CustomizationFormText = "_detailsControlItem";
			this._detailsControlItem.Location = new System.Drawing.Point(0, 467);
			this._detailsControlItem.MaxSize = new System.Drawing.Size(0, 119);
			this._detailsControlItem.MinSize = new System.Drawing.Size(127, 119);
			this._detailsControlItem.Name = "_detailsControlItem";
			this._detailsControlItem.Size = new System.Drawing.Size(436, 119);
			this._detailsControlItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this._detailsControlItem.Text = "_detailsControlItem";
			this._detailsControlItem.TextSize = new System.Drawing.Size(0, 0);
			this._detailsControlItem.TextToControlDistance = 0;
			this._detailsControlItem.TextVisible = false;
			// 
			// lblEDSDetails
			// 
			this.lblEDSDetails.Control = this.edsDetails;
			this.lblEDSDetails.CustomizationFormText = "lblEDSDetails";
			this.lblEDSDetails.Location = new System.Drawing.Point(0, 96);
			this.lblEDSDetails.MaxSize = new System.Drawing.Size(2400, 325);
			this.lblEDSDetails.MinSize = new System.Drawing.Size(50, 325);
			this.lblEDSDetails.Name = "lblEDSDetails";
			this.lblEDSDetails.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.lblEDSDetails.Size = new System.Drawing.Size(436, 225);
			this.lblEDSDetails.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.lblEDSDetails.Text = "lblEDSDetails";
			this.lblEDSDetails.TextSize = new System.Drawing.Size(0, 0);
			this.lblEDSDetails.TextToControlDistance = 0;
			this.lblEDSDetails.TextVisible = false;
			// 
			// lblLinkedEDS
			// 
			this.lblLinkedEDS.Control = this.gridViewChildObjectSigns;
			this.lblLinkedEDS.CustomizationFormText = "lblLinkedEDS";
			this.lblLinkedEDS.Location = new System.Drawing.Point(0, 321);
			this.lblLinkedEDS.Name = "lblLinkedEDS";
			this.lblLinkedEDS.Size = new System.Drawing.Size(436, 120);
			this.lblLinkedEDS.Text = "lblLinkedEDS";
			this.lblLinkedEDS.TextLocation = DevExpress.Utils.Locations.Top;
			this.lblLinkedEDS.TextSize = new System.Drawing.Size(63, 13);
			// 
			// _btnDetailsLayoutControlItem
			// 
			this._btnDetailsLayoutControlItem.Control = this.btnDetails;
			this._btnDetailsLayoutControlItem.ControlAlignment = System.Drawing.ContentAlignment.TopRight;
			this._btnDetailsLayoutControlItem.CustomizationFormText = "_btnDetailsLayoutControlItem";
			this._btnDetailsLayoutControlItem.Location = new System.Drawing.Point(336, 441);
			this._btnDetailsLayoutControlItem.Name = "_btnDetailsLayoutControlItem";
			this._btnDetailsLayoutControlItem.Size = new System.Drawing.Size(100, 26);
			this._btnDetailsLayoutControlItem.Text = "_btnDetailsLayoutControlItem";
			this._btnDetailsLayoutControlItem.TextSize = new System.Drawing.Size(0, 0);
			this._btnDetailsLayoutControlItem.TextToControlDistance = 0;
			this._btnDetailsLayoutControlItem.TextVisible = false;
			// 
			// _btnDetailsEmptySpace
			// 
			this._btnDetailsEmptySpace.AllowHotTrack = false;
			this._btnDetailsEmptySpace.CustomizationFormText = "_btnDetailsEmptySpace";
			this._btnDetailsEmptySpace.Location = new System.Drawing.Point(0, 441);
			this._btnDetailsEmptySpace.MaxSize = new System.Drawing.Size(0, 26);
			this._btnDetailsEmptySpace.MinSize = new System.Drawing.Size(10, 26);
			this._btnDetailsEmptySpace.Name = "_btnDetailsEmptySpace";
			this._btnDetailsEmptySpace.Size = new System.Drawing.Size(336, 26);
			this._btnDetailsEmptySpace.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this._btnDetailsEmptySpace.Text = "_btnDetailsEmptySpace";
			this._btnDetailsEmptySpace.TextSize = new System.Drawing.Size(0, 0);
			// 
			// OperationSignatureCheckView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlDataControl);
			this.Name = "OperationSignatureCheckView";
			this.Size = new System.Drawing.Size(460, 610);
			this.Controls.SetChildIndex(this.lblNoElements, 0);
			this.Controls.SetChildIndex(this.pnlDataControl, 0);
			((System.ComponentModel.ISupportInitialize)(this.pnlDataControl)).EndInit();
			this.pnlDataControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._dataLayoutControl)).EndInit();
			this._dataLayoutControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.memEditDetails.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.datEditOperationDate.Properties.CalendarTimeProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.datEditOperationDate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtEditOperationType.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtEditDocumentTitle.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._dataControlGroup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblEDSResult)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblDocName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblOperation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblActionDate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._detailsControlItem)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblEDSDetails)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lblLinkedEDS)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._btnDetailsLayoutControlItem)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._btnDetailsEmptySpace)).EndInit();
			this.ResumeLayout(false);
		}
    }
}
