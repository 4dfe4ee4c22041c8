using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTab;
using GarroTor.Controls;

namespace GarroTor
{
    partial class PropertiesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesForm));
            PropertiesTabControl = new XtraTabControl();
            SaveTabPage = new XtraTabPage();
            lbFormatManyPage = new LabelControl();
            cbFormatManyPage = new ComboBoxEdit();
            lbFileFormatOnePage = new LabelControl();
            cbFormatFileOnePage = new ComboBoxEdit();
            trbPdfQuality = new FenreMexTrackBarControl();
            FileNameLbl = new LabelControl();
            FileNameCbx = new ComboBoxEdit();
            HideDialogChk = new CheckEdit();
            TiffCompressionLbl = new LabelControl();
            TiffCompressionCbx = new ComboBoxEdit();
            MaxFileSizeLbl = new LabelControl();
            MaxFileSizeTE = new TextEdit();
            ControlMaxFileSizeLbl = new LabelControl();
            ControlMaxFileSizeCbx = new ComboBoxEdit();
            WorkPathButtonEdit = new ButtonEdit();
            WorkPathlabelControl = new LabelControl();
            ScanTabPage = new XtraTabPage();
            labelControl2 = new LabelControl();
            ProtocolSelectBox = new ComboBoxEdit();
            ShowProfilesWindowEdit = new CheckEdit();
            CompulsoryScanningCheckEdit = new CheckEdit();
            ActiveScanCheckEdit = new CheckEdit();
            TwainImageFileLbl = new LabelControl();
            TwainImageFilecbx = new ComboBoxEdit();
            TwainCompressionLbl = new LabelControl();
            TwainCompressionCbx = new ComboBoxEdit();
            PaperSizeLbl = new LabelControl();
            PaperSixeCbx = new ComboBoxEdit();
            ColorModelLbl = new LabelControl();
            ColorModelCbx = new ComboBoxEdit();
            RezolutionLbl = new LabelControl();
            RezolutionCbx = new ComboBoxEdit();
            SelectTwaiSourcebuttonEdit = new ButtonEdit();
            DuplexCheckEdit = new CheckEdit();
            labelControl1 = new LabelControl();
            ShowScanPropertiesCheckEdit = new CheckEdit();
            ShowFirstrPagelabel = new LabelControl();
            SelectShownPageComboBoxEdit = new ComboBoxEdit();
            AutoCorrectionPage = new XtraTabPage();
            SelfCorrectionGroupBox = new GroupBox();
            autocorrectionPromptLabelControl = new LabelControl();
            trancateСheckEdit = new CheckEdit();
            ContrastTE = new TextEdit();
            BrightnessTE = new TextEdit();
            labelControl8 = new LabelControl();
            ContrasttrackBarControl = new TrackBarControl();
            labelControl7 = new LabelControl();
            BrightnesstrackBarControl = new TrackBarControl();
            RotateScanPageLabelControl = new LabelControl();
            RotateScanComboBoxEdit = new ComboBoxEdit();
            UnskewCheckEdit = new CheckEdit();
            AutocorrectionPromptImageEdit = new PictureEdit();
            ScanTabPage1 = new XtraTabPage();
            groupControl2 = new GroupControl();
            GIFcheckBox = new CheckBox();
            TIFFcheckBox = new CheckBox();
            PNGcheckBox = new CheckBox();
            PDFcheckBox = new CheckBox();
            BMPcheckBox = new CheckBox();
            JPEGcheckBox = new CheckBox();
            NameTemplatePage = new XtraTabPage();
            PacketScanPage = new XtraTabPage();
            btnTuning = new SimpleButton();
            btnDefault = new SimpleButton();
            lbTemplateName = new LabelControl();
            lbCaptionTemplateName = new LabelControl();
            grCtrScanRegim = new GroupControl();
            teEmtyPagePersent = new TextEdit();
            lbEmptyPage = new LabelControl();
            lbCountPage = new LabelControl();
            teCountPages = new TextEdit();
            rbFixPageCount = new RadioButton();
            rbwithEmptyPageDocument = new RadioButton();
            rbOneDocument = new RadioButton();
            RecognizePage = new XtraTabPage();
            RecognizeSystemBtn = new ComboBoxEdit();
            RecognizeFileFormat = new LabelControl();
            RecognizeFileFormatBtn = new ComboBoxEdit();
            RecognizeSystemLbl = new LabelControl();
            ExportPage = new XtraTabPage();
            AutoConnectCedt = new CheckEdit();
            ConvertToPdfCEdt = new CheckEdit();
            ExportGroupCntr = new GroupControl();
            DeloRB = new RadioButton();
            ExportJournalWithDeloRB = new RadioButton();
            ExportToJournalRB = new RadioButton();
            ExportJournalWithDeloBtnEd = new ButtonEdit();
            DeloBtn = new ButtonEdit();
            ExportToJournalBtn = new ButtonEdit();
            DelFilesAfterExport = new CheckEdit();
            ScanBarCodePage = new XtraTabPage();
            BarCodeAutoScan = new CheckEdit();
            BarCodeScanGroupCntr = new GroupControl();
            panelControl1 = new PanelControl();
            pagePanel = new PanelControl();
            PageTE = new TextEdit();
            PageLbl = new LabelControl();
            ClearSettingButton = new SimpleButton();
            ApplyBarCodeSettingButton = new SimpleButton();
            HeightTE = new TextEdit();
            WidthTE = new TextEdit();
            Y1TE = new TextEdit();
            X1TE = new TextEdit();
            HeightLbl = new LabelControl();
            WidthLbl = new LabelControl();
            Y1Lbl = new LabelControl();
            X1Lbl = new LabelControl();
            checkButton1 = new CheckButton();
            CnclButton = new SimpleButton();
            OKButton = new SimpleButton();
            xtraTabPage4 = new XtraTabPage();
            groupControl1 = new GroupControl();
            checkBox1 = new CheckBox();
            checkBox2 = new CheckBox();
            checkBox3 = new CheckBox();
            checkBox4 = new CheckBox();
            checkBox5 = new CheckBox();
            checkBox6 = new CheckBox();
            ConfirmButton = new SimpleButton();
            GroupBxProfiles = new GroupBox();
            DelProfileLbl = new LabelControl();
            SaveProfileLbl = new LabelControl();
            ChangeProfileLbl = new LabelControl();
            CurrentProfileLbl = new LabelControl();
            ChangeProfileBtn = new SimpleButton();
            DeleteProfilesButton = new SimpleButton();
            SaveProfilesButton = new SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(PropertiesTabControl)).BeginInit();
            PropertiesTabControl.SuspendLayout();
            SaveTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(cbFormatManyPage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cbFormatFileOnePage.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(FileNameCbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(HideDialogChk.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(TiffCompressionCbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(MaxFileSizeTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ControlMaxFileSizeCbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(WorkPathButtonEdit.Properties)).BeginInit();
            ScanTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(ProtocolSelectBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ShowProfilesWindowEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(CompulsoryScanningCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ActiveScanCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(TwainImageFilecbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(TwainCompressionCbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(PaperSixeCbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ColorModelCbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(RezolutionCbx.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(SelectTwaiSourcebuttonEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(DuplexCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ShowScanPropertiesCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(SelectShownPageComboBoxEdit.Properties)).BeginInit();
            AutoCorrectionPage.SuspendLayout();
            SelfCorrectionGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(trancateСheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ContrastTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(BrightnessTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ContrasttrackBarControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ContrasttrackBarControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(BrightnesstrackBarControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(BrightnesstrackBarControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(RotateScanComboBoxEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(UnskewCheckEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(AutocorrectionPromptImageEdit.Properties)).BeginInit();
            ScanTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(groupControl2)).BeginInit();
            groupControl2.SuspendLayout();
            PacketScanPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(grCtrScanRegim)).BeginInit();
            grCtrScanRegim.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(teEmtyPagePersent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(teCountPages.Properties)).BeginInit();
            RecognizePage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(RecognizeSystemBtn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(RecognizeFileFormatBtn.Properties)).BeginInit();
            ExportPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(AutoConnectCedt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ConvertToPdfCEdt.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ExportGroupCntr)).BeginInit();
            ExportGroupCntr.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(ExportJournalWithDeloBtnEd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(DeloBtn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ExportToJournalBtn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(DelFilesAfterExport.Properties)).BeginInit();
            ScanBarCodePage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(BarCodeAutoScan.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(BarCodeScanGroupCntr)).BeginInit();
            BarCodeScanGroupCntr.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).BeginInit();
            panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pagePanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(PageTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(HeightTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(WidthTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(Y1TE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(X1TE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(groupControl1)).BeginInit();
            GroupBxProfiles.SuspendLayout();
            SuspendLayout();
            // 
            // PropertiesTabControl
            // 
            PropertiesTabControl.Appearance.Options.UseTextOptions = true;
            PropertiesTabControl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            PropertiesTabControl.BorderStyle = BorderStyles.NoBorder;
            PropertiesTabControl.Location = new Point(10, 130);
            PropertiesTabControl.MultiLine = DevExpress.Utils.DefaultBoolean.True;
            PropertiesTabControl.Name = "PropertiesTabControl";
            PropertiesTabControl.SelectedTabPage = SaveTabPage;
            PropertiesTabControl.Size = new Size(420, 477);
            PropertiesTabControl.TabIndex = 0;
            PropertiesTabControl.TabPages.AddRange(new XtraTabPage[] {
                ScanTabPage,
                AutoCorrectionPage,
                ScanTabPage1,
                SaveTabPage,
                NameTemplatePage,
                PacketScanPage,
                RecognizePage,
                ExportPage,
                ScanBarCodePage});
            // 
            // SaveTabPage
            // 
            SaveTabPage.Appearance.Header.Options.UseTextOptions = true;
            SaveTabPage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            SaveTabPage.Controls.Add(lbFormatManyPage);
            SaveTabPage.Controls.Add(cbFormatManyPage);
            SaveTabPage.Controls.Add(lbFileFormatOnePage);
            SaveTabPage.Controls.Add(cbFormatFileOnePage);
            SaveTabPage.Controls.Add(trbPdfQuality);
            SaveTabPage.Controls.Add(FileNameLbl);
            SaveTabPage.Controls.Add(FileNameCbx);
            SaveTabPage.Controls.Add(HideDialogChk);
            SaveTabPage.Controls.Add(TiffCompressionLbl);
            SaveTabPage.Controls.Add(TiffCompressionCbx);
            SaveTabPage.Controls.Add(MaxFileSizeLbl);
            SaveTabPage.Controls.Add(MaxFileSizeTE);
            SaveTabPage.Controls.Add(ControlMaxFileSizeLbl);
            SaveTabPage.Controls.Add(ControlMaxFileSizeCbx);
            SaveTabPage.Controls.Add(WorkPathButtonEdit);
            SaveTabPage.Controls.Add(WorkPathlabelControl);
            SaveTabPage.Name = "SaveTabPage";
            SaveTabPage.Size = new Size(418, 412);
            SaveTabPage.Text = "Сохранение";
            // 
            // lbFormatManyPage
            // 
            lbFormatManyPage.Location = new Point(19, 354);
            lbFormatManyPage.Name = "lbFormatManyPage";
            lbFormatManyPage.Size = new Size(233, 13);
            lbFormatManyPage.TabIndex = 31;
            lbFormatManyPage.Text = "Формат файлов многостраничного документа";
            // 
            // cbFormatManyPage
            // 
            cbFormatManyPage.EditValue = "TIFF (*.tiff)";
            cbFormatManyPage.Location = new Point(304, 347);
            cbFormatManyPage.Name = "cbFormatManyPage";
            cbFormatManyPage.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            cbFormatManyPage.Properties.Items.AddRange(new object[] {
                "TIFF (*.tiff)",
                "TIF (*.tif)",
                "PDF (*.pdf)"});
            cbFormatManyPage.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbFormatManyPage.Size = new Size(94, 20);
            cbFormatManyPage.TabIndex = 30;
            // 
            // lbFileFormatOnePage
            // 
            lbFileFormatOnePage.Location = new Point(19, 327);
            lbFileFormatOnePage.Name = "lbFileFormatOnePage";
            lbFileFormatOnePage.Size = new Size(229, 13);
            lbFileFormatOnePage.TabIndex = 29;
            lbFileFormatOnePage.Text = "Формат файлов одностраничного документа";
            // 
            // cbFormatFileOnePage
            // 
            cbFormatFileOnePage.EditValue = "TIFF (*.tiff)";
            cbFormatFileOnePage.Location = new Point(304, 324);
            cbFormatFileOnePage.Name = "cbFormatFileOnePage";
            cbFormatFileOnePage.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            cbFormatFileOnePage.Properties.Items.AddRange(new object[] {
                "TIFF (*.tiff)",
                "TIF (*.tif)",
                "PDF (*.pdf)",
                "JPEG (*.jpeg)",
                "GIF (*.gif)",
                "PNG (*.png)",
                "BMP (*.bmp)"});
            cbFormatFileOnePage.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            cbFormatFileOnePage.Size = new Size(94, 20);
            cbFormatFileOnePage.TabIndex = 28;
            // 
            // trbPdfQuality
            // 
            trbPdfQuality.AutoSize = true;
            trbPdfQuality.Caption = "Качество изображения PDF -  файлов";
            trbPdfQuality.CurentValue = 75;
            trbPdfQuality.Location = new Point(13, 251);
            trbPdfQuality.MaxValue = 100;
            trbPdfQuality.MinValue = 1;
            trbPdfQuality.Name = "trbPdfQuality";
            trbPdfQuality.Size = new Size(386, 70);
            trbPdfQuality.TabIndex = 27;
            // 
            // FileNameLbl
            // 
            FileNameLbl.Location = new Point(19, 18);
            FileNameLbl.Name = "FileNameLbl";
            FileNameLbl.Size = new Size(54, 13);
            FileNameLbl.TabIndex = 26;
            FileNameLbl.Text = "Имя файла";
            // 
            // FileNameCbx
            // 
            FileNameCbx.Location = new Point(19, 38);
            FileNameCbx.Name = "FileNameCbx";
            FileNameCbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            FileNameCbx.Size = new Size(380, 20);
            FileNameCbx.TabIndex = 25;
            FileNameCbx.Validating += new System.ComponentModel.CancelEventHandler(FileNameCbx_Validating);
            // 
            // HideDialogChk
            // 
            HideDialogChk.Location = new Point(17, 373);
            HideDialogChk.Name = "HideDialogChk";
            HideDialogChk.Properties.Caption = "Не показывать диалог при сохранении изображений в TalbeVia";
            HideDialogChk.Size = new Size(380, 19);
            HideDialogChk.TabIndex = 24;
            // 
            // TiffCompressionLbl
            // 
            TiffCompressionLbl.Location = new Point(19, 109);
            TiffCompressionLbl.Name = "TiffCompressionLbl";
            TiffCompressionLbl.Size = new Size(140, 13);
            TiffCompressionLbl.TabIndex = 23;
            TiffCompressionLbl.Text = "Метод сжатия TIFF-файлов";
            // 
            // TiffCompressionCbx
            // 
            TiffCompressionCbx.EditValue = "CCITT4";
            TiffCompressionCbx.Location = new Point(19, 129);
            TiffCompressionCbx.Name = "TiffCompressionCbx";
            TiffCompressionCbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            TiffCompressionCbx.Properties.Items.AddRange(new object[] {
                "Без сжатия",
                "CCITT3",
                "CCITT4",
                "JPEG",
                "RLE",
                "PackBits",
                "LZW"});
            TiffCompressionCbx.Size = new Size(380, 20);
            TiffCompressionCbx.TabIndex = 22;
            TiffCompressionCbx.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // MaxFileSizeLbl
            // 
            MaxFileSizeLbl.Location = new Point(19, 206);
            MaxFileSizeLbl.Name = "MaxFileSizeLbl";
            MaxFileSizeLbl.Size = new Size(228, 13);
            MaxFileSizeLbl.TabIndex = 21;
            MaxFileSizeLbl.Text = "Максимально допустимый размер файла,  Кб";
            // 
            // MaxFileSizeTE
            // 
            MaxFileSizeTE.Location = new Point(19, 225);
            MaxFileSizeTE.Name = "MaxFileSizeTE";
            MaxFileSizeTE.Properties.Mask.EditMask = "f0";
            MaxFileSizeTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            MaxFileSizeTE.Properties.MaxLength = 6;
            MaxFileSizeTE.Size = new Size(81, 20);
            MaxFileSizeTE.TabIndex = 20;
            MaxFileSizeTE.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // ControlMaxFileSizeLbl
            // 
            ControlMaxFileSizeLbl.Location = new Point(19, 157);
            ControlMaxFileSizeLbl.Name = "ControlMaxFileSizeLbl";
            ControlMaxFileSizeLbl.Size = new Size(158, 13);
            ControlMaxFileSizeLbl.TabIndex = 19;
            ControlMaxFileSizeLbl.Text = "Контролировать размер файла";
            // 
            // ControlMaxFileSizeCbx
            // 
            ControlMaxFileSizeCbx.EditValue = "Нет";
            ControlMaxFileSizeCbx.Location = new Point(19, 176);
            ControlMaxFileSizeCbx.Name = "ControlMaxFileSizeCbx";
            ControlMaxFileSizeCbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            ControlMaxFileSizeCbx.Properties.Items.AddRange(new object[] {
                "Нет",
                "Запрещать сохранение",
                "Предупреждать о превышении"});
            ControlMaxFileSizeCbx.Size = new Size(380, 20);
            ControlMaxFileSizeCbx.TabIndex = 18;
            ControlMaxFileSizeCbx.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // WorkPathButtonEdit
            // 
            WorkPathButtonEdit.EditValue = "";
            WorkPathButtonEdit.Location = new Point(19, 83);
            WorkPathButtonEdit.Name = "WorkPathButtonEdit";
            WorkPathButtonEdit.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            WorkPathButtonEdit.Size = new Size(380, 20);
            WorkPathButtonEdit.TabIndex = 16;
            WorkPathButtonEdit.ButtonClick += new ButtonPressedEventHandler(WorkPathButtonEdit_ButtonClick);
            WorkPathButtonEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            WorkPathButtonEdit.Click += new System.EventHandler(WorkPathButtonEdit_Click);
            // 
            // WorkPathlabelControl
            // 
            WorkPathlabelControl.Location = new Point(19, 64);
            WorkPathlabelControl.Name = "WorkPathlabelControl";
            WorkPathlabelControl.Size = new Size(144, 13);
            WorkPathlabelControl.TabIndex = 15;
            WorkPathlabelControl.Text = "Рабочий каталог программы";
            // 
            // ScanTabPage
            // 
            ScanTabPage.Appearance.Header.Options.UseTextOptions = true;
            ScanTabPage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            ScanTabPage.Controls.Add(labelControl2);
            ScanTabPage.Controls.Add(ProtocolSelectBox);
            ScanTabPage.Controls.Add(ShowProfilesWindowEdit);
            ScanTabPage.Controls.Add(CompulsoryScanningCheckEdit);
            ScanTabPage.Controls.Add(ActiveScanCheckEdit);
            ScanTabPage.Controls.Add(TwainImageFileLbl);
            ScanTabPage.Controls.Add(TwainImageFilecbx);
            ScanTabPage.Controls.Add(TwainCompressionLbl);
            ScanTabPage.Controls.Add(TwainCompressionCbx);
            ScanTabPage.Controls.Add(PaperSizeLbl);
            ScanTabPage.Controls.Add(PaperSixeCbx);
            ScanTabPage.Controls.Add(ColorModelLbl);
            ScanTabPage.Controls.Add(ColorModelCbx);
            ScanTabPage.Controls.Add(RezolutionLbl);
            ScanTabPage.Controls.Add(RezolutionCbx);
            ScanTabPage.Controls.Add(SelectTwaiSourcebuttonEdit);
            ScanTabPage.Controls.Add(DuplexCheckEdit);
            ScanTabPage.Controls.Add(labelControl1);
            ScanTabPage.Controls.Add(ShowScanPropertiesCheckEdit);
            ScanTabPage.Controls.Add(ShowFirstrPagelabel);
            ScanTabPage.Controls.Add(SelectShownPageComboBoxEdit);
            ScanTabPage.Name = "ScanTabPage";
            ScanTabPage.Size = new Size(418, 412);
            ScanTabPage.Text = "Сканирование";
            // 
            // labelControl2
            // 
            labelControl2.Location = new Point(8, 33);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new Size(49, 13);
            labelControl2.TabIndex = 32;
            labelControl2.Text = "Протокол";
            // 
            // ProtocolSelectBox
            // 
            ProtocolSelectBox.EditValue = "WIA";
            ProtocolSelectBox.Location = new Point(117, 30);
            ProtocolSelectBox.Name = "ProtocolSelectBox";
            ProtocolSelectBox.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            ProtocolSelectBox.Properties.Items.AddRange(new object[] {
                "WIA",
                "TWAIN"});
            ProtocolSelectBox.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            ProtocolSelectBox.Size = new Size(116, 20);
            ProtocolSelectBox.TabIndex = 31;
            ProtocolSelectBox.EditValueChanged += new System.EventHandler(ProtocolSelectBox_EditValueChanged);
            // 
            // ShowProfilesWindowEdit
            // 
            ShowProfilesWindowEdit.Location = new Point(6, 125);
            ShowProfilesWindowEdit.Name = "ShowProfilesWindowEdit";
            ShowProfilesWindowEdit.Properties.Caption = "Показывать окно выбора профиля";
            ShowProfilesWindowEdit.Size = new Size(238, 19);
            ShowProfilesWindowEdit.TabIndex = 30;
            ShowProfilesWindowEdit.CheckedChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // CompulsoryScanningCheckEdit
            // 
            CompulsoryScanningCheckEdit.Location = new Point(35, 101);
            CompulsoryScanningCheckEdit.Name = "CompulsoryScanningCheckEdit";
            CompulsoryScanningCheckEdit.Properties.Caption = "Принудительное многопоточное сканирование";
            CompulsoryScanningCheckEdit.Size = new Size(264, 19);
            CompulsoryScanningCheckEdit.TabIndex = 29;
            CompulsoryScanningCheckEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // ActiveScanCheckEdit
            // 
            ActiveScanCheckEdit.Location = new Point(35, 77);
            ActiveScanCheckEdit.Name = "ActiveScanCheckEdit";
            ActiveScanCheckEdit.Properties.Caption = "Активный режим работы со сканером";
            ActiveScanCheckEdit.Size = new Size(240, 19);
            ActiveScanCheckEdit.TabIndex = 28;
            ActiveScanCheckEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // TwainImageFileLbl
            // 
            TwainImageFileLbl.Location = new Point(8, 365);
            TwainImageFileLbl.Name = "TwainImageFileLbl";
            TwainImageFileLbl.Size = new Size(159, 13);
            TwainImageFileLbl.TabIndex = 27;
            TwainImageFileLbl.Text = "Внутренняя Twain - компрессия";
            TwainImageFileLbl.Visible = false;
            // 
            // TwainImageFilecbx
            // 
            TwainImageFilecbx.EditValue = "TIFF";
            TwainImageFilecbx.Location = new Point(8, 342);
            TwainImageFilecbx.Name = "TwainImageFilecbx";
            TwainImageFilecbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            TwainImageFilecbx.Properties.Items.AddRange(new object[] {
                "TIFF",
                "PICT",
                "BMP",
                "XBM",
                "JFIF",
                "FPX",
                "TIFFMULTI",
                "PNG",
                "SPIFF",
                "EXIF",
                "PDF",
                "JPEG2000",
                "JPN",
                "JPX",
                "DEJAVU",
                "PDFA"});
            TwainImageFilecbx.Size = new Size(361, 20);
            TwainImageFilecbx.TabIndex = 26;
            TwainImageFilecbx.Visible = false;
            TwainImageFilecbx.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // TwainCompressionLbl
            // 
            TwainCompressionLbl.Location = new Point(8, 323);
            TwainCompressionLbl.Name = "TwainCompressionLbl";
            TwainCompressionLbl.Size = new Size(96, 13);
            TwainCompressionLbl.TabIndex = 25;
            TwainCompressionLbl.Text = "Twain - компрессия";
            TwainCompressionLbl.Visible = false;
            // 
            // TwainCompressionCbx
            // 
            TwainCompressionCbx.EditValue = "Нет";
            TwainCompressionCbx.Location = new Point(8, 384);
            TwainCompressionCbx.Name = "TwainCompressionCbx";
            TwainCompressionCbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            TwainCompressionCbx.Properties.Items.AddRange(new object[] {
                "Нет",
                "PACKBITS",
                "GROUP31D",
                "GROUP31DEOL",
                "GROUP32D",
                "GROUP4",
                "JPEG",
                "LZW",
                "JBIG",
                "PNG",
                "RLE4",
                "RLE8",
                "BITFIELDS"});
            TwainCompressionCbx.Size = new Size(361, 20);
            TwainCompressionCbx.TabIndex = 24;
            TwainCompressionCbx.Visible = false;
            TwainCompressionCbx.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // PaperSizeLbl
            // 
            PaperSizeLbl.Location = new Point(8, 229);
            PaperSizeLbl.Name = "PaperSizeLbl";
            PaperSizeLbl.Size = new Size(73, 13);
            PaperSizeLbl.TabIndex = 16;
            PaperSizeLbl.Text = "Размер бумаги";
            // 
            // PaperSixeCbx
            // 
            PaperSixeCbx.EditValue = "А4 (210х297 мм)";
            PaperSixeCbx.Location = new Point(117, 226);
            PaperSixeCbx.Name = "PaperSixeCbx";
            PaperSixeCbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            PaperSixeCbx.Properties.Items.AddRange(new object[] {
                "А4 (210х297 мм)",
                "А5 (148х210 мм)",
                "А6 (105x148 мм)",
                "B5 (182x257 мм)",
                "B6 (128x182 мм)",
                "Letter (8.5x11 дюймов)",
                "Legal  (8.5x14 дюймов)",
                "А3 (297x420 мм)."});
            PaperSixeCbx.Size = new Size(281, 20);
            PaperSixeCbx.TabIndex = 15;
            PaperSixeCbx.EditValueChanged += new System.EventHandler(PaperSixeCbx_EditValueChanged);
            // 
            // ColorModelLbl
            // 
            ColorModelLbl.Location = new Point(8, 203);
            ColorModelLbl.Name = "ColorModelLbl";
            ColorModelLbl.Size = new Size(90, 13);
            ColorModelLbl.TabIndex = 14;
            ColorModelLbl.Text = "Цветовая модель";
            // 
            // ColorModelCbx
            // 
            ColorModelCbx.AllowHtmlTextInToolTip = DevExpress.Utils.DefaultBoolean.True;
            ColorModelCbx.EditValue = "Черно-белая";
            ColorModelCbx.Location = new Point(117, 200);
            ColorModelCbx.Name = "ColorModelCbx";
            ColorModelCbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            ColorModelCbx.Properties.Items.AddRange(new object[] {
                "Цветная ",
                "Оттенки серого",
                "Черно-белая"});
            ColorModelCbx.Size = new Size(281, 20);
            ColorModelCbx.TabIndex = 13;
            ColorModelCbx.EditValueChanged += new System.EventHandler(ColorModelChanged);
            // 
            // RezolutionLbl
            // 
            RezolutionLbl.AccessibleRole = AccessibleRole.None;
            RezolutionLbl.Location = new Point(8, 177);
            RezolutionLbl.Name = "RezolutionLbl";
            RezolutionLbl.Size = new Size(61, 13);
            RezolutionLbl.TabIndex = 12;
            RezolutionLbl.Text = "Разрешение";
            // 
            // RezolutionCbx
            // 
            RezolutionCbx.EditValue = "300 dpi";
            RezolutionCbx.Location = new Point(117, 174);
            RezolutionCbx.Name = "RezolutionCbx";
            RezolutionCbx.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            RezolutionCbx.Properties.Items.AddRange(new object[] {
                "300 dpi",
                "200 dpi ",
                "150 dpi",
                "96 dpi"});
            RezolutionCbx.Size = new Size(281, 20);
            RezolutionCbx.TabIndex = 11;
            RezolutionCbx.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // SelectTwaiSourcebuttonEdit
            // 
            SelectTwaiSourcebuttonEdit.EditValue = "";
            SelectTwaiSourcebuttonEdit.Location = new Point(117, 7);
            SelectTwaiSourcebuttonEdit.Name = "SelectTwaiSourcebuttonEdit";
            SelectTwaiSourcebuttonEdit.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            SelectTwaiSourcebuttonEdit.Size = new Size(281, 20);
            SelectTwaiSourcebuttonEdit.TabIndex = 9;
            SelectTwaiSourcebuttonEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            SelectTwaiSourcebuttonEdit.Click += new System.EventHandler(SelectTwaiSourcebuttonEdit_Click);
            // 
            // DuplexCheckEdit
            // 
            DuplexCheckEdit.Location = new Point(6, 149);
            DuplexCheckEdit.Name = "DuplexCheckEdit";
            DuplexCheckEdit.Properties.Caption = "Сканировать в дуплексном режиме";
            DuplexCheckEdit.Size = new Size(238, 19);
            DuplexCheckEdit.TabIndex = 8;
            DuplexCheckEdit.CheckedChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // labelControl1
            // 
            labelControl1.Location = new Point(8, 8);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new Size(37, 13);
            labelControl1.TabIndex = 7;
            labelControl1.Text = "Сканер";
            // 
            // ShowScanPropertiesCheckEdit
            // 
            ShowScanPropertiesCheckEdit.Location = new Point(6, 55);
            ShowScanPropertiesCheckEdit.Name = "ShowScanPropertiesCheckEdit";
            ShowScanPropertiesCheckEdit.Properties.Caption = "Показывать настройки сканера";
            ShowScanPropertiesCheckEdit.Size = new Size(240, 19);
            ShowScanPropertiesCheckEdit.TabIndex = 6;
            ShowScanPropertiesCheckEdit.CheckedChanged += new System.EventHandler(ShowScanPropertiesCheckEdit_CheckedChanged);
            ShowScanPropertiesCheckEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // ShowFirstrPagelabel
            // 
            ShowFirstrPagelabel.Location = new Point(8, 278);
            ShowFirstrPagelabel.Name = "ShowFirstrPagelabel";
            ShowFirstrPagelabel.Size = new Size(218, 13);
            ShowFirstrPagelabel.TabIndex = 1;
            ShowFirstrPagelabel.Text = "Показывать страницу после сканирования";
            // 
            // SelectShownPageComboBoxEdit
            // 
            SelectShownPageComboBoxEdit.EditValue = "";
            SelectShownPageComboBoxEdit.Location = new Point(8, 297);
            SelectShownPageComboBoxEdit.Name = "SelectShownPageComboBoxEdit";
            SelectShownPageComboBoxEdit.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            SelectShownPageComboBoxEdit.Properties.Items.AddRange(new object[] {
                "Первую",
                "Последнюю"});
            SelectShownPageComboBoxEdit.Size = new Size(390, 20);
            SelectShownPageComboBoxEdit.TabIndex = 0;
            SelectShownPageComboBoxEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // AutoCorrectionPage
            // 
            AutoCorrectionPage.Appearance.Header.Options.UseTextOptions = true;
            AutoCorrectionPage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            AutoCorrectionPage.Controls.Add(SelfCorrectionGroupBox);
            AutoCorrectionPage.Name = "AutoCorrectionPage";
            AutoCorrectionPage.Size = new Size(418, 412);
            AutoCorrectionPage.Text = "Автокоррекция";
            // 
            // SelfCorrectionGroupBox
            // 
            SelfCorrectionGroupBox.Controls.Add(autocorrectionPromptLabelControl);
            SelfCorrectionGroupBox.Controls.Add(trancateСheckEdit);
            SelfCorrectionGroupBox.Controls.Add(ContrastTE);
            SelfCorrectionGroupBox.Controls.Add(BrightnessTE);
            SelfCorrectionGroupBox.Controls.Add(labelControl8);
            SelfCorrectionGroupBox.Controls.Add(ContrasttrackBarControl);
            SelfCorrectionGroupBox.Controls.Add(labelControl7);
            SelfCorrectionGroupBox.Controls.Add(BrightnesstrackBarControl);
            SelfCorrectionGroupBox.Controls.Add(RotateScanPageLabelControl);
            SelfCorrectionGroupBox.Controls.Add(RotateScanComboBoxEdit);
            SelfCorrectionGroupBox.Controls.Add(UnskewCheckEdit);
            SelfCorrectionGroupBox.Controls.Add(AutocorrectionPromptImageEdit);
            SelfCorrectionGroupBox.Location = new Point(3, 0);
            SelfCorrectionGroupBox.Name = "SelfCorrectionGroupBox";
            SelfCorrectionGroupBox.Size = new Size(407, 315);
            SelfCorrectionGroupBox.TabIndex = 8;
            SelfCorrectionGroupBox.TabStop = false;
            // 
            // autocorrectionPromptLabelControl
            // 
            autocorrectionPromptLabelControl.Location = new Point(96, 20);
            autocorrectionPromptLabelControl.Name = "autocorrectionPromptLabelControl";
            autocorrectionPromptLabelControl.Size = new Size(273, 39);
            autocorrectionPromptLabelControl.TabIndex = 15;
            autocorrectionPromptLabelControl.Text = "В разделе \"Автокоррекция\" устанавливаются \r\nпараметры автоматической коррекции изображения, \r\nкоторая будет производиться при сканировании";
            // 
            // trancateСheckEdit
            // 
            trancateСheckEdit.Location = new Point(14, 135);
            trancateСheckEdit.Name = "trancateСheckEdit";
            trancateСheckEdit.Properties.Caption = "Обрезать изображение";
            trancateСheckEdit.Size = new Size(149, 19);
            trancateСheckEdit.TabIndex = 13;
            trancateСheckEdit.ToolTip = "Автоматически обрезать изображения до размера выбранного формата бумаги";
            // 
            // ContrastTE
            // 
            ContrastTE.EditValue = "0";
            ContrastTE.Location = new Point(315, 250);
            ContrastTE.Name = "ContrastTE";
            ContrastTE.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            ContrastTE.Properties.Mask.EditMask = "f0";
            ContrastTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            ContrastTE.Properties.MaxLength = 6;
            ContrastTE.Size = new Size(81, 20);
            ContrastTE.TabIndex = 12;
            ContrastTE.ToolTipIconType = DevExpress.Utils.ToolTipIconType.None;
            ContrastTE.EditValueChanged += new System.EventHandler(ContrastTE_EditValueChanged);
            ContrastTE.EditValueChanging += new ChangingEventHandler(ContrastTE_EditValueChanging);
            // 
            // BrightnessTE
            // 
            BrightnessTE.EditValue = "0";
            BrightnessTE.Location = new Point(315, 177);
            BrightnessTE.Name = "BrightnessTE";
            BrightnessTE.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            BrightnessTE.Properties.Mask.EditMask = "f0";
            BrightnessTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            BrightnessTE.Properties.MaxLength = 6;
            BrightnessTE.Size = new Size(81, 20);
            BrightnessTE.TabIndex = 11;
            BrightnessTE.EditValueChanged += new System.EventHandler(BrightnessTE_EditValueChanged);
            BrightnessTE.EditValueChanging += new ChangingEventHandler(BrightnessTE_EditValueChanging);
            // 
            // labelControl8
            // 
            labelControl8.Location = new Point(16, 251);
            labelControl8.Name = "labelControl8";
            labelControl8.Size = new Size(77, 13);
            labelControl8.TabIndex = 9;
            labelControl8.Text = "Контрастность";
            // 
            // ContrasttrackBarControl
            // 
            ContrasttrackBarControl.EditValue = 4;
            ContrasttrackBarControl.Location = new Point(16, 270);
            ContrasttrackBarControl.Name = "ContrasttrackBarControl";
            ContrasttrackBarControl.Properties.Maximum = 200;
            ContrasttrackBarControl.Properties.Minimum = -200;
            ContrasttrackBarControl.Size = new Size(387, 45);
            ContrasttrackBarControl.TabIndex = 10;
            ContrasttrackBarControl.Value = 4;
            ContrasttrackBarControl.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            ContrasttrackBarControl.EditValueChanging += new ChangingEventHandler(ContrasttrackBarControl1_EditValueChanging);
            // 
            // labelControl7
            // 
            labelControl7.Location = new Point(16, 180);
            labelControl7.Name = "labelControl7";
            labelControl7.Size = new Size(42, 13);
            labelControl7.TabIndex = 8;
            labelControl7.Text = "Яркость";
            // 
            // BrightnesstrackBarControl
            // 
            BrightnesstrackBarControl.EditValue = 5;
            BrightnesstrackBarControl.Location = new Point(13, 199);
            BrightnesstrackBarControl.Name = "BrightnesstrackBarControl";
            BrightnesstrackBarControl.Properties.Maximum = 200;
            BrightnesstrackBarControl.Properties.Minimum = -200;
            BrightnesstrackBarControl.Size = new Size(390, 45);
            BrightnesstrackBarControl.TabIndex = 7;
            BrightnesstrackBarControl.Value = 5;
            BrightnesstrackBarControl.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            BrightnesstrackBarControl.EditValueChanging += new ChangingEventHandler(BrightnesstrackBarControl1_EditValueChanging);
            // 
            // RotateScanPageLabelControl
            // 
            RotateScanPageLabelControl.Location = new Point(13, 79);
            RotateScanPageLabelControl.Name = "RotateScanPageLabelControl";
            RotateScanPageLabelControl.Size = new Size(228, 13);
            RotateScanPageLabelControl.TabIndex = 6;
            RotateScanPageLabelControl.Text = "Выполнять поворот листа при сканировании";
            // 
            // RotateScanComboBoxEdit
            // 
            RotateScanComboBoxEdit.EditValue = "";
            RotateScanComboBoxEdit.Location = new Point(259, 76);
            RotateScanComboBoxEdit.Name = "RotateScanComboBoxEdit";
            RotateScanComboBoxEdit.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            RotateScanComboBoxEdit.Properties.Items.AddRange(new object[] {
                "Нет",
                "На 90 градусов влево",
                "На 90 градусов вправо",
                "На 180 градусов"});
            RotateScanComboBoxEdit.Size = new Size(137, 20);
            RotateScanComboBoxEdit.TabIndex = 5;
            RotateScanComboBoxEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // UnskewCheckEdit
            // 
            UnskewCheckEdit.Location = new Point(14, 110);
            UnskewCheckEdit.Name = "UnskewCheckEdit";
            UnskewCheckEdit.Properties.Caption = "Устранять перекос изображения";
            UnskewCheckEdit.Size = new Size(288, 19);
            UnskewCheckEdit.TabIndex = 0;
            UnskewCheckEdit.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // AutocorrectionPromptImageEdit
            // 
            AutocorrectionPromptImageEdit.Location = new Point(40, 9);
            AutocorrectionPromptImageEdit.Name = "AutocorrectionPromptImageEdit";
            AutocorrectionPromptImageEdit.Properties.Appearance.BackColor = Color.Transparent;
            AutocorrectionPromptImageEdit.Properties.Appearance.Options.UseBackColor = true;
            AutocorrectionPromptImageEdit.Properties.BorderStyle = BorderStyles.NoBorder;
            AutocorrectionPromptImageEdit.Size = new Size(50, 50);
            AutocorrectionPromptImageEdit.TabIndex = 14;
            AutocorrectionPromptImageEdit.TabStop = true;
            // 
            // ScanTabPage1
            // 
            ScanTabPage1.Appearance.Header.Options.UseTextOptions = true;
            ScanTabPage1.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            ScanTabPage1.Controls.Add(groupControl2);
            ScanTabPage1.Name = "ScanTabPage1";
            ScanTabPage1.PageVisible = false;
            ScanTabPage1.Size = new Size(418, 412);
            ScanTabPage1.Text = "Сканирование";
            // 
            // groupControl2
            // 
            groupControl2.Controls.Add(GIFcheckBox);
            groupControl2.Controls.Add(TIFFcheckBox);
            groupControl2.Controls.Add(PNGcheckBox);
            groupControl2.Controls.Add(PDFcheckBox);
            groupControl2.Controls.Add(BMPcheckBox);
            groupControl2.Controls.Add(JPEGcheckBox);
            groupControl2.Location = new Point(4, 13);
            groupControl2.Name = "groupControl2";
            groupControl2.Size = new Size(370, 233);
            groupControl2.TabIndex = 7;
            groupControl2.Text = "Сохранять отсканированные документы в формате";
            // 
            // GIFcheckBox
            // 
            GIFcheckBox.AutoSize = true;
            GIFcheckBox.Location = new Point(178, 102);
            GIFcheckBox.Name = "GIFcheckBox";
            GIFcheckBox.Size = new Size(43, 17);
            GIFcheckBox.TabIndex = 5;
            GIFcheckBox.Text = "GIF";
            GIFcheckBox.UseVisualStyleBackColor = true;
            // 
            // TIFFcheckBox
            // 
            TIFFcheckBox.AutoSize = true;
            TIFFcheckBox.Checked = true;
            TIFFcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            TIFFcheckBox.Location = new Point(38, 37);
            TIFFcheckBox.Name = "TIFFcheckBox";
            TIFFcheckBox.Size = new Size(51, 17);
            TIFFcheckBox.TabIndex = 0;
            TIFFcheckBox.Text = "TIFF ";
            TIFFcheckBox.UseVisualStyleBackColor = true;
            // 
            // PNGcheckBox
            // 
            PNGcheckBox.AutoSize = true;
            PNGcheckBox.Location = new Point(178, 69);
            PNGcheckBox.Name = "PNGcheckBox";
            PNGcheckBox.Size = new Size(46, 17);
            PNGcheckBox.TabIndex = 4;
            PNGcheckBox.Text = "PNG";
            PNGcheckBox.UseVisualStyleBackColor = true;
            // 
            // PDFcheckBox
            // 
            PDFcheckBox.AccessibleRole = AccessibleRole.None;
            PDFcheckBox.AutoSize = true;
            PDFcheckBox.Location = new Point(38, 69);
            PDFcheckBox.Name = "PDFcheckBox";
            PDFcheckBox.Size = new Size(48, 17);
            PDFcheckBox.TabIndex = 1;
            PDFcheckBox.Text = "PDF ";
            PDFcheckBox.UseVisualStyleBackColor = true;
            // 
            // BMPcheckBox
            // 
            BMPcheckBox.AutoSize = true;
            BMPcheckBox.Location = new Point(178, 37);
            BMPcheckBox.Name = "BMPcheckBox";
            BMPcheckBox.Size = new Size(46, 17);
            BMPcheckBox.TabIndex = 3;
            BMPcheckBox.Text = "BMP";
            BMPcheckBox.UseVisualStyleBackColor = true;
            // 
            // JPEGcheckBox
            // 
            JPEGcheckBox.AutoSize = true;
            JPEGcheckBox.Location = new Point(38, 102);
            JPEGcheckBox.Name = "JPEGcheckBox";
            JPEGcheckBox.Size = new Size(50, 17);
            JPEGcheckBox.TabIndex = 2;
            JPEGcheckBox.Text = "JPEG";
            JPEGcheckBox.UseVisualStyleBackColor = true;
            // 
            // NameTemplatePage
            // 
            NameTemplatePage.Appearance.Header.Options.UseTextOptions = true;
            NameTemplatePage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            NameTemplatePage.Name = "NameTemplatePage";
            NameTemplatePage.PageVisible = false;
            NameTemplatePage.Size = new Size(414, 405);
            NameTemplatePage.Text = "Шаблон имени файла";
            // 
            // PacketScanPage
            // 
            PacketScanPage.Appearance.Header.Options.UseTextOptions = true;
            PacketScanPage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            PacketScanPage.Controls.Add(btnTuning);
            PacketScanPage.Controls.Add(btnDefault);
            PacketScanPage.Controls.Add(lbTemplateName);
            PacketScanPage.Controls.Add(lbCaptionTemplateName);
            PacketScanPage.Controls.Add(grCtrScanRegim);
            PacketScanPage.Name = "PacketScanPage";
            PacketScanPage.Size = new Size(414, 405);
            PacketScanPage.Text = "Пакетное сканирование";
            // 
            // btnTuning
            // 
            btnTuning.Location = new Point(312, 189);
            btnTuning.Name = "btnTuning";
            btnTuning.Size = new Size(86, 23);
            btnTuning.TabIndex = 27;
            btnTuning.Text = "Настроить";
            btnTuning.Click += new System.EventHandler(btnTuning_Click);
            // 
            // btnDefault
            // 
            btnDefault.Location = new Point(216, 189);
            btnDefault.Name = "btnDefault";
            btnDefault.Size = new Size(86, 23);
            btnDefault.TabIndex = 26;
            btnDefault.Text = "По умолчанию";
            btnDefault.Click += new System.EventHandler(btnDefault_Click);
            // 
            // lbTemplateName
            // 
            lbTemplateName.Location = new Point(19, 218);
            lbTemplateName.Name = "lbTemplateName";
            lbTemplateName.Size = new Size(124, 13);
            lbTemplateName.TabIndex = 25;
            lbTemplateName.Text = "22.01.2010_Документ_1";
            // 
            // lbCaptionTemplateName
            // 
            lbCaptionTemplateName.Location = new Point(19, 199);
            lbCaptionTemplateName.Name = "lbCaptionTemplateName";
            lbCaptionTemplateName.Size = new Size(108, 13);
            lbCaptionTemplateName.TabIndex = 24;
            lbCaptionTemplateName.Text = "Шаблон имени файла";
            // 
            // grCtrScanRegim
            // 
            grCtrScanRegim.Controls.Add(teEmtyPagePersent);
            grCtrScanRegim.Controls.Add(lbEmptyPage);
            grCtrScanRegim.Controls.Add(lbCountPage);
            grCtrScanRegim.Controls.Add(teCountPages);
            grCtrScanRegim.Controls.Add(rbFixPageCount);
            grCtrScanRegim.Controls.Add(rbwithEmptyPageDocument);
            grCtrScanRegim.Controls.Add(rbOneDocument);
            grCtrScanRegim.Location = new Point(19, 13);
            grCtrScanRegim.Name = "grCtrScanRegim";
            grCtrScanRegim.Size = new Size(379, 156);
            grCtrScanRegim.TabIndex = 8;
            grCtrScanRegim.Text = "Режим сканирования";
            // 
            // teEmtyPagePersent
            // 
            teEmtyPagePersent.EditValue = "0";
            teEmtyPagePersent.Location = new Point(183, 77);
            teEmtyPagePersent.Name = "teEmtyPagePersent";
            teEmtyPagePersent.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            teEmtyPagePersent.Properties.Mask.EditMask = "f0";
            teEmtyPagePersent.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            teEmtyPagePersent.Properties.Mask.ShowPlaceHolders = false;
            teEmtyPagePersent.Properties.MaxLength = 6;
            teEmtyPagePersent.Properties.NullText = "1";
            teEmtyPagePersent.Size = new Size(50, 20);
            teEmtyPagePersent.TabIndex = 27;
            teEmtyPagePersent.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            teEmtyPagePersent.EditValueChanging += new ChangingEventHandler(teEmtyPagePersent_EditValueChanging);
            // 
            // lbEmptyPage
            // 
            lbEmptyPage.Location = new Point(36, 80);
            lbEmptyPage.Name = "lbEmptyPage";
            lbEmptyPage.Size = new Size(128, 13);
            lbEmptyPage.TabIndex = 25;
            lbEmptyPage.Text = "Процент белых пикселей";
            // 
            // lbCountPage
            // 
            lbCountPage.Location = new Point(36, 129);
            lbCountPage.Name = "lbCountPage";
            lbCountPage.Size = new Size(141, 13);
            lbCountPage.TabIndex = 23;
            lbCountPage.Text = "Число страниц в документе";
            // 
            // teCountPages
            // 
            teCountPages.EditValue = "1";
            teCountPages.Location = new Point(183, 129);
            teCountPages.Name = "teCountPages";
            teCountPages.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            teCountPages.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            teCountPages.Properties.Mask.AutoComplete = DevExpress.XtraEditors.Mask.AutoCompleteType.Optimistic;
            teCountPages.Properties.Mask.EditMask = "f0";
            teCountPages.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            teCountPages.Properties.Mask.ShowPlaceHolders = false;
            teCountPages.Properties.MaxLength = 3;
            teCountPages.Properties.NullText = "1";
            teCountPages.Size = new Size(51, 20);
            teCountPages.TabIndex = 22;
            teCountPages.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // rbFixPageCount
            // 
            rbFixPageCount.AutoSize = true;
            rbFixPageCount.Location = new Point(16, 102);
            rbFixPageCount.Name = "rbFixPageCount";
            rbFixPageCount.Size = new Size(198, 17);
            rbFixPageCount.TabIndex = 2;
            rbFixPageCount.Text = "С фиксированным числом страниц";
            rbFixPageCount.UseVisualStyleBackColor = true;
            rbFixPageCount.Click += new System.EventHandler(rbFixPageCount_Click);
            // 
            // rbwithEmptyPageDocument
            // 
            rbwithEmptyPageDocument.AllowDrop = true;
            rbwithEmptyPageDocument.AutoSize = true;
            rbwithEmptyPageDocument.Location = new Point(16, 54);
            rbwithEmptyPageDocument.Name = "rbwithEmptyPageDocument";
            rbwithEmptyPageDocument.Size = new Size(243, 17);
            rbwithEmptyPageDocument.TabIndex = 1;
            rbwithEmptyPageDocument.Text = "С разделением документов пустым листом";
            rbwithEmptyPageDocument.UseVisualStyleBackColor = true;
            rbwithEmptyPageDocument.Click += new System.EventHandler(rbwithEmptyPageDocument_Click);
            // 
            // rbOneDocument
            // 
            rbOneDocument.AutoSize = true;
            rbOneDocument.Checked = true;
            rbOneDocument.Location = new Point(16, 34);
            rbOneDocument.Name = "rbOneDocument";
            rbOneDocument.Size = new Size(136, 17);
            rbOneDocument.TabIndex = 0;
            rbOneDocument.TabStop = true;
            rbOneDocument.Text = "Отдельный документ";
            rbOneDocument.UseVisualStyleBackColor = true;
            rbOneDocument.Click += new System.EventHandler(rbOneDocument_Click);
            // 
            // RecognizePage
            // 
            RecognizePage.Appearance.Header.Options.UseTextOptions = true;
            RecognizePage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            RecognizePage.Controls.Add(RecognizeSystemBtn);
            RecognizePage.Controls.Add(RecognizeFileFormat);
            RecognizePage.Controls.Add(RecognizeFileFormatBtn);
            RecognizePage.Controls.Add(RecognizeSystemLbl);
            RecognizePage.Name = "RecognizePage";
            RecognizePage.Size = new Size(414, 405);
            RecognizePage.Text = "Распознавание";
            // 
            // RecognizeSystemBtn
            // 
            RecognizeSystemBtn.EditValue = "";
            RecognizeSystemBtn.Location = new Point(13, 43);
            RecognizeSystemBtn.Name = "RecognizeSystemBtn";
            RecognizeSystemBtn.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            RecognizeSystemBtn.Properties.Items.AddRange(new object[] {
                "FineReader 6.0 Scripting Edition",
                "FineReader 7.0 Scripting Edition",
                "FineReader Engine 9.0"});
            RecognizeSystemBtn.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            RecognizeSystemBtn.Size = new Size(387, 20);
            RecognizeSystemBtn.TabIndex = 17;
            RecognizeSystemBtn.TabStop = false;
            RecognizeSystemBtn.CloseUp += new CloseUpEventHandler(RecognizeSystemBtn_CloseUp);
            RecognizeSystemBtn.EditValueChanged += new System.EventHandler(RecognizeSystemBtn_EditValueChanged);
            // 
            // RecognizeFileFormat
            // 
            RecognizeFileFormat.AccessibleRole = AccessibleRole.None;
            RecognizeFileFormat.Location = new Point(13, 80);
            RecognizeFileFormat.Name = "RecognizeFileFormat";
            RecognizeFileFormat.Size = new Size(154, 13);
            RecognizeFileFormat.TabIndex = 16;
            RecognizeFileFormat.Text = "Формат распознанных файлов";
            // 
            // RecognizeFileFormatBtn
            // 
            RecognizeFileFormatBtn.EditValue = "";
            RecognizeFileFormatBtn.Location = new Point(13, 99);
            RecognizeFileFormatBtn.Name = "RecognizeFileFormatBtn";
            RecognizeFileFormatBtn.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton(ButtonPredefines.Combo)});
            RecognizeFileFormatBtn.Properties.Items.AddRange(new object[] {
                "DOCX",
                "RTF",
                "PDF"});
            RecognizeFileFormatBtn.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            RecognizeFileFormatBtn.Size = new Size(387, 20);
            RecognizeFileFormatBtn.TabIndex = 15;
            RecognizeFileFormatBtn.TabStop = false;
            RecognizeFileFormatBtn.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // RecognizeSystemLbl
            // 
            RecognizeSystemLbl.Location = new Point(13, 24);
            RecognizeSystemLbl.Name = "RecognizeSystemLbl";
            RecognizeSystemLbl.Size = new Size(121, 13);
            RecognizeSystemLbl.TabIndex = 13;
            RecognizeSystemLbl.Text = "Система распознавания";
            // 
            // ExportPage
            // 
            ExportPage.Appearance.Header.Options.UseTextOptions = true;
            ExportPage.Appearance.Header.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            ExportPage.Controls.Add(AutoConnectCedt);
            ExportPage.Controls.Add(ConvertToPdfCEdt);
            ExportPage.Controls.Add(ExportGroupCntr);
            ExportPage.Controls.Add(DelFilesAfterExport);
            ExportPage.Name = "ExportPage";
            ExportPage.Size = new Size(414, 405);
            ExportPage.Text = "Экспорт";
            // 
            // AutoConnectCedt
            // 
            AutoConnectCedt.Location = new Point(13, 259);
            AutoConnectCedt.Name = "AutoConnectCedt";
            AutoConnectCedt.Properties.Caption = "Автоподключение";
            AutoConnectCedt.Size = new Size(294, 19);
            AutoConnectCedt.TabIndex = 31;
            AutoConnectCedt.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // ConvertToPdfCEdt
            // 
            ConvertToPdfCEdt.Location = new Point(13, 238);
            ConvertToPdfCEdt.Name = "ConvertToPdfCEdt";
            ConvertToPdfCEdt.Properties.Caption = "Конвертировать файлы в формат PDF при экспорте";
            ConvertToPdfCEdt.Size = new Size(294, 19);
            ConvertToPdfCEdt.TabIndex = 30;
            ConvertToPdfCEdt.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // ExportGroupCntr
            // 
            ExportGroupCntr.Controls.Add(DeloRB);
            ExportGroupCntr.Controls.Add(ExportJournalWithDeloRB);
            ExportGroupCntr.Controls.Add(ExportToJournalRB);
            ExportGroupCntr.Controls.Add(ExportJournalWithDeloBtnEd);
            ExportGroupCntr.Controls.Add(DeloBtn);
            ExportGroupCntr.Controls.Add(ExportToJournalBtn);
            ExportGroupCntr.Location = new Point(12, 15);
            ExportGroupCntr.Name = "ExportGroupCntr";
            ExportGroupCntr.Size = new Size(386, 197);
            ExportGroupCntr.TabIndex = 29;
            ExportGroupCntr.Text = "Режим экспорта";
            ExportGroupCntr.Paint += new PaintEventHandler(groupControl3_Paint);
            // 
            // DeloRB
            // 
            DeloRB.AutoSize = true;
            DeloRB.Location = new Point(10, 142);
            DeloRB.Name = "DeloRB";
            DeloRB.Size = new Size(116, 17);
            DeloRB.TabIndex = 34;
            DeloRB.Text = "Привязать к делу";
            DeloRB.UseVisualStyleBackColor = true;
            DeloRB.Click += new System.EventHandler(RBChanged);
            // 
            // ExportJournalWithDeloRB
            // 
            ExportJournalWithDeloRB.AutoSize = true;
            ExportJournalWithDeloRB.Location = new Point(10, 89);
            ExportJournalWithDeloRB.Name = "ExportJournalWithDeloRB";
            ExportJournalWithDeloRB.Size = new Size(261, 17);
            ExportJournalWithDeloRB.TabIndex = 33;
            ExportJournalWithDeloRB.Text = "Экспортировать в журнал и привязать к делу";
            ExportJournalWithDeloRB.UseVisualStyleBackColor = true;
            ExportJournalWithDeloRB.Click += new System.EventHandler(RBChanged);
            // 
            // ExportToJournalRB
            // 
            ExportToJournalRB.AutoSize = true;
            ExportToJournalRB.Checked = true;
            ExportToJournalRB.Location = new Point(10, 32);
            ExportToJournalRB.Name = "ExportToJournalRB";
            ExportToJournalRB.Size = new Size(159, 17);
            ExportToJournalRB.TabIndex = 32;
            ExportToJournalRB.TabStop = true;
            ExportToJournalRB.Text = "Экспортировать в журнал";
            ExportToJournalRB.UseVisualStyleBackColor = true;
            ExportToJournalRB.Click += new System.EventHandler(RBChanged);
            // 
            // ExportJournalWithDeloBtnEd
            // 
            ExportJournalWithDeloBtnEd.EditValue = "";
            ExportJournalWithDeloBtnEd.Location = new Point(9, 113);
            ExportJournalWithDeloBtnEd.Name = "ExportJournalWithDeloBtnEd";
            ExportJournalWithDeloBtnEd.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            ExportJournalWithDeloBtnEd.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            ExportJournalWithDeloBtnEd.Size = new Size(367, 20);
            ExportJournalWithDeloBtnEd.TabIndex = 31;
            ExportJournalWithDeloBtnEd.Tag = "";
            ExportJournalWithDeloBtnEd.ButtonClick += new ButtonPressedEventHandler(ExportToClick);
            ExportJournalWithDeloBtnEd.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // DeloBtn
            // 
            DeloBtn.EditValue = "";
            DeloBtn.Location = new Point(9, 165);
            DeloBtn.Name = "DeloBtn";
            DeloBtn.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            DeloBtn.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            DeloBtn.Size = new Size(367, 20);
            DeloBtn.TabIndex = 30;
            DeloBtn.ButtonClick += new ButtonPressedEventHandler(ExportToClick);
            DeloBtn.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // ExportToJournalBtn
            // 
            ExportToJournalBtn.EditValue = "";
            ExportToJournalBtn.Location = new Point(9, 55);
            ExportToJournalBtn.Name = "ExportToJournalBtn";
            ExportToJournalBtn.Properties.Buttons.AddRange(new EditorButton[] {
                new EditorButton()});
            ExportToJournalBtn.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            ExportToJournalBtn.Size = new Size(367, 20);
            ExportToJournalBtn.TabIndex = 29;
            ExportToJournalBtn.Tag = "";
            ExportToJournalBtn.ButtonClick += new ButtonPressedEventHandler(ExportToClick);
            ExportToJournalBtn.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // DelFilesAfterExport
            // 
            DelFilesAfterExport.Location = new Point(13, 218);
            DelFilesAfterExport.Name = "DelFilesAfterExport";
            DelFilesAfterExport.Properties.Caption = "Удалять файлы сразу после экспорта";
            DelFilesAfterExport.Size = new Size(240, 19);
            DelFilesAfterExport.TabIndex = 19;
            DelFilesAfterExport.EditValueChanged += new System.EventHandler(Properties_EditValueChanged);
            // 
            // ScanBarCodePage
            // 
            ScanBarCodePage.Controls.Add(BarCodeAutoScan);
            ScanBarCodePage.Controls.Add(BarCodeScanGroupCntr);
            ScanBarCodePage.Name = "ScanBarCodePage";
            ScanBarCodePage.Size = new Size(414, 405);
            ScanBarCodePage.Text = "Распознавание штрих-кода";
            // 
            // BarCodeAutoScan
            // 
            BarCodeAutoScan.Location = new Point(2, 15);
            BarCodeAutoScan.Name = "BarCodeAutoScan";
            BarCodeAutoScan.Properties.Caption = "Распознавать штрих-код при сканировании";
            BarCodeAutoScan.Size = new Size(246, 19);
            BarCodeAutoScan.TabIndex = 2;
            BarCodeAutoScan.ToolTip = "Автоматически распознать штрих-код при сканировании документа";
            BarCodeAutoScan.CheckedChanged += new System.EventHandler(BarCodeAutoScan_CheckedChanged);
            // 
            // BarCodeScanGroupCntr
            // 
            BarCodeScanGroupCntr.Controls.Add(panelControl1);
            BarCodeScanGroupCntr.Controls.Add(PageTE);
            BarCodeScanGroupCntr.Controls.Add(PageLbl);
            BarCodeScanGroupCntr.Controls.Add(ClearSettingButton);
            BarCodeScanGroupCntr.Controls.Add(ApplyBarCodeSettingButton);
            BarCodeScanGroupCntr.Controls.Add(HeightTE);
            BarCodeScanGroupCntr.Controls.Add(WidthTE);
            BarCodeScanGroupCntr.Controls.Add(Y1TE);
            BarCodeScanGroupCntr.Controls.Add(X1TE);
            BarCodeScanGroupCntr.Controls.Add(HeightLbl);
            BarCodeScanGroupCntr.Controls.Add(WidthLbl);
            BarCodeScanGroupCntr.Controls.Add(Y1Lbl);
            BarCodeScanGroupCntr.Controls.Add(X1Lbl);
            BarCodeScanGroupCntr.Controls.Add(checkButton1);
            BarCodeScanGroupCntr.Enabled = false;
            BarCodeScanGroupCntr.Location = new Point(4, 45);
            BarCodeScanGroupCntr.Name = "BarCodeScanGroupCntr";
            BarCodeScanGroupCntr.Size = new Size(409, 240);
            BarCodeScanGroupCntr.TabIndex = 1;
            BarCodeScanGroupCntr.Text = "Область распознавания штрих-кода";
            // 
            // panelControl1
            // 
            panelControl1.Appearance.BackColor = SystemColors.AppWorkspace;
            panelControl1.Appearance.Options.UseBackColor = true;
            panelControl1.BorderStyle = BorderStyles.Simple;
            panelControl1.Controls.Add(pagePanel);
            panelControl1.Location = new Point(5, 25);
            panelControl1.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            panelControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            panelControl1.Name = "panelControl1";
            panelControl1.Size = new Size(204, 210);
            panelControl1.TabIndex = 13;
            // 
            // pagePanel
            // 
            pagePanel.Appearance.BackColor = Color.White;
            pagePanel.Appearance.Options.UseBackColor = true;
            pagePanel.BorderStyle = BorderStyles.Simple;
            pagePanel.Location = new Point(33, 32);
            pagePanel.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            pagePanel.LookAndFeel.UseDefaultLookAndFeel = false;
            pagePanel.Name = "pagePanel";
            pagePanel.Size = new Size(133, 145);
            pagePanel.TabIndex = 0;
            pagePanel.Paint += new PaintEventHandler(pagePanel_Paint);
            pagePanel.MouseDown += new MouseEventHandler(pagePanel_MouseDown);
            pagePanel.MouseMove += new MouseEventHandler(pagePanel_MouseMove);
            pagePanel.MouseUp += new MouseEventHandler(pagePanel_MouseUp);
            // 
            // PageTE
            // 
            PageTE.Location = new Point(296, 182);
            PageTE.Name = "PageTE";
            PageTE.Properties.Mask.EditMask = "\\d+";
            PageTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            PageTE.Properties.Mask.UseMaskAsDisplayFormat = true;
            PageTE.Size = new Size(86, 20);
            PageTE.TabIndex = 12;
            // 
            // PageLbl
            // 
            PageLbl.Location = new Point(215, 185);
            PageLbl.Name = "PageLbl";
            PageLbl.Size = new Size(53, 13);
            PageLbl.TabIndex = 11;
            PageLbl.Text = "Страница:";
            // 
            // ClearSettingButton
            // 
            ClearSettingButton.Enabled = false;
            ClearSettingButton.Location = new Point(307, 212);
            ClearSettingButton.Name = "ClearSettingButton";
            ClearSettingButton.Size = new Size(75, 23);
            ClearSettingButton.TabIndex = 10;
            ClearSettingButton.Text = "Очистить";
            ClearSettingButton.ToolTip = "Очистить область распознавания штрих-кода";
            ClearSettingButton.Click += new System.EventHandler(CleanSettingButton_Click);
            // 
            // ApplyBarCodeSettingButton
            // 
            ApplyBarCodeSettingButton.Enabled = false;
            ApplyBarCodeSettingButton.Location = new Point(215, 212);
            ApplyBarCodeSettingButton.Name = "ApplyBarCodeSettingButton";
            ApplyBarCodeSettingButton.Size = new Size(75, 23);
            ApplyBarCodeSettingButton.TabIndex = 9;
            ApplyBarCodeSettingButton.Text = "Применить";
            ApplyBarCodeSettingButton.ToolTip = "Применить область распознавания штрих-кода";
            ApplyBarCodeSettingButton.Click += new System.EventHandler(ApplyBarCodeSettingButton_Click);
            // 
            // HeightTE
            // 
            HeightTE.EditValue = "0";
            HeightTE.Location = new Point(296, 156);
            HeightTE.Name = "HeightTE";
            HeightTE.Properties.Mask.EditMask = "\\d+";
            HeightTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            HeightTE.Properties.Mask.UseMaskAsDisplayFormat = true;
            HeightTE.Properties.ReadOnly = true;
            HeightTE.Size = new Size(86, 20);
            HeightTE.TabIndex = 8;
            // 
            // WidthTE
            // 
            WidthTE.EditValue = "0";
            WidthTE.Location = new Point(296, 130);
            WidthTE.Name = "WidthTE";
            WidthTE.Properties.Mask.EditMask = "\\d+";
            WidthTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            WidthTE.Properties.Mask.UseMaskAsDisplayFormat = true;
            WidthTE.Properties.ReadOnly = true;
            WidthTE.Size = new Size(86, 20);
            WidthTE.TabIndex = 7;
            // 
            // Y1TE
            // 
            Y1TE.EditValue = "0";
            Y1TE.Location = new Point(296, 104);
            Y1TE.Name = "Y1TE";
            Y1TE.Properties.Mask.EditMask = "\\d+";
            Y1TE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            Y1TE.Properties.Mask.UseMaskAsDisplayFormat = true;
            Y1TE.Properties.ReadOnly = true;
            Y1TE.Size = new Size(86, 20);
            Y1TE.TabIndex = 6;
            // 
            // X1TE
            // 
            X1TE.EditValue = "0";
            X1TE.Location = new Point(296, 78);
            X1TE.Name = "X1TE";
            X1TE.Properties.Mask.EditMask = "\\d+";
            X1TE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            X1TE.Properties.Mask.UseMaskAsDisplayFormat = true;
            X1TE.Properties.ReadOnly = true;
            X1TE.Size = new Size(86, 20);
            X1TE.TabIndex = 5;
            // 
            // HeightLbl
            // 
            HeightLbl.Location = new Point(215, 159);
            HeightLbl.Name = "HeightLbl";
            HeightLbl.Size = new Size(60, 13);
            HeightLbl.TabIndex = 4;
            HeightLbl.Text = "Высота, мм:";
            // 
            // WidthLbl
            // 
            WidthLbl.Location = new Point(215, 133);
            WidthLbl.Name = "WidthLbl";
            WidthLbl.Size = new Size(63, 13);
            WidthLbl.TabIndex = 3;
            WidthLbl.Text = "Ширина, мм:";
            // 
            // Y1Lbl
            // 
            Y1Lbl.Location = new Point(215, 107);
            Y1Lbl.Name = "Y1Lbl";
            Y1Lbl.Size = new Size(35, 13);
            Y1Lbl.TabIndex = 2;
            Y1Lbl.Text = "Y1, мм:";
            // 
            // X1Lbl
            // 
            X1Lbl.Location = new Point(215, 81);
            X1Lbl.Name = "X1Lbl";
            X1Lbl.Size = new Size(35, 13);
            X1Lbl.TabIndex = 1;
            X1Lbl.Text = "X1, мм:";
            // 
            // checkButton1
            // 
            checkButton1.Image = GarroTor.Properties.Resources.Выделение_области;
            checkButton1.Location = new Point(215, 38);
            checkButton1.Name = "checkButton1";
            checkButton1.Size = new Size(167, 23);
            checkButton1.TabIndex = 0;
            checkButton1.Text = "Выделить область";
            checkButton1.CheckedChanged += new System.EventHandler(checkButton1_CheckedChanged);
            // 
            // CnclButton
            // 
            CnclButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CnclButton.DialogResult = DialogResult.Cancel;
            CnclButton.Location = new Point(273, 614);
            CnclButton.Name = "CnclButton";
            CnclButton.Size = new Size(75, 23);
            CnclButton.TabIndex = 1;
            CnclButton.Text = "Отмена";
            CnclButton.Click += new System.EventHandler(CancelButton_Click);
            // 
            // OKButton
            // 
            OKButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            OKButton.DialogResult = DialogResult.OK;
            OKButton.Location = new Point(192, 614);
            OKButton.Name = "OKButton";
            OKButton.Size = new Size(75, 23);
            OKButton.TabIndex = 2;
            OKButton.Text = "ОК";
            OKButton.Click += new System.EventHandler(OKButton_Click);
            // 
            // xtraTabPage4
            // 
            xtraTabPage4.Name = "xtraTabPage4";
            xtraTabPage4.Size = new Size(321, 325);
            // 
            // groupControl1
            // 
            groupControl1.Location = new Point(8, 19);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new Size(307, 166);
            groupControl1.TabIndex = 2;
            // 
            // checkBox1
            // 
            checkBox1.AutoSize = true;
            checkBox1.Checked = true;
            checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBox1.Location = new Point(21, 43);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new Size(102, 17);
            checkBox1.TabIndex = 0;
            checkBox1.Text = "Документ TIFF";
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            checkBox2.AutoSize = true;
            checkBox2.Checked = true;
            checkBox2.CheckState = System.Windows.Forms.CheckState.Checked;
            checkBox2.Location = new Point(21, 67);
            checkBox2.Name = "checkBox2";
            checkBox2.Size = new Size(101, 17);
            checkBox2.TabIndex = 1;
            checkBox2.Text = "Документ PDF";
            checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            checkBox3.AutoSize = true;
            checkBox3.Location = new Point(21, 91);
            checkBox3.Name = "checkBox3";
            checkBox3.Size = new Size(99, 17);
            checkBox3.TabIndex = 2;
            checkBox3.Text = "Фалйлы JPEG";
            checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox4
            // 
            checkBox4.AutoSize = true;
            checkBox4.Location = new Point(175, 43);
            checkBox4.Name = "checkBox4";
            checkBox4.Size = new Size(89, 17);
            checkBox4.TabIndex = 3;
            checkBox4.Text = "Файлы PNG";
            checkBox4.UseVisualStyleBackColor = true;
            // 
            // checkBox5
            // 
            checkBox5.AutoSize = true;
            checkBox5.Location = new Point(175, 67);
            checkBox5.Name = "checkBox5";
            checkBox5.Size = new Size(89, 17);
            checkBox5.TabIndex = 4;
            checkBox5.Text = "Файлы BMP";
            checkBox5.UseVisualStyleBackColor = true;
            // 
            // checkBox6
            // 
            checkBox6.AutoSize = true;
            checkBox6.Location = new Point(175, 91);
            checkBox6.Name = "checkBox6";
            checkBox6.Size = new Size(83, 17);
            checkBox6.TabIndex = 5;
            checkBox6.Text = "Файлы GIF";
            checkBox6.UseVisualStyleBackColor = true;
            // 
            // ConfirmButton
            // 
            ConfirmButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            ConfirmButton.Location = new Point(355, 613);
            ConfirmButton.Name = "ConfirmButton";
            ConfirmButton.Size = new Size(75, 23);
            ConfirmButton.TabIndex = 3;
            ConfirmButton.Text = "Применить";
            ConfirmButton.Click += new System.EventHandler(ConfirmButton_Click);
            // 
            // GroupBxProfiles
            // 
            GroupBxProfiles.Controls.Add(DelProfileLbl);
            GroupBxProfiles.Controls.Add(SaveProfileLbl);
            GroupBxProfiles.Controls.Add(ChangeProfileLbl);
            GroupBxProfiles.Controls.Add(CurrentProfileLbl);
            GroupBxProfiles.Controls.Add(ChangeProfileBtn);
            GroupBxProfiles.Controls.Add(DeleteProfilesButton);
            GroupBxProfiles.Controls.Add(SaveProfilesButton);
            GroupBxProfiles.Location = new Point(16, 9);
            GroupBxProfiles.Name = "GroupBxProfiles";
            GroupBxProfiles.Size = new Size(409, 115);
            GroupBxProfiles.TabIndex = 13;
            GroupBxProfiles.TabStop = false;
            GroupBxProfiles.Text = "Пользовательские профили";
            // 
            // DelProfileLbl
            // 
            DelProfileLbl.Location = new Point(14, 89);
            DelProfileLbl.Name = "DelProfileLbl";
            DelProfileLbl.Size = new Size(201, 13);
            DelProfileLbl.TabIndex = 19;
            DelProfileLbl.Text = "Удаление профиля из списка профилей";
            // 
            // SaveProfileLbl
            // 
            SaveProfileLbl.Location = new Point(14, 66);
            SaveProfileLbl.Name = "SaveProfileLbl";
            SaveProfileLbl.Size = new Size(215, 13);
            SaveProfileLbl.TabIndex = 18;
            SaveProfileLbl.Text = "Сохранение текущих настроек в профиль";
            // 
            // ChangeProfileLbl
            // 
            ChangeProfileLbl.Location = new Point(14, 44);
            ChangeProfileLbl.Name = "ChangeProfileLbl";
            ChangeProfileLbl.Size = new Size(131, 13);
            ChangeProfileLbl.TabIndex = 17;
            ChangeProfileLbl.Text = "Смена текущего профиля";
            // 
            // CurrentProfileLbl
            // 
            CurrentProfileLbl.Appearance.ForeColor = Color.Black;
            CurrentProfileLbl.Location = new Point(14, 20);
            CurrentProfileLbl.Name = "CurrentProfileLbl";
            CurrentProfileLbl.Size = new Size(191, 13);
            CurrentProfileLbl.TabIndex = 16;
            CurrentProfileLbl.Text = "Текущий профиль: Профиль для Анны";
            // 
            // ChangeProfileBtn
            // 
            ChangeProfileBtn.Location = new Point(329, 39);
            ChangeProfileBtn.Name = "ChangeProfileBtn";
            ChangeProfileBtn.Size = new Size(65, 20);
            ChangeProfileBtn.TabIndex = 11;
            ChangeProfileBtn.Text = "Изменить";
            ChangeProfileBtn.Click += new System.EventHandler(ChangeProfileBtn_Click);
            // 
            // DeleteProfilesButton
            // 
            DeleteProfilesButton.Location = new Point(329, 85);
            DeleteProfilesButton.Name = "DeleteProfilesButton";
            DeleteProfilesButton.Size = new Size(65, 20);
            DeleteProfilesButton.TabIndex = 10;
            DeleteProfilesButton.Text = "Удалить";
            DeleteProfilesButton.Click += new System.EventHandler(DeleteProfilesButton_Click);
            // 
            // SaveProfilesButton
            // 
            SaveProfilesButton.Location = new Point(329, 62);
            SaveProfilesButton.Name = "SaveProfilesButton";
            SaveProfilesButton.Size = new Size(65, 20);
            SaveProfilesButton.TabIndex = 9;
            SaveProfilesButton.Text = "Сохранить";
            SaveProfilesButton.Click += new System.EventHandler(SaveProfilesButton_Click);
            // 
            // PropertiesForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(442, 641);
            Controls.Add(GroupBxProfiles);
            Controls.Add(ConfirmButton);
            Controls.Add(OKButton);
            Controls.Add(CnclButton);
            Controls.Add(PropertiesTabControl);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(450, 549);
            Name = "PropertiesForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Настройки";
            Load += new System.EventHandler(PropertiesForm_Load);
            ((System.ComponentModel.ISupportInitialize)(PropertiesTabControl)).EndInit();
            PropertiesTabControl.ResumeLayout(false);
            SaveTabPage.ResumeLayout(false);
            SaveTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(cbFormatManyPage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cbFormatFileOnePage.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(FileNameCbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(HideDialogChk.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(TiffCompressionCbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(MaxFileSizeTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ControlMaxFileSizeCbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(WorkPathButtonEdit.Properties)).EndInit();
            ScanTabPage.ResumeLayout(false);
            ScanTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(ProtocolSelectBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ShowProfilesWindowEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(CompulsoryScanningCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ActiveScanCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(TwainImageFilecbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(TwainCompressionCbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(PaperSixeCbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ColorModelCbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(RezolutionCbx.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(SelectTwaiSourcebuttonEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(DuplexCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ShowScanPropertiesCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(SelectShownPageComboBoxEdit.Properties)).EndInit();
            AutoCorrectionPage.ResumeLayout(false);
            SelfCorrectionGroupBox.ResumeLayout(false);
            SelfCorrectionGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(trancateСheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ContrastTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(BrightnessTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ContrasttrackBarControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ContrasttrackBarControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(BrightnesstrackBarControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(BrightnesstrackBarControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(RotateScanComboBoxEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(UnskewCheckEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(AutocorrectionPromptImageEdit.Properties)).EndInit();
            ScanTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(groupControl2)).EndInit();
            groupControl2.ResumeLayout(false);
            groupControl2.PerformLayout();
            PacketScanPage.ResumeLayout(false);
            PacketScanPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(grCtrScanRegim)).EndInit();
            grCtrScanRegim.ResumeLayout(false);
            grCtrScanRegim.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(teEmtyPagePersent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(teCountPages.Properties)).EndInit();
            RecognizePage.ResumeLayout(false);
            RecognizePage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(RecognizeSystemBtn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(RecognizeFileFormatBtn.Properties)).EndInit();
            ExportPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(AutoConnectCedt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ConvertToPdfCEdt.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ExportGroupCntr)).EndInit();
            ExportGroupCntr.ResumeLayout(false);
            ExportGroupCntr.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(ExportJournalWithDeloBtnEd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(DeloBtn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ExportToJournalBtn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(DelFilesAfterExport.Properties)).EndInit();
            ScanBarCodePage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(BarCodeAutoScan.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(BarCodeScanGroupCntr)).EndInit();
            BarCodeScanGroupCntr.ResumeLayout(false);
            BarCodeScanGroupCntr.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(panelControl1)).EndInit();
            panelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(pagePanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(PageTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(HeightTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(WidthTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(Y1TE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(X1TE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(groupControl1)).EndInit();
            GroupBxProfiles.ResumeLayout(false);
            GroupBxProfiles.PerformLayout();
            ResumeLayout(false);
        }

        private XtraTabControl PropertiesTabControl;
        private XtraTabPage ScanTabPage;
        private XtraTabPage ScanTabPage1;
        private SimpleButton CnclButton;
        private SimpleButton OKButton;
        private LabelControl ShowFirstrPagelabel;
        private ComboBoxEdit SelectShownPageComboBoxEdit;
        private XtraTabPage SaveTabPage;
        private XtraTabPage xtraTabPage4;
        private GroupControl groupControl1;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private CheckBox checkBox4;
        private CheckBox checkBox5;
        private CheckBox checkBox6;
        private XtraTabPage AutoCorrectionPage;
        private GroupBox SelfCorrectionGroupBox;
        private LabelControl labelControl8;
        private TrackBarControl ContrasttrackBarControl;
        private LabelControl labelControl7;
        private TrackBarControl BrightnesstrackBarControl;
        private LabelControl RotateScanPageLabelControl;
        private ComboBoxEdit RotateScanComboBoxEdit;
        private CheckEdit UnskewCheckEdit;
        private ButtonEdit SelectTwaiSourcebuttonEdit;
        private CheckEdit DuplexCheckEdit;
        private LabelControl labelControl1;
        private CheckEdit ShowScanPropertiesCheckEdit;
        private XtraTabPage NameTemplatePage;
        private LabelControl ColorModelLbl;
        private ComboBoxEdit ColorModelCbx;
        private LabelControl RezolutionLbl;
        private ComboBoxEdit RezolutionCbx;
        private LabelControl PaperSizeLbl;
        private ComboBoxEdit PaperSixeCbx;
        private TextEdit ContrastTE;
        private TextEdit BrightnessTE;
        private ComboBoxEdit ControlMaxFileSizeCbx;
        private ButtonEdit WorkPathButtonEdit;
        private LabelControl WorkPathlabelControl;
        private GroupControl groupControl2;
        private CheckBox GIFcheckBox;
        private CheckBox TIFFcheckBox;
        private CheckBox PNGcheckBox;
        private CheckBox PDFcheckBox;
        private CheckBox BMPcheckBox;
        private CheckBox JPEGcheckBox;
        private LabelControl ControlMaxFileSizeLbl;
        private LabelControl MaxFileSizeLbl;
        private TextEdit MaxFileSizeTE;
        private XtraTabPage PacketScanPage;
        private GroupControl grCtrScanRegim;
        private RadioButton rbFixPageCount;
        private RadioButton rbwithEmptyPageDocument;
        private RadioButton rbOneDocument;
        private LabelControl lbCountPage;
        private TextEdit teCountPages;
        private LabelControl lbTemplateName;
        private LabelControl lbCaptionTemplateName;
        private SimpleButton btnTuning;
        private SimpleButton btnDefault;
        private XtraTabPage RecognizePage;
        private XtraTabPage ExportPage;
        private CheckEdit DelFilesAfterExport;
        private LabelControl RecognizeFileFormat;
        private ComboBoxEdit RecognizeFileFormatBtn;
        private LabelControl RecognizeSystemLbl;
        private ComboBoxEdit RecognizeSystemBtn;
        private LabelControl TiffCompressionLbl;
        private ComboBoxEdit TiffCompressionCbx;
        private GroupControl ExportGroupCntr;
        private RadioButton DeloRB;
        private RadioButton ExportJournalWithDeloRB;
        private RadioButton ExportToJournalRB;
        private ButtonEdit ExportJournalWithDeloBtnEd;
        private ButtonEdit DeloBtn;
        private ButtonEdit ExportToJournalBtn;
        private SimpleButton ConfirmButton;
        private LabelControl lbEmptyPage;
        private TextEdit teEmtyPagePersent;
        private CheckEdit ConvertToPdfCEdt;
        private CheckEdit AutoConnectCedt;
        private LabelControl TwainCompressionLbl;
        private ComboBoxEdit TwainCompressionCbx;
        private LabelControl TwainImageFileLbl;
        private ComboBoxEdit TwainImageFilecbx;
        private CheckEdit CompulsoryScanningCheckEdit;
        private CheckEdit ActiveScanCheckEdit;
        private GroupBox GroupBxProfiles;
        private SimpleButton DeleteProfilesButton;
        private SimpleButton SaveProfilesButton;
        private SimpleButton ChangeProfileBtn;
        private LabelControl DelProfileLbl;
        private LabelControl SaveProfileLbl;
        private LabelControl ChangeProfileLbl;
        private LabelControl CurrentProfileLbl;
        private CheckEdit ShowProfilesWindowEdit;
        private XtraTabPage ScanBarCodePage;
        private CheckEdit BarCodeAutoScan;
        private GroupControl BarCodeScanGroupCntr;
        private CheckButton checkButton1;
        private TextEdit Y1TE;
        private TextEdit X1TE;
        private LabelControl HeightLbl;
        private LabelControl WidthLbl;
        private LabelControl Y1Lbl;
        private LabelControl X1Lbl;
        private TextEdit HeightTE;
        private TextEdit WidthTE;
        private SimpleButton ClearSettingButton;
        private SimpleButton ApplyBarCodeSettingButton;
        private TextEdit PageTE;
        private LabelControl PageLbl;
        private PanelControl panelControl1;
        private PanelControl pagePanel;
        private CheckEdit HideDialogChk;
        private LabelControl labelControl2;
        private ComboBoxEdit ProtocolSelectBox;
        private LabelControl FileNameLbl;
        private ComboBoxEdit FileNameCbx;
        private CheckEdit trancateСheckEdit;
        private LabelControl autocorrectionPromptLabelControl;
        private PictureEdit AutocorrectionPromptImageEdit;
        private FenreMexTrackBarControl trbPdfQuality;
        private LabelControl lbFormatManyPage;
        private ComboBoxEdit cbFormatManyPage;
        private LabelControl lbFileFormatOnePage;
        private ComboBoxEdit cbFormatFileOnePage;
    }
}
