/*
 * Builds the modal confirmation and settings windows used around document processing.
 * ConfirmDialogBase lays out a message label over a bottom strip of buttons. Subclasses fill the
 * label and add their buttons in OnLoad before calling base.OnLoad, and each button click stores
 * an integer code in ResultDialog, sets DialogResult and closes the window. The
 * DocumentErrorDialog subclasses supply only their two message texts; callers set FileName, IsMany
 * and IsFullRegim before showing. ChooseFileFormatForm writes into the SavingParameters it was
 * given only after its OK check passes. ProgressForm runs WorkFunc over WorkItems on the UI thread
 * once it is shown, pumping messages between items.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using GarroTor.Logic;
using GarroTor.Logic.Interface;

namespace GarroTor
{
    /// <summary>
    /// Окно с текстом и рядом кнопок; каждая кнопка закрывает окно и задает ResultDialog.
    /// </summary>
    public class ConfirmDialogBase : XtraForm
    {
        /// <summary>
        /// Protected so that subclasses can set the message text in their OnLoad; it fills whatever
        /// space the button strip leaves.
        /// </summary>
        protected readonly LabelControl MessageLabel = new LabelControl();
        /// <summary>
        /// Buttons flow right to left, so the first button a subclass adds ends up at the right
        /// edge.
        /// </summary>
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();

        public ConfirmDialogBase()
        {
            Text = StringConsts.cConfirm;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 130);
            MessageLabel.Dock = DockStyle.Fill;
            MessageLabel.Padding = new Padding(12);
            _buttons.Dock = DockStyle.Bottom;
            _buttons.FlowDirection = FlowDirection.RightToLeft;
            _buttons.Height = 40;
            // The fill label is added before the bottom strip so that the strip is docked first
            // and the label takes the remaining client area.
            Controls.Add(MessageLabel);
            Controls.Add(_buttons);
        }

        /// <summary>
        /// Код нажатой кнопки.
        /// </summary>
        public int ResultDialog { get; protected set; }

        /// <summary>
        /// Each button's handler captures its own result code, so several buttons can share one
        /// DialogResult (for example Yes) and still be told apart through ResultDialog. If the
        /// window is closed from the title bar, no handler runs and ResultDialog keeps its default
        /// of 0.
        /// </summary>
        protected void AddButton(string text, DialogResult dialogResult, int result)
        {
            var button = new SimpleButton { Text = text, AutoSize = true };
            button.Click += (s, e) =>
            {
                // ResultDialog carries the fine-grained choice (for example 3 for "yes to all"),
                // while DialogResult only distinguishes Yes, No, OK and Cancel.
                ResultDialog = result;
                DialogResult = dialogResult;
                Close();
            };
            _buttons.Controls.Add(button);
        }
    }

    /// <summary>
    /// Ошибка над документом при обработке списка: 1 - продолжить, 2 - пропустить документ,
    /// 3 - продолжить для всех, 4 - пропустить все (в полном режиме).
    /// </summary>
    public class DocumentErrorDialog : ConfirmDialogBase
    {
        /// <summary>
        /// Text for a step inside a list of documents; _textOne is used when a single document is
        /// processed.
        /// </summary>
        private readonly string _textMany;
        private readonly string _textOne;

        /// <summary>
        /// Protected, so the dialog is only created through subclasses that choose the texts.
        /// </summary>
        protected DocumentErrorDialog(string textMany, string textOne)
        {
            _textMany = textMany;
            _textOne = textOne;
        }

        /// <summary>
        /// Replaces the literal token "FileName" in the chosen text; a null value removes the
        /// token.
        /// </summary>
        public string FileName { get; set; }

        public bool IsMany { get; set; }

        public bool IsFullRegim { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            // The properties are read here rather than in the constructor, so callers must set
            // them before the form is shown.
            MessageLabel.Text = (IsMany ? _textMany : _textOne).Replace("FileName", FileName);
            // Because the strip fills from the right, the on-screen order from left to right is
            // Да, Да для всех, Нет, Нет для всех, giving codes 1, 3, 2, 4.
            if (IsMany)
            {
                if (IsFullRegim)
                    AddButton("Нет для всех", DialogResult.No, 4);
                AddButton("Нет", DialogResult.No, 2);
                if (IsFullRegim)
                    AddButton("Да для всех", DialogResult.Yes, 3);
                AddButton("Да", DialogResult.Yes, 1);
            }
            else
                AddButton("OK", DialogResult.OK, 2);
            // Buttons are added before the base call so they already exist when the Load event
            // reaches other handlers.
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// Only selects the deletion texts; the button logic is inherited.
    /// </summary>
    public class ConfirmDeletingFile : DocumentErrorDialog
    {
        public ConfirmDeletingFile() : base(StringConsts.cCaptionConfirmDeletingFileMany, StringConsts.cCaptionConfirmDeletingFileOne)
        {
        }
    }

    public class ConfirmRecognizeFile : DocumentErrorDialog
    {
        public ConfirmRecognizeFile() : base(StringConsts.cCaptionConfirmRecognitionMany, StringConsts.cCaptionConfirmRecognitionOne)
        {
        }
    }

    public class ConfirmExportFrm : DocumentErrorDialog
    {
        public ConfirmExportFrm() : base(StringConsts.cCaptionConfirmExportMany, StringConsts.cCaptionConfirmExportOne)
        {
        }
    }

    /// <summary>
    /// Файл больше допустимого размера: 1 - экспортировать, 2 - пропустить, 3 - экспортировать все,
    /// 4 - пропустить все такие файлы.
    /// </summary>
    public class ConfirmExportWithCheckMaxFileSizeForm : DocumentErrorDialog
    {
        /// <summary>
        /// Both cases use the same text, and IsMany is forced on so that the Yes/No buttons appear.
        /// "For all" buttons still need IsFullRegim to be set.
        /// </summary>
        public ConfirmExportWithCheckMaxFileSizeForm() : base(StringConsts.cCaptionMaxFileSizeLimit, StringConsts.cCaptionMaxFileSizeLimit)
        {
            IsMany = true;
        }
    }

    /// <summary>
    /// Документ с таким именем уже есть: SaveMode 1 - сохранить под другим именем, 2 - заменить.
    /// </summary>
    public class ConfirmDuplicateFileSave : ConfirmDialogBase
    {
        public string AFileName { get; set; }

        /// <summary>
        /// 0 means cancel (also when the window is closed from the title bar), 1 means save under
        /// another name and 2 means replace.
        /// </summary>
        public int SaveMode
        {
            get { return ResultDialog; }
        }

        protected override void OnLoad(EventArgs e)
        {
            MessageLabel.Text = StringConsts.cDuplicateFileSave.Replace("FileName", AFileName);
            // On screen the order is save-as, replace, cancel, because the first button added sits
            // rightmost.
            AddButton("Отмена", DialogResult.Cancel, 0);
            AddButton("Заменить", DialogResult.OK, 2);
            AddButton(StringConsts.cSaveAs, DialogResult.OK, 1);
            base.OnLoad(e);
        }
    }

    public class ConfirmDeleteRecognizeFile : ConfirmDialogBase
    {
        public string AFileName { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            MessageLabel.Text = StringConsts.cDeleteRecognize.Replace("FileName", AFileName);
            // Нет returns code 2 with Cancel and Да returns code 1 with OK; the same pattern is
            // used by the other yes/no dialogs.
            AddButton("Нет", DialogResult.Cancel, 2);
            AddButton("Да", DialogResult.OK, 1);
            base.OnLoad(e);
        }
    }

    public class ConfirmSaveProfile : ConfirmDialogBase
    {
        public string ProfileName { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            // Replaces the literal token "ProfileName" in the text.
            MessageLabel.Text = StringConsts.cProfileExists.Replace("ProfileName", ProfileName);
            AddButton("Нет", DialogResult.Cancel, 2);
            AddButton("Да", DialogResult.OK, 1);
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// Итог пакетного сканирования: сколько создано файлов и страниц.
    /// </summary>
    public class FinishPacketScanForm : ConfirmDialogBase
    {
        public int FileCount { get; set; }

        public int PageCount { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            // Overrides the caption the base constructor set.
            Text = StringConsts.cTwainCaption;
            // Every capital N in each template is replaced. For example, FileCount 3 and PageCount
            // 12 give the two lines with 3 and 12 filled in.
            MessageLabel.Text = StringConsts.cFilesCount.Replace("N", FileCount.ToString()) + Environment.NewLine
                + StringConsts.cPagesScan.Replace("N", PageCount.ToString());
            AddButton("OK", DialogResult.OK, 1);
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// Предупреждение перед экспортом документов в систему.
    /// </summary>
    public class ExportWarningDialog : ConfirmDialogBase
    {
        /// <summary>
        /// Must be non-null: OnLoad reads DefJournalId from it.
        /// </summary>
        private readonly IniParametrs _parameters;
        private readonly ITransmitter _transmitter;

        public ExportWarningDialog(IniParametrs parameters, ITransmitter transmitter)
        {
            _parameters = parameters;
            _transmitter = transmitter;
        }

        protected override void OnLoad(EventArgs e)
        {
            Text = StringConsts.cCaptionDocOperFormExport;
            // With DefJournalId 0 the dialog only reports that export parameters are missing and
            // offers just Cancel.
            MessageLabel.Text = _parameters.DefJournalId == 0 ? StringConsts.cNoParametrsToExport : StringConsts.cCaptionDocOperFormExport + "?";
            AddButton("Отмена", DialogResult.Cancel, 2);
            if (_parameters.DefJournalId != 0 && _transmitter != null)
                AddButton("OK", DialogResult.OK, 1);
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// Параметры оптимизации размера файла: цветовая модель (1 - черно-белое, 2 - оттенки серого,
    /// 3 - 16 бит, 4 - 24 бит) и разрешение.
    /// </summary>
    public class OptimizeSizeFrm : XtraForm
    {
        private readonly ComboBoxEdit _colorModel = new ComboBoxEdit();
        private readonly SpinEdit _resolution = new SpinEdit();
        private readonly CheckEdit _allPages = new CheckEdit();
        private readonly LabelControl _sizeLabel = new LabelControl();

        public OptimizeSizeFrm()
        {
            Text = "Оптимизация размера файла";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 170);
            _colorModel.Properties.Items.AddRange(new object[] { "Черно-белое", "Оттенки серого", "16 бит", "24 бит" });
            // Black-and-white is preselected, so ColorModel starts at 1.
            _colorModel.SelectedIndex = 0;
            _allPages.Text = "Применить ко всем страницам";
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.Controls.Add(new Label { Text = "Размер файла", AutoSize = true }, 0, 0);
            layout.Controls.Add(_sizeLabel, 1, 0);
            layout.Controls.Add(new Label { Text = "Цвета", AutoSize = true }, 0, 1);
            layout.Controls.Add(_colorModel, 1, 1);
            layout.Controls.Add(new Label { Text = "Разрешение, dpi", AutoSize = true }, 0, 2);
            layout.Controls.Add(_resolution, 1, 2);
            layout.Controls.Add(_allPages, 1, 3);
            // OK and Cancel close through the buttons' own DialogResult, with no validation.
            var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new SimpleButton { Text = "Отмена", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(layout);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public bool CheckMaxFileSize { get; set; }

        /// <summary>
        /// Размер файла в КБ.
        /// </summary>
        public long ImageSize { get; set; }

        /// <summary>
        /// Допустимый размер файла в КБ.
        /// </summary>
        public long MaxSize { get; set; }

        public SizeF Resolution
        {
            // One spin value serves both axes, so the resolution is always square.
            get { return new SizeF((float)_resolution.Value, (float)_resolution.Value); }
            // Only Width is taken: setting 300×200 shows 300 and reads back as 300×300.
            set { _resolution.Value = (decimal)value.Width; }
        }

        public int ColorModel
        {
            // Maps list positions 0..3 to codes 1..4; with no selection (index -1) the result is
            // 0.
            get { return _colorModel.SelectedIndex + 1; }
        }

        public bool CommitToAllPages
        {
            get { return _allPages.Checked; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // For example, ImageSize 850 with MaxSize 500 and the check on shows "850 КБ
            // (допустимо 500 КБ)" in red, because 850 > 500.
            _sizeLabel.Text = ImageSize + " КБ" + (CheckMaxFileSize ? " (допустимо " + MaxSize + " КБ)" : "");
            _sizeLabel.ForeColor = CheckMaxFileSize && ImageSize > MaxSize ? Color.Red : ForeColor;
            base.OnLoad(e);
        }
    }

    /// <summary>
    /// Выбор формата и имени сохраняемого файла.
    /// </summary>
    public class ChooseFileFormatForm : XtraForm, IFenreMexDialogForm
    {
        private readonly SavingParameters _parameters;
        private readonly TextEdit _fileName = new TextEdit();
        private readonly ComboBoxEdit _fileType = new ComboBoxEdit();
        private readonly CheckEdit _hideDialog = new CheckEdit();

        public ChooseFileFormatForm(SavingParameters parameters, int pageCount)
        {
            _parameters = parameters;
            Text = StringConsts.cSaveAs;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, 150);
            // With pageCount 1 or less every FileType is offered; otherwise only Pdf, Tiff and Tif
            // are offered.
            foreach (FileType type in Enum.GetValues(typeof(FileType)))
            {
                // Форматы без многостраничности годятся только для одной страницы.
                if (pageCount <= 1 || type == FileType.Pdf || type == FileType.Tiff || type == FileType.Tif)
                    _fileType.Properties.Items.Add(type);
            }
            _fileType.EditValue = parameters.TypeOfFile;
            _fileName.Text = parameters.FileName;
            _hideDialog.Text = "Больше не показывать";
            _hideDialog.Checked = parameters.HideSaveDialog;
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.Controls.Add(new Label { Text = "Имя файла", AutoSize = true }, 0, 0);
            layout.Controls.Add(_fileName, 1, 0);
            layout.Controls.Add(new Label { Text = "Формат", AutoSize = true }, 0, 1);
            layout.Controls.Add(_fileType, 1, 1);
            layout.Controls.Add(_hideDialog, 1, 2);
            // The OK button has no DialogResult, so the form stays open until OkClick passes its
            // checks.
            var ok = new SimpleButton { Text = "OK" };
            ok.Click += OkClick;
            var cancel = new SimpleButton { Text = "Отмена", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(layout);
            Controls.Add(buttons);
            CancelButton = cancel;
        }

        /// <summary>
        /// Validates name and format before touching _parameters, so a rejected or cancelled dialog
        /// leaves the caller's SavingParameters unchanged.
        /// </summary>
        private void OkClick(object sender, EventArgs e)
        {
            // A name made only of spaces counts as empty.
            if (string.IsNullOrEmpty(_fileName.Text.Trim()))
            {
                MessageBox.Show(this, StringConsts.cNotFileName, StringConsts.cAttention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (_fileType.EditValue == null)
            {
                MessageBox.Show(this, StringConsts.cNotFileFormat, StringConsts.cAttention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The trimmed name is stored, matching what was validated.
            _parameters.FileName = _fileName.Text.Trim();
            _parameters.TypeOfFile = (FileType)_fileType.EditValue;
            _parameters.HideSaveDialog = _hideDialog.Checked;
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>
    /// Выполняет WorkFunc для каждого из WorkItems и показывает журнал результатов.
    /// </summary>
    public class ProgressForm : XtraForm
    {
        /// <summary>
        /// Запись журнала: Result 1 - успешно, 2 - ошибка, 3 - отмена.
        /// </summary>
        public class LogInfo
        {
            public DateTime Date { get; set; }
            public string Document { get; set; }
            public int Result { get; set; }
            public string Finished { get; set; }
        }

        private readonly ListView _log = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly ProgressBarControl _progress = new ProgressBarControl { Dock = DockStyle.Top };
        /// <summary>
        /// Stays disabled until every work item has been processed.
        /// </summary>
        private readonly SimpleButton _close = new SimpleButton { Text = "Закрыть", Dock = DockStyle.Bottom, Enabled = false };

        public ProgressForm()
        {
            // Starts at 0 of 0; OnShown updates both counters after each item.
            Text = StringConsts.cCountFinishedDoc.Replace("CountFinished", "0").Replace("AllCount", "0");
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 300);
            _log.Columns.Add("Дата", 130);
            _log.Columns.Add("Документ", 260);
            _log.Columns.Add("Результат", 90);
            _log.Columns.Add("Выполнено", 70);
            _close.Click += (s, e) => Close();
            Controls.Add(_log);
            Controls.Add(_progress);
            Controls.Add(_close);
        }

        /// <summary>
        /// Must be set, and must be non-null, before the form is shown: OnShown enumerates it
        /// immediately.
        /// </summary>
        public IEnumerable WorkItems { get; set; }

        /// <summary>
        /// Runs on the UI thread once per item; returning null advances the progress without adding
        /// a log row.
        /// </summary>
        public Func<object, LogInfo> WorkFunc { get; set; }

        protected override void OnShown(EventArgs e)
        {
            // The base call comes first so that the window is on screen before the work loop
            // starts.
            base.OnShown(e);
            // Items are copied first so the total count is known for the progress maximum and the
            // caption.
            var items = new ArrayList();
            foreach (object item in WorkItems)
                items.Add(item);
            _progress.Properties.Maximum = items.Count;
            for (int i = 0; i < items.Count; i++)
            {
                LogInfo info = WorkFunc(items[i]);
                if (info != null)
                {
                    // 1 becomes "Успешно", 2 becomes the error text, and any other value becomes
                    // the cancel text.
                    string result = info.Result == 1 ? "Успешно" : info.Result == 2 ? StringConsts.cError : StringConsts.cCancelOperation;
                    _log.Items.Add(new ListViewItem(new[] { info.Date.ToString(), info.Document, result, info.Finished }));
                }
                _progress.Position = i + 1;
                // For example, after the 3rd of 10 items the caption shows 3 and 10.
                Text = StringConsts.cCountFinishedDoc.Replace("CountFinished", (i + 1).ToString()).Replace("AllCount", items.Count.ToString());
                // Lets the form repaint and handle input between items, since the loop runs on the
                // UI thread.
                Application.DoEvents();
            }
            _close.Enabled = true;
        }
    }
}

namespace FenreMex
{
    /// <summary>
    /// Подтверждение удаления профиля.
    /// </summary>
    public class ConfirmDeleteProfile : GarroTor.ConfirmDialogBase
    {
        /// <summary>
        /// Replaces the literal token "ProfileName" in the confirmation text.
        /// </summary>
        public string ProfileName { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            MessageLabel.Text = GarroTor.StringConsts.cConfirmProfileDeleting.Replace("ProfileName", ProfileName);
            AddButton("Нет", System.Windows.Forms.DialogResult.Cancel, 2);
            // Да returns code 1 with OK and Нет returns code 2 with Cancel.
            AddButton("Да", System.Windows.Forms.DialogResult.OK, 1);
            base.OnLoad(e);
        }
    }
}
