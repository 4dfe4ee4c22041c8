namespace TalbeVia.SmartControls
{
	public sealed partial class SignatureCheckResult
	{
		/// <summary> 
		/// Требуется переменная конструктора.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		/// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Код, автоматически созданный конструктором компонентов

		/// <summary> 
		/// Обязательный метод для поддержки конструктора - не изменяйте 
		/// содержимое данного метода в редакторе кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.cboEditSignatureCheckResult = new DevExpress.XtraEditors.ImageComboBoxEdit();
			((System.ComponentModel.ISupportInitialize)(this.cboEditSignatureCheckResult.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// cboEditSignatureCheckResult
			// 
			this.cboEditSignatureCheckResult.CausesValidation = false;
			this.cboEditSignatureCheckResult.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cboEditSignatureCheckResult.Location = new System.Drawing.Point(0, 0);
			this.cboEditSignatureCheckResult.Margin = new System.Windows.Forms.Padding(0);
			this.cboEditSignatureCheckResult.MaximumSize = new System.Drawing.Size(0, 20);
			this.cboEditSignatureCheckResult.Name = "cboEditSignatureCheckResult";
			this.cboEditSignatureCheckResult.Properties.AllowFocused = false;
			this.cboEditSignatureCheckResult.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cboEditSignatureCheckResult.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("SSOk", 0, -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("SSWrongSignature", 1, -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("txtNotSignedByServer", 2, -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("txtNoSignature", 3, -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("SS_RES_DEFAULT", 4, -1)});
			this.cboEditSignatureCheckResult.Properties.ReadOnly = true;
			this.cboEditSignatureCheckResult.Size = new System.Drawing.Size(150, 20);
			this.cboEditSignatureCheckResult.TabIndex = 0;
			// 
			// SignatureCheckResult
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cboEditSignatureCheckResult);
			this.Name = "SignatureCheckResult";
			this.Size = new System.Drawing.Size(150, 20);
			((System.ComponentModel.ISupportInitialize)(this.cboEditSignatureCheckResult.Properties)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraEditors.ImageComboBoxEdit cboEditSignatureCheckResult;


	}
}
