/*
 * Edits an IniParametrs object through a tabbed settings dialog. On Load, LoadProperties copies
 * the object's fields into the controls, and SaveProperties copies them back. The OK and Apply
 * buttons both save, then hand the object to the callback given to the constructor. Most edit
 * handlers route through the Change property, which enables Apply until the next save.
 * ImageIniParametrs, BatchFlag and ImgTransmiter are public and must be set before the form loads.
 * Profile buttons swap ProfileOptions and reload every control. The barcode tab turns a mouse
 * rectangle drawn on a scaled page preview into paper units through PaperKoef.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using GarroTor.Logic;
using GarroTor.Logic.Interface;

namespace GarroTor
{
    public partial class PropertiesForm : XtraForm
    {
        /// <summary>
        /// Supplies the WIA or TWAIN scanner objects used only for picking a source in
        /// SelectTwaiSourcebuttonEdit_Click.
        /// </summary>
        private ImagePlaginFactory plaginFactory;
        /// <summary>
        /// Owner form used by ExportToClick to check the connection and to connect before the
        /// export dialog opens.
        /// </summary>
        private IMainForm ParentFormLI;
        /// <summary>
        /// Backing field for Change; write it through the property so the Apply button stays in
        /// step.
        /// </summary>
        private bool FChange;
        /// <summary>
        /// The settings being edited; callers replace this instance before showing the form, and
        /// every save writes into it in place.
        /// </summary>
        public IniParametrs ImageIniParametrs = new IniParametrs();
        public IntPtr Hnd;
        /// <summary>
        /// Must be assigned before ExportToClick or ChooseDelo run, since both call it without a
        /// null check.
        /// </summary>
        public Transmitter ImgTransmiter;
        /// <summary>
        /// Read only in LoadProperties: when false, the batch, export and recognition pages are
        /// hidden and the template preview is not built.
        /// </summary>
        public bool BatchFlag;
        /// <summary>
        /// Optional callback; OK and Apply invoke it after saving only when it is not null.
        /// </summary>
        private readonly Action<IniParametrs> _updateParamsAction;

        /// <summary>
        /// Unsaved-edits flag; the setter mirrors it onto ConfirmButton.Enabled, so Apply is usable
        /// only while edits are pending.
        /// </summary>
        public bool Change
        {
            get => FChange;
            set
            {
                if (!value)
                    ConfirmButton.Enabled = false;
                else
                    ConfirmButton.Enabled = true;
                FChange = value;
            }
        }

        /// <summary>
        /// InitializeComponent must run before any control is touched, which is why the icon is set
        /// on the line after it.
        /// </summary>
        public PropertiesForm(IMainForm form, ImagePlaginFactory factory, Action<IniParametrs> updateFunction)
        {
            plaginFactory = factory;
            ParentFormLI = form;
            _updateParamsAction = updateFunction;
            InitializeComponent();
            AutocorrectionPromptImageEdit.Image = SystemIcons.Information.ToBitmap();
        }

        /// <summary>
        /// Only refreshes the caption from CurrentProfileName; called on Load and after a profile
        /// switch.
        /// </summary>
        private void LoadProfiles()
        {
            CurrentProfileLbl.Text = "Текущий профиль: " + ImageIniParametrs.CurrentProfileName;
        }

        /// <summary>
        /// Selects the scan tab first, overriding the save tab chosen in the designer, then fills
        /// the controls from ImageIniParametrs.
        /// </summary>
        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            LoadProfiles();
            PropertiesTabControl.SelectedTabPage = ScanTabPage;
            LoadProperties();
        }

        /// <summary>
        /// Pushes every setting into its control. Assigning control values raises the same change
        /// handlers that user edits do, so callers that need a clean state reset Change afterwards.
        /// </summary>
        private void LoadProperties()
        {
            // Batch mode shows the file-name template preview and sets whether the default button
            // is enabled; otherwise three tabs are hidden, but their controls are still filled
            // below.
            if (BatchFlag)
            {
                SetLikeTemplate();
                CheckDefaultTemplate();
            }
            else
            {
                PacketScanPage.PageVisible = false;
                ExportPage.PageVisible = false;
                RecognizePage.PageVisible = false;
            }

            // true maps to item 0 ("first page") and false to item 1; SaveProperties reverses this
            // mapping.
            if (ImageIniParametrs.ViewFirstOrLastPageAfterScan)
                SelectShownPageComboBoxEdit.SelectedIndex = 0;
            else
                SelectShownPageComboBoxEdit.SelectedIndex = 1;
            BrightnesstrackBarControl.Value = ImageIniParametrs.Brightness;
            ContrasttrackBarControl.Value = ImageIniParametrs.Contrast;
            // The text boxes are filled from the track bars rather than from the stored values, so
            // they show whatever value the track bar accepted.
            BrightnessTE.Text = Convert.ToString(BrightnesstrackBarControl.Value);
            ContrastTE.Text = Convert.ToString(ContrasttrackBarControl.Value);
            ShowScanPropertiesCheckEdit.Checked = ImageIniParametrs.ShowScannerOptions;
            ActiveScanCheckEdit.Checked = ImageIniParametrs.ActiveScanMode;
            // The active and compulsory scan options are usable only while the scanner options
            // dialog is shown; ShowScanPropertiesCheckEdit_CheckedChanged keeps this rule on later
            // toggles.
            ActiveScanCheckEdit.Enabled = ShowScanPropertiesCheckEdit.Checked;
            CompulsoryScanningCheckEdit.Enabled = ShowScanPropertiesCheckEdit.Checked;
            CompulsoryScanningCheckEdit.Checked = ImageIniParametrs.CompulsoryScanning;
            DuplexCheckEdit.Checked = ImageIniParametrs.Duplex;
            RotateScanComboBoxEdit.SelectedIndex = ImageIniParametrs.RotateScanPaper;
            ColorModelCbx.SelectedIndex = ImageIniParametrs.ConvertColorTo;
            // Item 2 is the third colour model entry; ColorModelChanged applies the same rule and
            // disables brightness and contrast when it is selected.
            if (ColorModelCbx.SelectedIndex == 2)
            {
                BrightnessTE.Enabled = false;
                BrightnesstrackBarControl.Enabled = false;
                ContrastTE.Enabled = false;
                ContrasttrackBarControl.Enabled = false;
            }
            UnskewCheckEdit.Checked = ImageIniParametrs.AutoDeskew;
            trancateСheckEdit.Checked = ImageIniParametrs.Crop;
            ShowProfilesWindowEdit.Checked = ImageIniParametrs.ShowProfilesWindow;

            PDFcheckBox.Checked = ImageIniParametrs.SavePdf;
            BMPcheckBox.Checked = ImageIniParametrs.SaveBmp;
            TIFFcheckBox.Checked = ImageIniParametrs.SaveTiff;
            JPEGcheckBox.Checked = ImageIniParametrs.SaveJpeg;
            GIFcheckBox.Checked = ImageIniParametrs.SaveGif;
            PNGcheckBox.Checked = ImageIniParametrs.SavePng;
            HideDialogChk.Checked = ImageIniParametrs.HideSaveToTalbeViaDialog;
            // The protocol is matched by item text, so a stored value other than the two listed
            // items leaves no selection.
            ProtocolSelectBox.SelectedItem = ImageIniParametrs.ScannerProtocol;
            SelectTwaiSourcebuttonEdit.Text = ImageIniParametrs.ScannerName;
            WorkPathButtonEdit.Text = ImageIniParametrs.TempDir;
            PaperSixeCbx.SelectedIndex = ImageIniParametrs.TypeScanPaper;
            RezolutionCbx.SelectedIndex = ImageIniParametrs.ScanerResolution;

            ControlMaxFileSizeCbx.SelectedIndex = ImageIniParametrs.ControlMaxFileSize;
            MaxFileSizeTE.Text = Convert.ToString(ImageIniParametrs.MaxFileSize);
            TiffCompressionCbx.SelectedIndex = ImageIniParametrs.Tiffcompression;
            TwainCompressionCbx.SelectedIndex = ImageIniParametrs.TwainScanCompression;
            TwainImageFilecbx.SelectedIndex = ImageIniParametrs.TwainScanImageFileCompression;
            FileNameCbx.Text = ImageIniParametrs.DefaultFileName;

            // Both page-count fields start disabled, and the switch below enables only the one
            // that belongs to the stored batch mode.
            teCountPages.Enabled = false;
            teEmtyPagePersent.Enabled = false;
            trbPdfQuality.CurentValue = ImageIniParametrs.PdfQuality;
            {
                // Modes 1, 2 and 3 select the matching radio button; any other value keeps the
                // designer default, rbOneDocument.
                switch (ImageIniParametrs.PacketsSanregim)
                {
                    case 1:
                        rbOneDocument.Checked = true;
                        break;
                    case 2:
                        rbwithEmptyPageDocument.Checked = true;
                        teEmtyPagePersent.Enabled = true;
                        break;
                    case 3:
                        rbFixPageCount.Checked = true;
                        teCountPages.Enabled = true;
                        break;
                }

                teCountPages.Text = ImageIniParametrs.CountPageinDocument.ToString();
                teEmtyPagePersent.Text = ImageIniParametrs.EmtpyPagePersentWhitePixels.ToString();
                cbFormatManyPage.SelectedIndex = ImageIniParametrs.FormatFileMultiPageDoc;
                cbFormatFileOnePage.SelectedIndex = ImageIniParametrs.FormatFileOnePageDoc;
                RecognizeSystemBtn.SelectedIndex = ImageIniParametrs.RecognizeSystem;
                // A file format can be chosen only with recognition system index 2; for any other
                // system, format index 1 is forced, as in RecognizeSystemBtn_EditValueChanged and
                // SaveProperties.
                if (ImageIniParametrs.RecognizeSystem == 2)
                    RecognizeFileFormatBtn.SelectedIndex = ImageIniParametrs.RecognizedFileFormat;
                else
                    RecognizeFileFormatBtn.SelectedIndex = 1;
                // The journal and case ids ride in the Tag of their button edits until
                // SaveProperties converts them back with Convert.ToInt32.
                ExportToJournalBtn.Tag = ImageIniParametrs.ExportJournalID;
                DeloBtn.Tag = ImageIniParametrs.DeloID;
                DelFilesAfterExport.Checked = ImageIniParametrs.DelFileAfterExport;
                ConvertToPdfCEdt.Checked = ImageIniParametrs.ConvertToPdfBeforExport;
                AutoConnectCedt.Checked = ImageIniParametrs.AutoConnectFlag;
                // Comments goes only into the box of the selected export mode (1 case, 2 journal
                // with case, 3 journal), and the other boxes are cleared.
                switch (ImageIniParametrs.SelectDossierMode)
                {
                    case 1:
                        DeloRB.Checked = true;
                        ExportJournalWithDeloBtnEd.Text = "";
                        ExportToJournalBtn.Text = "";
                        DeloBtn.Text = ImageIniParametrs.Comments;
                        break;
                    case 2:
                        ExportJournalWithDeloRB.Checked = true;
                        ExportJournalWithDeloBtnEd.Text = ImageIniParametrs.Comments;
                        ExportToJournalBtn.Text = "";
                        DeloBtn.Text = "";
                        break;
                    case 3:
                        ExportToJournalRB.Checked = true;
                        ExportJournalWithDeloBtnEd.Text = "";
                        ExportToJournalBtn.Text = ImageIniParametrs.Comments;
                        DeloBtn.Text = "";
                        break;
                }
            }

            // Re-applies the enabled state of the three export boxes for the checked radio; this
            // also writes SelectDossierMode and sets Change.
            if (BatchFlag) RadioBoxChange();

            // A stored area is restored only when both width and height are nonzero; the selection
            // points are scaled from paper units to preview pixels.
            if (ImageIniParametrs.BarcodeWidth != 0 && ImageIniParametrs.BarcodeHeight != 0)
            {
                X1TE.Text = ImageIniParametrs.BarcodeX.ToString();
                Y1TE.Text = ImageIniParametrs.BarcodeY.ToString();
                WidthTE.Text = ImageIniParametrs.BarcodeWidth.ToString();
                HeightTE.Text = ImageIniParametrs.BarcodeHeight.ToString();
            
                // With PaperKoef 2, BarcodeX 15 and width 25, the points land at pixel 30 and 80;
                // SaveProperties divides by the same factor to get 15 and 25 back.
                _msPoint1.X = (int)Math.Round(ImageIniParametrs.BarcodeX * PaperKoef);
                _msPoint1.Y = (int)Math.Round(ImageIniParametrs.BarcodeY * PaperKoef);

                _msPoint2.X = (int)Math.Round((ImageIniParametrs.BarcodeX + ImageIniParametrs.BarcodeWidth) * PaperKoef);
                _msPoint2.Y = (int)Math.Round((ImageIniParametrs.BarcodeY + ImageIniParametrs.BarcodeHeight) * PaperKoef);
            }
            // Page 0 counts as unset and leaves the page box as it is.
            if (ImageIniParametrs.BarcodePageNum != 0)
            {
                PageTE.Text = ImageIniParametrs.BarcodePageNum.ToString();
            }
            BarCodeAutoScan.Checked = ImageIniParametrs.BarcodeScanAuto;
            // Resizes the page preview for the loaded paper size; the barcode points above depend
            // only on panelControl1, so they stay valid after the resize.
            UpdatePaperPreview();
        }

        /// <summary>
        /// Copies every control back into ImageIniParametrs and ends by clearing Change, which
        /// disables Apply.
        /// </summary>
        private void SaveProperties()
        {
            if (SelectShownPageComboBoxEdit.SelectedIndex == 0)
                ImageIniParametrs.ViewFirstOrLastPageAfterScan = true;
            else
                ImageIniParametrs.ViewFirstOrLastPageAfterScan = false;

            ImageIniParametrs.PdfQuality = trbPdfQuality.CurentValue;
            ImageIniParametrs.Brightness = BrightnesstrackBarControl.Value;
            ImageIniParametrs.Contrast = ContrasttrackBarControl.Value;
            ImageIniParametrs.ShowScannerOptions = ShowScanPropertiesCheckEdit.Checked;
            ImageIniParametrs.ActiveScanMode = ActiveScanCheckEdit.Checked;
            ImageIniParametrs.CompulsoryScanning = CompulsoryScanningCheckEdit.Checked;
            ImageIniParametrs.Duplex = DuplexCheckEdit.Checked;
            ImageIniParametrs.RotateScanPaper = RotateScanComboBoxEdit.SelectedIndex;
            ImageIniParametrs.ConvertColorTo = ColorModelCbx.SelectedIndex;
            ImageIniParametrs.AutoDeskew = UnskewCheckEdit.Checked;
            ImageIniParametrs.ShowProfilesWindow = ShowProfilesWindowEdit.Checked;
            ImageIniParametrs.Crop = trancateСheckEdit.Checked;
            ImageIniParametrs.TypeScanPaper = PaperSixeCbx.SelectedIndex;
            ImageIniParametrs.SavePdf = true;
            ImageIniParametrs.SaveBmp = true;
            ImageIniParametrs.SaveTiff = true;
            ImageIniParametrs.SaveJpeg = true;
            ImageIniParametrs.SaveGif = true;
            ImageIniParametrs.SavePng = true;
            ImageIniParametrs.ScannerName = SelectTwaiSourcebuttonEdit.Text;
            ImageIniParametrs.ScannerProtocol = ProtocolSelectBox.SelectedItem.ToString();
            ImageIniParametrs.TempDir = WorkPathButtonEdit.Text;
            ImageIniParametrs.ScanerResolution = RezolutionCbx.SelectedIndex;
            ImageIniParametrs.ControlMaxFileSize = ControlMaxFileSizeCbx.SelectedIndex;
            ImageIniParametrs.HideSaveToTalbeViaDialog = HideDialogChk.Checked;
            ImageIniParametrs.DefaultFileName = FileNameCbx.Text;

            // When none of the three radios is checked, PacketsSanregim keeps its previous value.
            if (rbOneDocument.Checked)
                ImageIniParametrs.PacketsSanregim = 1;
            else if (rbwithEmptyPageDocument.Checked)
                ImageIniParametrs.PacketsSanregim = 2;
            else if (rbFixPageCount.Checked)
                ImageIniParametrs.PacketsSanregim = 3;

            ImageIniParametrs.CountPageinDocument = Convert.ToInt32(teCountPages.Text);

            // Values from 0 to 99 are kept and anything else becomes 99: 150 is stored as 99, and
            // so is -5. The single & evaluates both conversions.
            if (Convert.ToInt32(teEmtyPagePersent.Text) >= 0 & Convert.ToInt32(teEmtyPagePersent.Text) < 100)
            {
                ImageIniParametrs.EmtpyPagePersentWhitePixels = Convert.ToInt32(teEmtyPagePersent.Text);
            }
            else
            {
                ImageIniParametrs.EmtpyPagePersentWhitePixels = 99;
            }

            ImageIniParametrs.FormatFileMultiPageDoc = cbFormatManyPage.SelectedIndex;
            ImageIniParametrs.FormatFileOnePageDoc = cbFormatFileOnePage.SelectedIndex;
            ImageIniParametrs.RecognizeSystem = RecognizeSystemBtn.SelectedIndex;
            // Mirrors the rule in LoadProperties: format index 1 is stored unless recognition
            // system 2 is selected.
            if (ImageIniParametrs.RecognizeSystem == 2)
                ImageIniParametrs.RecognizedFileFormat = RecognizeFileFormatBtn.SelectedIndex;
            else
                ImageIniParametrs.RecognizedFileFormat = 1;

            ImageIniParametrs.ExportJournalID = Convert.ToInt32(ExportToJournalBtn.Tag);
            ImageIniParametrs.DeloID = Convert.ToInt32(DeloBtn.Tag);
            ImageIniParametrs.ExportJournalName = ExportToJournalBtn.Text;
            ImageIniParametrs.DeloName = DeloBtn.Text;
            // This switch reads SelectDossierMode as RadioBoxChange last left it, which tracks the
            // checked radio. It replaces ids and names with the defaults and comments gathered by
            // ExportToClick for that mode.
            switch (ImageIniParametrs.SelectDossierMode)
            {
                case 1:
                    ImageIniParametrs.DeloID = ImageIniParametrs.DefRid;
                    ImageIniParametrs.ExportJournalName = ImageIniParametrs.Comments;
                    ImageIniParametrs.DeloName = ImageIniParametrs.Comments;
                    break;
                case 2:
                    ImageIniParametrs.ExportJournalID = ImageIniParametrs.DefJournalId;
                    ImageIniParametrs.DeloID = ImageIniParametrs.DefRid;
                    ImageIniParametrs.ExportJournalName = ImageIniParametrs.Comments;
                    ImageIniParametrs.DeloName = ImageIniParametrs.Comments;
                    break;
                case 3:
                    ImageIniParametrs.ExportJournalID = ImageIniParametrs.DefJournalId;
                    ImageIniParametrs.ExportJournalName = ImageIniParametrs.Comments;
                    ImageIniParametrs.DeloName = ImageIniParametrs.Comments;
                    break;
            }

            ImageIniParametrs.DelFileAfterExport = DelFilesAfterExport.Checked;
            ImageIniParametrs.ConvertToPdfBeforExport = ConvertToPdfCEdt.Checked;
            ImageIniParametrs.AutoConnectFlag = AutoConnectCedt.Checked;

            // Text shorter than 15 characters that fits an int is parsed. Anything else is stored
            // as 999999999, and the box is rewritten to match.
            if (MaxFileSizeTE.Text.Length < 15 && Convert.ToInt64(MaxFileSizeTE.Text) <= int.MaxValue
                && Convert.ToInt64(MaxFileSizeTE.Text) >= int.MinValue)
            {
                ImageIniParametrs.MaxFileSize = Convert.ToInt32(MaxFileSizeTE.Text);
            }
            else
            {
                ImageIniParametrs.MaxFileSize = 999999999;
                MaxFileSizeTE.Text = ImageIniParametrs.MaxFileSize.ToString();
            }
            // The three compression lists store their selected index, not their text.
            ImageIniParametrs.Tiffcompression = TiffCompressionCbx.SelectedIndex;
            ImageIniParametrs.TwainScanCompression = TwainCompressionCbx.SelectedIndex;
            ImageIniParametrs.TwainScanImageFileCompression = TwainImageFilecbx.SelectedIndex;

            // The mode and Comments are taken from the checked radio and the text of its own box,
            // after the switch above has used the earlier Comments.
            if (DeloRB.Checked)
            {
                ImageIniParametrs.SelectDossierMode = 1;
                ImageIniParametrs.Comments = DeloBtn.Text;
            }
            else if (ExportJournalWithDeloRB.Checked)
            {
                ImageIniParametrs.SelectDossierMode = 2;
                ImageIniParametrs.Comments = ExportJournalWithDeloBtnEd.Text;
            }
            else if (ExportToJournalRB.Checked)
            {
                ImageIniParametrs.SelectDossierMode = 3;
                ImageIniParametrs.Comments = ExportToJournalBtn.Text;
            }

            // All four area boxes must be non-empty; clearing them with CleanSettingButton_Click
            // makes the save write a zero area.
            if (!string.IsNullOrEmpty(X1TE.Text) &&
                !string.IsNullOrEmpty(Y1TE.Text) &&
                !string.IsNullOrEmpty(WidthTE.Text) &&
                !string.IsNullOrEmpty(HeightTE.Text))
            {
                // The pixel rectangle is divided by PaperKoef: a rectangle from 30,40 to 80,100 at
                // factor 2 stores X 15, Y 20, width 25 and height 30.
                ImageIniParametrs.BarcodeX = (int)Math.Round((MouseRectangle.Left / PaperKoef));
                ImageIniParametrs.BarcodeY = (int)Math.Round((MouseRectangle.Top / PaperKoef));
                ImageIniParametrs.BarcodeWidth = (int)Math.Round((MouseRectangle.Width / PaperKoef));
                ImageIniParametrs.BarcodeHeight = (int)Math.Round((MouseRectangle.Height / PaperKoef));
                // The fractions are relative to the page preview size, so a left edge of 30 on a
                // 96-pixel-wide panel gives BarCodeXF 0.3125. A zero-sized panel skips them and
                // keeps the old fractions.
                if (pagePanel.Width != 0 && pagePanel.Height != 0)
                {
                    ImageIniParametrs.BarCodeXF = (float)MouseRectangle.Left / (float)pagePanel.Width;
                    ImageIniParametrs.BarCodeYF = (float)MouseRectangle.Top / (float)pagePanel.Height;
                    ImageIniParametrs.BarCodeWidthF = (float)MouseRectangle.Width / (float)pagePanel.Width;
                    ImageIniParametrs.BarCodeHeightF = (float)MouseRectangle.Height / (float)pagePanel.Height;
                }
            }
            else
            {
                ImageIniParametrs.BarcodeX = 0;
                ImageIniParametrs.BarcodeY = 0;
                ImageIniParametrs.BarcodeWidth = 0;
                ImageIniParametrs.BarcodeHeight = 0;
            }
            // An empty page box leaves BarcodePageNum unchanged; the box's mask allows digits
            // only.
            if (!string.IsNullOrEmpty(PageTE.Text))
            {
                ImageIniParametrs.BarcodePageNum = int.Parse(PageTE.Text);
            }
            ImageIniParametrs.BarcodeScanAuto = BarCodeAutoScan.Checked;
            Change = false;
        }

        /// <summary>
        /// Renders the name template with the current date and time into the preview label; it is
        /// called after any of the six template values changes.
        /// </summary>
        private void SetLikeTemplate()
        {
            lbTemplateName.Text = FileTemplateCalculate.GetTemplate(ImageIniParametrs.Template, ImageIniParametrs.Numdoc,
                ImageIniParametrs.Step, ImageIniParametrs.Number,
                DateTime.Now, ImageIniParametrs.FormatDate,
                ImageIniParametrs.FormatTime,
                ".");
        }

        /// <summary>
        /// Saves and notifies like OK but keeps the dialog open; SaveProperties clears Change,
        /// which disables this button again.
        /// </summary>
        private void ConfirmButton_Click(object sender, EventArgs e)
        {
            SaveProperties();
            if (_updateParamsAction != null)
            {
                _updateParamsAction(ImageIniParametrs);
            }
        }

        /// <summary>
        /// Gives the scanner the dialog's window handle through ImageIniParametrs before the source
        /// dialog opens. The scanner object is disposed on leaving the using block.
        /// </summary>
        private void SelectTwaiSourcebuttonEdit_Click(object sender, EventArgs e)
        {
            ImageIniParametrs.WindowHandle = Handle;
            string name;
            // The protocol is read from the combo box, not from ImageIniParametrs, so a protocol
            // changed but not yet saved is used.
            if (ProtocolSelectBox.SelectedItem.ToString() == "WIA")
            {
                using (IScanner scanWia = plaginFactory.GetScannerWIA(ImageIniParametrs))
                {
                    // The scanner name box changes only when SelectSource returns true.
                    if (scanWia.SelectSource())
                    {
                        name = scanWia.SourceName;
                        SelectTwaiSourcebuttonEdit.Text = name;
                    }
                }
            }
            else
            {
                using (IScanner scanTwain = plaginFactory.GetScannerTWAIN(ImageIniParametrs))
                {
                    if (scanTwain.SelectSource())
                    {
                        name = scanTwain.SourceName;
                        SelectTwaiSourcebuttonEdit.Text = name;
                    }
                }

            }
        }

        /// <summary>
        /// A scanner name picked under one protocol is cleared when the protocol changes, so a
        /// stale name is not saved with the other protocol.
        /// </summary>
        private void ProtocolSelectBox_EditValueChanged(object sender, EventArgs e)
        {
            SelectTwaiSourcebuttonEdit.EditValue = string.Empty;
        }

        /// <summary>
        /// The button's DialogResult is OK, so the form closes after this handler saves and
        /// notifies.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            SaveProperties();
            if (_updateParamsAction != null)
            {
                _updateParamsAction(ImageIniParametrs);
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
        }

        private void WorkPathButtonEdit_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shared handler for most editors; it only marks the settings as changed.
        /// </summary>
        private void Properties_EditValueChanged(object sender, EventArgs e)
        {
            Change = true;
        }

        /// <summary>
        /// Same index-2 rule as LoadProperties, applied on every colour model change, in both
        /// directions.
        /// </summary>
        private void ColorModelChanged(object sender, EventArgs e)
        {
            if (ColorModelCbx.SelectedIndex == 2)
            {
                BrightnessTE.Enabled = false;
                BrightnesstrackBarControl.Enabled = false;
                ContrastTE.Enabled = false;
                ContrasttrackBarControl.Enabled = false;
            }
            else
            {
                BrightnessTE.Enabled = true;
                BrightnesstrackBarControl.Enabled = true;
                ContrastTE.Enabled = true;
                ContrasttrackBarControl.Enabled = true;
            }
            Change = true;
        }

        /// <summary>
        /// Forwards the text to the transmitter's import dialog; ImgTransmiter must already be set.
        /// </summary>
        public void ChooseDelo(string Comments)
        {
            ImgTransmiter.OpenImportParamDlg(Comments);
        }

        /// <summary>
        /// Enables only the box of the checked export radio, clears the other boxes, and sets
        /// SelectDossierMode to 3, 2 or 1. SaveProperties later relies on that mode.
        /// </summary>
        private void RadioBoxChange()
        {
            if (ExportToJournalRB.Checked)
            {
                ExportJournalWithDeloBtnEd.Enabled = false;
                DeloBtn.Enabled = false;
                ExportToJournalBtn.Enabled = true;
                ImageIniParametrs.SelectDossierMode = 3;
                ExportJournalWithDeloBtnEd.Text = "";
                DeloBtn.Text = "";
            }
            if (ExportJournalWithDeloRB.Checked)
            {
                ExportJournalWithDeloBtnEd.Enabled = true;
                DeloBtn.Enabled = false;
                ExportToJournalBtn.Enabled = false;
                ImageIniParametrs.SelectDossierMode = 2;
                ExportToJournalBtn.Text = "";
                DeloBtn.Text = "";
            }

            if (DeloRB.Checked)
            {
                ExportJournalWithDeloBtnEd.Enabled = false;
                DeloBtn.Enabled = true;
                ExportToJournalBtn.Enabled = false;
                ImageIniParametrs.SelectDossierMode = 1;
                ExportToJournalBtn.Text = "";
                ExportJournalWithDeloBtnEd.Text = "";
            }
            Change = true;
        }

        private void RBChanged(object sender, EventArgs e)
        {
            RadioBoxChange();
        }

        /// <summary>
        /// Keeps the number box in step while the track bar moves; BrightnessTE_EditValueChanged
        /// then writes the value back to the bar.
        /// </summary>
        private void BrightnesstrackBarControl1_EditValueChanging(object sender, ChangingEventArgs e)
        {
            BrightnessTE.Text = Convert.ToString(e.NewValue);
        }

        private void ContrasttrackBarControl1_EditValueChanging(object sender, ChangingEventArgs e)
        {
            ContrastTE.Text = Convert.ToString(e.NewValue);
        }

        /// <summary>
        /// A lone "-" or an empty box is skipped, because the user may still be typing a negative
        /// number, and Convert.ToInt32 would fail on either.
        /// </summary>
        private void BrightnessTE_EditValueChanged(object sender, EventArgs e)
        {
            if (BrightnessTE.Text != "-" & BrightnessTE.Text != "")
            {
                BrightnesstrackBarControl.Value = Convert.ToInt32(BrightnessTE.Text);
            }
        }

        private void ContrastTE_EditValueChanged(object sender, EventArgs e)
        {
            if (ContrastTE.Text != "-" & ContrastTE.Text != "")
            {
                ContrasttrackBarControl.Value = Convert.ToInt32(ContrastTE.Text);
            }
        }

        /// <summary>
        /// The selected folder is shown in the box, which raises EditValueChanged and marks the
        /// settings as changed.
        /// </summary>
        private void WorkPathButtonEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var fullPath = "";
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                fullPath = folderBrowserDialog.SelectedPath;
            }
            WorkPathButtonEdit.Text = fullPath;
        }

        /// <summary>
        /// The six template values go to the tuning dialog and are copied back only on OK; the
        /// default button and the preview are refreshed either way.
        /// </summary>
        private void btnTuning_Click(object sender, EventArgs e)
        {
            TuningNameTemplatefrm Frm = new TuningNameTemplatefrm();
            Frm.Counter = ImageIniParametrs.Numdoc;
            Frm.Number = ImageIniParametrs.Number;
            Frm.Step = ImageIniParametrs.Step;
            Frm.FormatDate = ImageIniParametrs.FormatDate;
            Frm.FormatTime = ImageIniParametrs.FormatTime;
            Frm.Template = ImageIniParametrs.Template;
            Frm.ShowDialog();
            if (Frm.DialogResult == DialogResult.OK)
            {
                ImageIniParametrs.Numdoc = Frm.Counter;
                ImageIniParametrs.Number = Frm.Number;
                ImageIniParametrs.Step = Frm.Step;
                ImageIniParametrs.FormatDate = Frm.FormatDate;
                ImageIniParametrs.FormatTime = Frm.FormatTime;
                ImageIniParametrs.Template = Frm.Template;
            }
            CheckDefaultTemplate();
            SetLikeTemplate();
        }

        /// <summary>
        /// Disables the default button when all six values already match what btnDefault_Click
        /// writes; the single &amp; compares every field.
        /// </summary>
        private void CheckDefaultTemplate()
        {

            if (ImageIniParametrs.Numdoc == 1 & ImageIniParametrs.Number == 99 & ImageIniParametrs.Step == 1 &
                ImageIniParametrs.FormatDate == 0 & ImageIniParametrs.FormatTime == 0 & ImageIniParametrs.Template == "[YMD]_Документ_[C]")
            {
                btnDefault.Enabled = false;
            }
            else
            {
                btnDefault.Enabled = true;
            }
        }

        /// <summary>
        /// Rejects input that does not parse as an int, such as "-" or "", or that lies outside
        /// -1000 to 1000. A cancelled change keeps the previous text.
        /// </summary>
        private void BrightnessTE_EditValueChanging(object sender, ChangingEventArgs e)
        {
            bool result = Int32.TryParse(Convert.ToString(e.NewValue), out int temp);

            e.Cancel = !result;

            if (result != false)
            {
                if (temp > 1000)
                {
                    e.Cancel = true;
                }
                else
                {
                    if (temp < -1000)
                    {
                        e.Cancel = true;
                    }
                }

            }

        }

        /// <summary>
        /// Same rule as the brightness box: only ints from -1000 to 1000 are accepted.
        /// </summary>
        private void ContrastTE_EditValueChanging(object sender, ChangingEventArgs e)
        {
            bool result = Int32.TryParse(Convert.ToString(e.NewValue), out int temp);

            e.Cancel = !result;

            if (result != false)
            {
                if (temp < -1000 || temp > 1000)
                {
                    e.Cancel = true;
                }
            }
        }

        private void ExportToJournalBtn_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
        }

        /// <summary>
        /// Shared by the three export button edits. It connects if needed, tells the transmitter
        /// the mode, runs the import dialog, and then reads its results back from GarroTor.xml.
        /// </summary>
        private void ExportToClick(object sender, ButtonPressedEventArgs e)

        {
            // These start from the current settings but are overwritten by the values read from
            // the xml below.
            long parametrs = ImageIniParametrs.Parametrs;
            string comments = ImageIniParametrs.Comments;
            string s_temp = "";
            long defRid_temp = 0;
            long defId_temp = 0;

            if (!ParentFormLI.GetConnectStatus())
            {
                ParentFormLI.ConnectionToTalbeVia(false);
                ParentFormLI.SetAfterConnectProperties(this);
            }
            int mode = 0;
            // The checks run in order, so the last checked radio wins; with none checked the mode
            // stays 0.
            if (ExportToJournalRB.Checked)
                mode = 3;
            if (ExportJournalWithDeloRB.Checked)
                mode = 2;
            if (DeloRB.Checked)
                mode = 1;
            ImgTransmiter.SetMode(mode);
            // The dialog gets the xml path with "_EndOfFile" appended when GarroTor.xml
            // exists, and an empty string when it does not.
            string path = FileManager.GetPath(FilePath.FenreMex);
            FileManager.EnsurePath(FilePath.FenreMex);
            if (File.Exists(Path.Combine(path, "GarroTor.xml")))
                s_temp = Path.Combine(path, "GarroTor.xml_EndOfFile");
            else
                s_temp = "";
            ImgTransmiter.OpenImportParamDlg(s_temp);
            // XmlResolver is set to null so no external resources are resolved while the file
            // loads. The file must hold all four Temp elements, since index 0 of each lookup is
            // read directly.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(Path.Combine(path, "GarroTor.xml"));
            comments = xmlDoc.GetElementsByTagName("TempJournalName")[0].InnerText;
            defRid_temp = Convert.ToInt64(xmlDoc.GetElementsByTagName("TempDefRid")[0].InnerText);
            parametrs = Convert.ToInt64(xmlDoc.GetElementsByTagName("TempParams")[0].InnerText);
            defId_temp = Convert.ToInt64(xmlDoc.GetElementsByTagName("TempDefJournalId")[0].InnerText);

            // Zero ids, zero params and empty comments count as "nothing chosen" and leave the
            // current settings as they are.
            if (defRid_temp != 0)
                ImageIniParametrs.DefRid = defRid_temp;
            if (defId_temp != 0)
                ImageIniParametrs.DefJournalId = defId_temp;
            if (parametrs != 0)
                ImageIniParametrs.Parametrs = parametrs;
            if (comments != "")
            {
                ImageIniParametrs.Comments = comments;
                ImageIniParametrs.ExportJournalName = comments;
            }

            // The box whose button was pressed shows the resulting comments.
            if (sender is ButtonEdit obj)
            {
                obj.Text = ImageIniParametrs.Comments;
            }
        }

        private void RecognizeSystemBtn_CloseUp(object sender, CloseUpEventArgs e)
        {
        }

        /// <summary>
        /// Only recognition system index 2 lets the user choose a format; other systems lock the
        /// format box at index 1.
        /// </summary>
        private void RecognizeSystemBtn_EditValueChanged(object sender, EventArgs e)
        {
            if (RecognizeSystemBtn.SelectedIndex == 2)
            {
                RecognizeFileFormatBtn.Enabled = true;
            }
            else
            {
                RecognizeFileFormatBtn.Enabled = false;
                RecognizeFileFormatBtn.SelectedIndex = 1;
            }
            Change = true;
        }

        /// <summary>
        /// Writes the default template values that CheckDefaultTemplate tests for, so the default
        /// button disables itself afterwards.
        /// </summary>
        private void btnDefault_Click(object sender, EventArgs e)
        {
            ImageIniParametrs.Numdoc = 1;
            ImageIniParametrs.Number = 99;
            ImageIniParametrs.Step = 1;
            ImageIniParametrs.FormatDate = 0;
            ImageIniParametrs.FormatTime = 0;
            ImageIniParametrs.Template = "[YMD]_Документ_[C]";
            SetLikeTemplate();
            CheckDefaultTemplate();
        }

        /// <summary>
        /// Each batch-mode radio enables only the number box that its mode uses: none for a single
        /// document, the white-pixel percent for blank-page splitting, and the page count for
        /// fixed-size documents.
        /// </summary>
        private void rbOneDocument_Click(object sender, EventArgs e)
        {
            Change = true;
            teCountPages.Enabled = false;
            teEmtyPagePersent.Enabled = false;
        }

        private void rbwithEmptyPageDocument_Click(object sender, EventArgs e)
        {
            Change = true;
            teCountPages.Enabled = false;
            teEmtyPagePersent.Enabled = true;
        }

        private void rbFixPageCount_Click(object sender, EventArgs e)
        {
            Change = true;
            teCountPages.Enabled = true;
            teEmtyPagePersent.Enabled = false;
        }

        private void groupControl3_Paint(object sender, PaintEventArgs e)
        {
        }

        private void ExportToClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Accepts only ints from 0 to 99. SaveProperties applies the same range again and maps
        /// anything else to 99.
        /// </summary>
        private void teEmtyPagePersent_EditValueChanging(object sender, ChangingEventArgs e)
        {
            bool result = Int32.TryParse(Convert.ToString(e.NewValue), out int temp);

            e.Cancel = !result;

            if (result != false)
            {
                if (temp < 0 || temp > 99)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Showing the scanner's own options enables the active and compulsory options. It also
        /// disables the profile-window option and unchecks it, so both windows are never requested
        /// together.
        /// </summary>
        private void ShowScanPropertiesCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            ActiveScanCheckEdit.Enabled = ShowScanPropertiesCheckEdit.Checked;
            CompulsoryScanningCheckEdit.Enabled = ShowScanPropertiesCheckEdit.Checked;
            ShowProfilesWindowEdit.Enabled = !ShowScanPropertiesCheckEdit.Checked;
            if (ShowScanPropertiesCheckEdit.Checked)
                ShowProfilesWindowEdit.Checked = false;
        }

        /// <summary>
        /// On OK the profile named by the dialog is loaded, and every control reloads from it.
        /// </summary>
        private void DeleteProfilesButton_Click(object sender, EventArgs e)
        {
            DeleteProfile frm = new DeleteProfile();
            frm.CurrentProfileName = ImageIniParametrs.CurrentProfileName;
            if (frm.ShowDialog() == DialogResult.OK)
            {
                RefreshProFiles(frm.CurrentProfileName);
            }
        }

        private void SaveProfilesButton_Click(object sender, EventArgs e)
        {
            SaveProfiles();
        }

        /// <summary>
        /// The current control values are saved into ImageIniParametrs first, so the profile file
        /// holds what is on screen. The new profile is then reloaded from disk as the current
        /// profile.
        /// </summary>
        private void SaveProfiles()
        {
            SaveProfileForm frm = new SaveProfileForm();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                SaveProperties();
                SaveProfileToFile(frm.ProfileName);
                RefreshProFiles(frm.ProfileName);
            }
        }

        /// <summary>
        /// The name is used as typed for Profiles/&lt;name&gt;.xml under the FenreMex folder, and
        /// it becomes the current profile.
        /// </summary>
        private void SaveProfileToFile(string ProfileFileName)
        {
            string fullPathProfiles = FileManager.GetPath(FilePath.FenreMex);
            fullPathProfiles = Path.Combine(fullPathProfiles, "Profiles");
            string profileFile = Path.Combine(fullPathProfiles, ProfileFileName + ".xml");
            ImageIniParametrs.CurrentProfileName = ProfileFileName;
            IniParametrs.Serializ(ImageIniParametrs.ProfileOptions, profileFile);
        }

        /// <summary>
        /// Loads Profiles/&lt;name&gt;.xml into ProfileOptions, or a fresh ProfileIniParametrs for
        /// the name "По умолчанию". It then reloads all controls; SessionGuid is captured first and
        /// restored last, so the reload leaves it as it was.
        /// </summary>
        private void RefreshProFiles(string ProfilesName)
        {
            string SGuid = ImageIniParametrs.SessionGuid;
            if (ProfilesName != "По умолчанию")
            {
                string fullPathProfiles = FileManager.GetPath(GarroTor.Logic.FilePath.FenreMex);
                fullPathProfiles = Path.Combine(fullPathProfiles, "Profiles");
                string profileFile = Path.Combine(fullPathProfiles, ProfilesName + ".xml");
                ProfileIniParametrs NewProfileOptions = new ProfileIniParametrs();
                IniParametrs.DeSerializ(ref NewProfileOptions, profileFile);
                ImageIniParametrs.ProfileOptions = NewProfileOptions;
            }
            else
            {
                ImageIniParametrs.ProfileOptions = new ProfileIniParametrs();
            }
            ImageIniParametrs.CurrentProfileName = ProfilesName;
            LoadProperties();
            Change = false; //потому что сразу же после LoadProperties Change меняется на тру
            LoadProfiles();
            ImageIniParametrs.SessionGuid = SGuid;
        }

        private void ChangeProfileBtn_Click(object sender, EventArgs e)
        {
            ChangeProfile frm = new ChangeProfile();
            frm.CurrentProfileName = ImageIniParametrs.CurrentProfileName;
            if (frm.ShowDialog() == DialogResult.OK)
            {
                RefreshProFiles(frm.CurrentProfileName);
            }
        }

        /// <summary>
        /// The toggle button turns drawing mode on and off: it sets the cross cursor, enables Apply
        /// and Clear, and makes the four area boxes editable.
        /// </summary>
        private void checkButton1_CheckedChanged(object sender, EventArgs e)
        {
            pagePanel.Cursor = checkButton1.Checked ? Cursors.Cross : Cursors.Default;
            ApplyBarCodeSettingButton.Enabled = checkButton1.Checked;
            ClearSettingButton.Enabled = checkButton1.Checked;
            if (checkButton1.Checked)
            {
                X1TE.Properties.ReadOnly = false;
                Y1TE.Properties.ReadOnly = false;
                WidthTE.Properties.ReadOnly = false;
                HeightTE.Properties.ReadOnly = false;
            }
            else
            {
                X1TE.Properties.ReadOnly = true;
                Y1TE.Properties.ReadOnly = true;
                WidthTE.Properties.ReadOnly = true;
                HeightTE.Properties.ReadOnly = true;
            }
        }

        /// <summary>
        /// A typed name is added to the drop-down history. An empty box gets the first name
        /// DocumentN.&lt;compression text&gt; that does not exist in the work folder; if
        /// Document1.CCITT4 exists, Document2.CCITT4 is used.
        /// </summary>
        private void FileNameCbx_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ComboBoxEdit sender_ = (ComboBoxEdit)sender;

            if (!sender_.Properties.Items.Contains(sender_.Text) && sender_.Text != string.Empty)
            {
                sender_.Properties.Items.Add(sender_.Text);
            }
            if (sender_.Text == string.Empty)
            {
                int i = 1;
                string path;
                while (true)
                {
                    path = Path.Combine(WorkPathButtonEdit.Text, "Document" + i + "." + TiffCompressionCbx.Text);
                    if (!File.Exists(path))
                    {
                        sender_.Text = Path.GetFileName(path);
                        break;
                    }
                    i++;
                }
            }
            // Keeps at most 12 names by dropping the oldest entry, index 0, once a 13th is added.
            if (sender_.Properties.Items.Count > 12)
                sender_.Properties.Items.RemoveAt(0);
        }

        /// <summary>
        /// Corners of the barcode area in page preview pixels: _msPoint1 is where the drag started
        /// and _msPoint2 follows the mouse.
        /// </summary>
        private Point _msPoint1 = new Point(), _msPoint2 = new Point();
        /// <summary>
        /// The scale factor captured at MouseDown, so a drag uses one factor throughout; MouseMove
        /// reads it only after MouseDown has set it.
        /// </summary>
        private double _paperKoef = 0.0;
        private bool _msDown = false;
        /// <summary>
        /// Normalises the two corners so a drag in any direction works: points (80,100) and (30,40)
        /// give left 30, top 40, width 50 and height 60.
        /// </summary>
        private Rectangle MouseRectangle => Rectangle.FromLTRB(Math.Min(_msPoint1.X, _msPoint2.X), Math.Min(_msPoint1.Y, _msPoint2.Y),
                                                               Math.Max(_msPoint1.X, _msPoint2.X), Math.Max(_msPoint1.Y, _msPoint2.Y));
        /// <summary>
        /// A drag starts only in drawing mode; both corners start at the click, giving a zero-size
        /// rectangle.
        /// </summary>
        private void pagePanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (checkButton1.Checked)
            {
                _msPoint1 = _msPoint2 = e.Location;
                _msDown = true;
                _paperKoef = PaperKoef;
                pagePanel.Refresh();
            }
        }
        private void pagePanel_MouseMove(object sender, MouseEventArgs e)
        {
            if (_msDown)
            {
                // The moving corner is clamped to the panel, so with a panel 96 wide an X of -5
                // becomes 0 and an X of 120 becomes 96.
                int x = e.X < 0 ? 0 : e.X > pagePanel.Width ? pagePanel.Width : e.X;
                int y = e.Y < 0 ? 0 : e.Y > pagePanel.Height ? pagePanel.Height : e.Y;
                _msPoint2 = new Point(x, y);
                pagePanel.Refresh();
                // The boxes show the area in paper units: pixel left 30 at factor 2 displays 15.
                X1TE.Text = Math.Round(MouseRectangle.Left / _paperKoef).ToString();
                Y1TE.Text = Math.Round(MouseRectangle.Top / _paperKoef).ToString();
                WidthTE.Text = Math.Round(MouseRectangle.Width / _paperKoef).ToString();
                HeightTE.Text = Math.Round(MouseRectangle.Height / _paperKoef).ToString();
            }
        }

        private void pagePanel_MouseUp(object sender, MouseEventArgs e)
        {
            _msDown = false;
        }

        /// <summary>
        /// TypeScanPaper is written before saving so that UpdatePaperPreview reads the newly chosen
        /// size from ImageIniParametrs.
        /// </summary>
        private void PaperSixeCbx_EditValueChanged(object sender, EventArgs e)
        {
            ImageIniParametrs.TypeScanPaper = PaperSixeCbx.SelectedIndex;
            UpdatePaperPreview();
            Properties_EditValueChanged(sender, e);
        }

        /// <summary>
        /// Pixels per paper unit, so that the whole page fits in panelControl1 less a 12-pixel
        /// margin. With the 204x210 panel the space is 192x198; a 96x198 page gives 2 and 1, and
        /// the smaller value, 1, is used.
        /// </summary>
        private double PaperKoef
        {
            get
            {
                Size inch = ImageIniParametrs.PaperSize;
                var clientSize = new Size(panelControl1.Width - 12, panelControl1.Height - 12);
                var xPaperKoef = (double)clientSize.Width / inch.Width;
                var yPaperKoef = (double)clientSize.Height / inch.Height;
                return Math.Min(xPaperKoef, yPaperKoef);
            }
        }
        /// <summary>
        /// Sizes the preview to the page at PaperKoef and centres it: with factor 1 and a 96x198
        /// page, the panel is 96x198 at left (204-96)/2=54 and top (210-198)/2=6.
        /// </summary>
        private void UpdatePaperPreview()
        {
            Size inch = ImageIniParametrs.PaperSize;
            pagePanel.Width = (int)(inch.Width * PaperKoef);
            pagePanel.Height = (int)(inch.Height * PaperKoef);
            pagePanel.Left = (panelControl1.Width - pagePanel.Width) / 2;
            pagePanel.Top = (panelControl1.Height - pagePanel.Height) / 2;
        }
        /// <summary>
        /// Draws a half-transparent fill with a dotted border; a rectangle with all values zero, as
        /// left by CleanSettingButton_Click, draws nothing.
        /// </summary>
        private void pagePanel_Paint(object sender, PaintEventArgs e)
        {
            if (!MouseRectangle.IsEmpty)
            {
                e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(128, Color.LightBlue)), MouseRectangle);
                var pen = new Pen(Color.Gray) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
                e.Graphics.DrawRectangle(pen, MouseRectangle);
            }
        }

        /// <summary>
        /// Clearing the boxes makes SaveProperties store a zero area, and it leaves BarcodePageNum
        /// unchanged, since the page box is empty.
        /// </summary>
        private void CleanSettingButton_Click(object sender, EventArgs e)
        {
            X1TE.Text = "";
            Y1TE.Text = "";
            WidthTE.Text = "";
            HeightTE.Text = "";
            PageTE.Text = "";
            _msPoint1.X = 0;
            _msPoint1.Y = 0;
            _msPoint2.X = 0;
            _msPoint2.Y = 0;
            pagePanel.Refresh();
        }

        /// <summary>
        /// Clamps the typed area to the page in paper units and then converts it to preview pixels.
        /// With factor 1 and a 96-wide page, X 120 becomes 96, and width 50 at X 60 becomes 36.
        /// </summary>
        private void ApplyBarCodeSettingButton_Click(object sender, EventArgs e)
        {
            int maxX = (int)Math.Round(pagePanel.Width / PaperKoef);
            int maxY = (int)Math.Round(pagePanel.Height / PaperKoef);

            int x = AssistTools.ParseStringToInt(X1TE.Text);

            if (x > maxX)
            {
                x = maxX;
                X1TE.Text = x.ToString();
            }
            if (x < 0)
            {
                x = 0;
                X1TE.Text = x.ToString();
            }

            int y = AssistTools.ParseStringToInt(Y1TE.Text);

            if (y > maxY)
            {
                y = maxY;
                Y1TE.Text = y.ToString();
            }
            if (y < 0)
            {
                y = 0;
                Y1TE.Text = y.ToString();
            }
            // The start corner is set from the clamped X and Y before the width and height are
            // checked against the space left after them.
            _msPoint1.X = (int)Math.Round(x * PaperKoef);
            _msPoint1.Y = (int)Math.Round(y * PaperKoef);

            int width = AssistTools.ParseStringToInt(WidthTE.Text);

            if (width > maxX - x)
            {
                width = maxX - x;
                WidthTE.Text = width.ToString();
            }
            if (width < 0)
            {
                width = 0;
                WidthTE.Text = y.ToString();

            }
            int height = AssistTools.ParseStringToInt(HeightTE.Text);

            if (height > maxY - y)
            {
                height = maxY - y;
                HeightTE.Text = height.ToString();
            }
            if (height < 0)
            {
                height = 0;
                HeightTE.Text = height.ToString();
            }
            // The far corner is the start plus the scaled size, so the rectangle drawn next
            // matches the clamped values.
            _msPoint2.X = _msPoint1.X + (int)Math.Round(width * PaperKoef);
            _msPoint2.Y = _msPoint1.Y + (int)Math.Round(height * PaperKoef);
            pagePanel.Refresh();
        }

        /// <summary>
        /// The area settings can be edited only while automatic barcode recognition is on.
        /// </summary>
        private void BarCodeAutoScan_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as CheckEdit).Checked == false)
            {
                BarCodeScanGroupCntr.Enabled = false;
            }
            else
            {
                BarCodeScanGroupCntr.Enabled = true;
            }
        }
    }
}
