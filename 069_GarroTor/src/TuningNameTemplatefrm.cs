/*
 * A dialog for editing a file-name template together with its counter start, step, digit count and
 * date and time format choices. The caller sets the public properties before showing it, and Load
 * copies them into the editors and shows a sample name. Any edit sets Change, which enables the
 * Apply button. Confirm rejects templates containing characters not allowed in file names,
 * otherwise copies the editor values back into the fields and refreshes the sample. The OK button
 * closes the dialog only when Confirm succeeds.
 */
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;

namespace GarroTor
{
	/// <summary>
	/// Summary description for TuningNameTemplatefrm.
	/// </summary>
	public class TuningNameTemplatefrm : XtraForm
	{
		private int counter;
		private int _step;
		private int _number;
		private int _formatDate;
		private int _formatTime;

		/// <summary>
		/// Backing flag for Change; the setter mirrors it into AcceptBtn.Enabled, so Apply is
		/// enabled exactly while Change is true.
		/// </summary>
		private bool FChange;
		public bool Change
		{
			get
			{
				return FChange;
			}
			set
			{
				if (!value)
				{
					AcceptBtn.Enabled = false;
				}
				else
				{
					AcceptBtn.Enabled = true;
				}
				FChange = value;
			}
		}

		private String _template = "";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private SimpleButton OKButton;
		private SimpleButton CnclButton;
		private SimpleButton AcceptBtn;
		private LabelControl Templatelbl;
		private TextEdit TemplateTE;
		private SimpleButton CounterBtn;
		private SimpleButton DateBtn;
		private SimpleButton TimeBtn;
		private SpinEdit NumberSE;
		private SpinEdit StepSE;
		private SpinEdit BeginCounterSE;
		private LabelControl Beginlbl;
		private LabelControl labelControl1;
		private LabelControl StepLbl;
		private LabelControl DateLbl;
		private LabelControl TimeLbl;
		private ComboBoxEdit DateTemplateCbx;
		private ComboBoxEdit TimeCbx;
		private LabelControl TemplatePrimerLbl;
		private LabelControl TemplatePrimerValueLbl;

		public TuningNameTemplatefrm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		public int Counter
		{
			get { return counter; }
			set { counter = value; }
		}
		public int Step
		{
			get { return _step; }
			set { _step = value; }
		}
		public int Number
		{
			get { return _number; }
			set { _number = value; }
		}
		public int FormatDate
		{
			get { return _formatDate; }
			set { _formatDate = value; }
		}
		public int FormatTime
		{
			get { return _formatTime; }
			set { _formatTime = value; }
		}
		public String Template
		{
			get { return _template; }
			set { _template = value; }
		}


		/// <summary>
		/// Template is taken from the text box before the check, so after a rejected attempt it
		/// holds the rejected text while the numeric and format fields keep their previous values.
		/// </summary>
		private bool Confirm()
		{
			bool result = true;
			Template = TemplateTE.Text;
			// A template such as "a:b" fails here; the non-short-circuit | evaluates every
			// Contains but gives the same result as ||.
			if (Template.Contains(@"\") | Template.Contains(@"/") | Template.Contains(":") | Template.Contains(@"*") | Template.Contains(@"?") | Template.Contains(@"<") | Template.Contains(@">") | Template.Contains(@"|"))
			{
				MessageBox.Show("Шаблон имени файла не должен содержать символов \\ / : * ?  < > |.", "Ошибка!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				Change = true;
				return result = false;
			}
			counter = Convert.ToInt32(BeginCounterSE.Value);
			_step = Convert.ToInt32(StepSE.Value);
			_number = Convert.ToInt32(NumberSE.Value);
			// The stored formats are item positions in the combo boxes, and Load restores them
			// through SelectedIndex.
			_formatDate = DateTemplateCbx.SelectedIndex;
			_formatTime = TimeCbx.SelectedIndex;
			SetLikeTemplate();
			// Clearing Change after a successful commit disables Apply until the next edit.
			Change = false;
			return result;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}




		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TuningNameTemplatefrm));
			this.OKButton = new DevExpress.XtraEditors.SimpleButton();
			this.CnclButton = new DevExpress.XtraEditors.SimpleButton();
			this.AcceptBtn = new DevExpress.XtraEditors.SimpleButton();
			this.Templatelbl = new DevExpress.XtraEditors.LabelControl();
			this.TemplateTE = new DevExpress.XtraEditors.TextEdit();
			this.CounterBtn = new DevExpress.XtraEditors.SimpleButton();
			this.DateBtn = new DevExpress.XtraEditors.SimpleButton();
			this.TimeBtn = new DevExpress.XtraEditors.SimpleButton();
			this.NumberSE = new DevExpress.XtraEditors.SpinEdit();
			this.StepSE = new DevExpress.XtraEditors.SpinEdit();
			this.BeginCounterSE = new DevExpress.XtraEditors.SpinEdit();
			this.Beginlbl = new DevExpress.XtraEditors.LabelControl();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.StepLbl = new DevExpress.XtraEditors.LabelControl();
			this.DateLbl = new DevExpress.XtraEditors.LabelControl();
			this.TimeLbl = new DevExpress.XtraEditors.LabelControl();
			this.DateTemplateCbx = new DevExpress.XtraEditors.ComboBoxEdit();
			this.TimeCbx = new DevExpress.XtraEditors.ComboBoxEdit();
			this.TemplatePrimerLbl = new DevExpress.XtraEditors.LabelControl();
			this.TemplatePrimerValueLbl = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.TemplateTE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.NumberSE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.StepSE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BeginCounterSE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DateTemplateCbx.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeCbx.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// OKButton
			// 
			this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKButton.Location = new System.Drawing.Point(199, 234);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new System.Drawing.Size(75, 23);
			this.OKButton.TabIndex = 4;
			this.OKButton.Text = "ОК";
			this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
			// 
			// CnclButton
			// 
			this.CnclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CnclButton.Location = new System.Drawing.Point(280, 234);
			this.CnclButton.Name = "CnclButton";
			this.CnclButton.Size = new System.Drawing.Size(75, 23);
			this.CnclButton.TabIndex = 3;
			this.CnclButton.Text = "Отмена";
			this.CnclButton.Click += new System.EventHandler(this.CnclButton_Click);
			// 
			// AcceptBtn
			// 
			this.AcceptBtn.Location = new System.Drawing.Point(364, 234);
			this.AcceptBtn.Name = "AcceptBtn";
			this.AcceptBtn.Size = new System.Drawing.Size(75, 23);
			this.AcceptBtn.TabIndex = 5;
			this.AcceptBtn.Text = "Применить";
			this.AcceptBtn.Click += new System.EventHandler(this.simpleButton1_Click);
			// 
			// Templatelbl
			// 
			this.Templatelbl.Location = new System.Drawing.Point(12, 12);
			this.Templatelbl.Name = "Templatelbl";
			this.Templatelbl.Size = new System.Drawing.Size(108, 13);
			this.Templatelbl.TabIndex = 25;
			this.Templatelbl.Text = "Шаблон имени файла";
			// 
			// TemplateTE
			// 
			this.TemplateTE.Location = new System.Drawing.Point(12, 31);
			this.TemplateTE.Name = "TemplateTE";
			this.TemplateTE.Size = new System.Drawing.Size(408, 20);
			this.TemplateTE.TabIndex = 24;
			this.TemplateTE.EditValueChanged += new System.EventHandler(this.TuningNameTemplatefrms_EditValueChanged);
			// 
			// CounterBtn
			// 
			this.CounterBtn.Location = new System.Drawing.Point(12, 81);
			this.CounterBtn.Name = "CounterBtn";
			this.CounterBtn.Size = new System.Drawing.Size(75, 23);
			this.CounterBtn.TabIndex = 26;
			this.CounterBtn.Text = "[C] Счетчик";
			this.CounterBtn.Click += new System.EventHandler(this.CounterBtn_Click);
			// 
			// DateBtn
			// 
			this.DateBtn.Location = new System.Drawing.Point(12, 120);
			this.DateBtn.Name = "DateBtn";
			this.DateBtn.Size = new System.Drawing.Size(75, 23);
			this.DateBtn.TabIndex = 27;
			this.DateBtn.Text = "[YMD] Дата";
			this.DateBtn.Click += new System.EventHandler(this.DateBtn_Click);
			// 
			// TimeBtn
			// 
			this.TimeBtn.Location = new System.Drawing.Point(12, 158);
			this.TimeBtn.Name = "TimeBtn";
			this.TimeBtn.Size = new System.Drawing.Size(75, 23);
			this.TimeBtn.TabIndex = 28;
			this.TimeBtn.Text = "[HMS] Время";
			this.TimeBtn.Click += new System.EventHandler(this.TimeBtn_Click);
			// 
			// NumberSE
			// 
			this.NumberSE.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NumberSE.Location = new System.Drawing.Point(373, 84);
			this.NumberSE.Name = "NumberSE";
			this.NumberSE.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.NumberSE.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.NumberSE.Properties.IsFloatValue = false;
			this.NumberSE.Properties.Mask.EditMask = "\\d+";
			this.NumberSE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.NumberSE.Properties.MaxValue = new decimal(new int[] {
            4,
            0,
            0,
            0});
			this.NumberSE.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.NumberSE.Size = new System.Drawing.Size(47, 20);
			this.NumberSE.TabIndex = 31;
			this.NumberSE.EditValueChanged += new System.EventHandler(this.TuningNameTemplatefrms_EditValueChanged);
			// 
			// StepSE
			// 
			this.StepSE.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.StepSE.Location = new System.Drawing.Point(259, 84);
			this.StepSE.Name = "StepSE";
			this.StepSE.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.StepSE.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.StepSE.Properties.IsFloatValue = false;
			this.StepSE.Properties.Mask.EditMask = "\\d+";
			this.StepSE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.StepSE.Properties.MaxValue = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.StepSE.Size = new System.Drawing.Size(47, 20);
			this.StepSE.TabIndex = 32;
			this.StepSE.EditValueChanged += new System.EventHandler(this.TuningNameTemplatefrms_EditValueChanged);
			// 
			// BeginCounterSE
			// 
			this.BeginCounterSE.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.BeginCounterSE.Location = new System.Drawing.Point(151, 84);
			this.BeginCounterSE.Name = "BeginCounterSE";
			this.BeginCounterSE.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.BeginCounterSE.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
			this.BeginCounterSE.Properties.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.DisplayText;
			this.BeginCounterSE.Properties.IsFloatValue = false;
			this.BeginCounterSE.Properties.Mask.EditMask = "\\d+";
			this.BeginCounterSE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.BeginCounterSE.Properties.MaxValue = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
			this.BeginCounterSE.Size = new System.Drawing.Size(47, 20);
			this.BeginCounterSE.TabIndex = 33;
			this.BeginCounterSE.EditValueChanged += new System.EventHandler(this.TuningNameTemplatefrms_EditValueChanged);
			// 
			// Beginlbl
			// 
			this.Beginlbl.Location = new System.Drawing.Point(100, 87);
			this.Beginlbl.Name = "Beginlbl";
			this.Beginlbl.Size = new System.Drawing.Size(45, 13);
			this.Beginlbl.TabIndex = 34;
			this.Beginlbl.Text = "Начать с";
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(335, 87);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(28, 13);
			this.labelControl1.TabIndex = 35;
			this.labelControl1.Text = "Цифр";
			// 
			// StepLbl
			// 
			this.StepLbl.Location = new System.Drawing.Point(232, 87);
			this.StepLbl.Name = "StepLbl";
			this.StepLbl.Size = new System.Drawing.Size(21, 13);
			this.StepLbl.TabIndex = 36;
			this.StepLbl.Text = "Шаг";
			// 
			// DateLbl
			// 
			this.DateLbl.Location = new System.Drawing.Point(100, 130);
			this.DateLbl.Name = "DateLbl";
			this.DateLbl.Size = new System.Drawing.Size(68, 13);
			this.DateLbl.TabIndex = 38;
			this.DateLbl.Text = "Формат даты";
			// 
			// TimeLbl
			// 
			this.TimeLbl.Location = new System.Drawing.Point(100, 168);
			this.TimeLbl.Name = "TimeLbl";
			this.TimeLbl.Size = new System.Drawing.Size(71, 13);
			this.TimeLbl.TabIndex = 40;
			this.TimeLbl.Text = "Формат время";
			// 
			// DateTemplateCbx
			// 
			this.DateTemplateCbx.EditValue = "чч.мм.гггг";
			this.DateTemplateCbx.Location = new System.Drawing.Point(243, 128);
			this.DateTemplateCbx.Name = "DateTemplateCbx";
			this.DateTemplateCbx.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.DateTemplateCbx.Properties.Items.AddRange(new object[] {
            "дд.мм.гггг",
            "дд.мм.гг",
            "дд.мм",
            "гггг.мм.дд",
            "гг.мм.дд",
            "гг.мм",
            "мм.дд",
            "мм.гг"});
			this.DateTemplateCbx.Size = new System.Drawing.Size(177, 20);
			this.DateTemplateCbx.TabIndex = 41;
			this.DateTemplateCbx.EditValueChanged += new System.EventHandler(this.TuningNameTemplatefrms_EditValueChanged);
			// 
			// TimeCbx
			// 
			this.TimeCbx.EditValue = "чч:мм ";
			this.TimeCbx.Location = new System.Drawing.Point(243, 166);
			this.TimeCbx.Name = "TimeCbx";
			this.TimeCbx.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.TimeCbx.Properties.Items.AddRange(new object[] {
            "чч:мм ",
            "чч:мм:сс"});
			this.TimeCbx.Properties.ValidateOnEnterKey = true;
			this.TimeCbx.Size = new System.Drawing.Size(177, 20);
			this.TimeCbx.TabIndex = 42;
			this.TimeCbx.EditValueChanged += new System.EventHandler(this.TuningNameTemplatefrms_EditValueChanged);
			// 
			// TemplatePrimerLbl
			// 
			this.TemplatePrimerLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.TemplatePrimerLbl.Appearance.Options.UseFont = true;
			this.TemplatePrimerLbl.Location = new System.Drawing.Point(12, 209);
			this.TemplatePrimerLbl.Name = "TemplatePrimerLbl";
			this.TemplatePrimerLbl.Size = new System.Drawing.Size(119, 13);
			this.TemplatePrimerLbl.TabIndex = 43;
			this.TemplatePrimerLbl.Text = "Пример имени файла";
			this.TemplatePrimerLbl.Visible = false;
			// 
			// TemplatePrimerValueLbl
			// 
			this.TemplatePrimerValueLbl.Location = new System.Drawing.Point(166, 209);
			this.TemplatePrimerValueLbl.Name = "TemplatePrimerValueLbl";
			this.TemplatePrimerValueLbl.Size = new System.Drawing.Size(27, 13);
			this.TemplatePrimerValueLbl.TabIndex = 44;
			this.TemplatePrimerValueLbl.Text = "         ";
			// 
			// TuningNameTemplatefrm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(447, 266);
			this.ControlBox = false;
			this.Controls.Add(this.TemplatePrimerValueLbl);
			this.Controls.Add(this.TemplatePrimerLbl);
			this.Controls.Add(this.TimeCbx);
			this.Controls.Add(this.DateTemplateCbx);
			this.Controls.Add(this.TimeLbl);
			this.Controls.Add(this.DateLbl);
			this.Controls.Add(this.StepLbl);
			this.Controls.Add(this.labelControl1);
			this.Controls.Add(this.Beginlbl);
			this.Controls.Add(this.BeginCounterSE);
			this.Controls.Add(this.StepSE);
			this.Controls.Add(this.NumberSE);
			this.Controls.Add(this.TimeBtn);
			this.Controls.Add(this.DateBtn);
			this.Controls.Add(this.CounterBtn);
			this.Controls.Add(this.Templatelbl);
			this.Controls.Add(this.TemplateTE);
			this.Controls.Add(this.AcceptBtn);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.CnclButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(455, 300);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(455, 293);
			this.Name = "TuningNameTemplatefrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Настройка шаблона имени файла";
			this.Load += new System.EventHandler(this.TuningNameTemplatefrm_Load);
			((System.ComponentModel.ISupportInitialize)(this.TemplateTE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.NumberSE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.StepSE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BeginCounterSE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DateTemplateCbx.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TimeCbx.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Apply commits the values through Confirm but leaves the dialog open.
		/// </summary>
		private void simpleButton1_Click(object sender, System.EventArgs e)
		{
			Confirm();
		}

		/// <summary>
		/// Shared by the template text box, all three spin editors and both combo boxes.
		/// </summary>
		private void TuningNameTemplatefrms_EditValueChanged(object sender, System.EventArgs e)
		{
			Change = true;
		}

		private void CnclButton_Click(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// OKButton already carries DialogResult.OK; resetting it to None when validation fails
		/// keeps the dialog open so the user can correct the template.
		/// </summary>
		private void OKButton_Click(object sender, System.EventArgs e)
		{
			if (Confirm())
			{
				DialogResult = DialogResult.OK;
			}
			else
			{
				DialogResult = DialogResult.None;
			}
		}

		private void CounterBtn_Click(object sender, System.EventArgs e)
		{
			// Inserts the token at the caret through the clipboard, which replaces whatever the
			// user had copied.
			Clipboard.SetText("[C]");
			TemplateTE.Paste();
			Change = true;
		}

		private void DateBtn_Click(object sender, System.EventArgs e)
		{
			Clipboard.SetText("[YMD]");
			TemplateTE.Paste();
			Change = true;
		}

		private void TimeBtn_Click(object sender, System.EventArgs e)
		{
			Clipboard.SetText("[HMS]");
			TemplateTE.Paste();
			Change = true;
		}

		/// <summary>
		/// Setting the editors raises EditValueChanged, which sets Change, so Change is cleared
		/// last to start with Apply disabled.
		/// </summary>
		private void TuningNameTemplatefrm_Load(object sender, System.EventArgs e)
		{
			TemplateTE.Text = Template;
			BeginCounterSE.Value = counter;
			StepSE.Value = _step;
			NumberSE.Value = _number;
			DateTemplateCbx.SelectedIndex = _formatDate;
			TimeCbx.SelectedIndex = _formatTime;
			SetLikeTemplate();
			Change = false;
		}

		private void SetLikeTemplate()
		{
			// Builds the sample from the committed fields and the current time, not from unapplied
			// editor values; once the label has been shown it is never hidden here.
			TemplatePrimerValueLbl.Text = FileTemplateCalculate.GetTemplate(Template, counter, _step, _number, DateTime.Now, _formatDate, _formatTime, ".");
			if (TemplatePrimerValueLbl.Text != "")
			{
				TemplatePrimerLbl.Visible = true;
			}
		}
	}
}
