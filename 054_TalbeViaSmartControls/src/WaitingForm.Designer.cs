namespace TalbeVia.SmartControls
{
    partial class WaitingForm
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

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.marqueeProgressBarControl1 = new DevExpress.XtraEditors.MarqueeProgressBarControl();
            this.lblWaitingFormHint = new DevExpress.XtraEditors.LabelControl();
            this.lblMainText = new DevExpress.XtraEditors.LabelControl();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.progressBarControl = new DevExpress.XtraEditors.ProgressBarControl();
            this.waitingControl1 = new TalbeVia.SmartControls.WaitingControl();
            ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // marqueeProgressBarControl1
            // 
            this.marqueeProgressBarControl1.EditValue = 0;
            this.marqueeProgressBarControl1.Location = new System.Drawing.Point(12, 99);
            this.marqueeProgressBarControl1.Name = "marqueeProgressBarControl1";
            this.marqueeProgressBarControl1.Size = new System.Drawing.Size(378, 18);
            this.marqueeProgressBarControl1.TabIndex = 7;
            // 
            // lblWaitingFormHint
            // 
            this.lblWaitingFormHint.Appearance.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblWaitingFormHint.Location = new System.Drawing.Point(12, 65);
            this.lblWaitingFormHint.Name = "lblWaitingFormHint";
            this.lblWaitingFormHint.Size = new System.Drawing.Size(106, 13);
            this.lblWaitingFormHint.TabIndex = 6;
            this.lblWaitingFormHint.Text = "lblWaitingFormHint";
            // 
            // lblMainText
            // 
            this.lblMainText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMainText.Appearance.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblMainText.Appearance.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblMainText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblMainText.Location = new System.Drawing.Point(12, 12);
            this.lblMainText.Name = "lblMainText";
            this.lblMainText.Size = new System.Drawing.Size(342, 18);
            this.lblMainText.TabIndex = 5;
            this.lblMainText.Text = "lblMainText";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(129, 137);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(119, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "simpleButton1";
            this.btnCancel.Visible = false;
            // 
            // progressBarControl
            // 
            this.progressBarControl.EditValue = "0";
            this.progressBarControl.Location = new System.Drawing.Point(12, 99);
            this.progressBarControl.Name = "progressBarControl";
            this.progressBarControl.Properties.Step = 1;
            this.progressBarControl.Size = new System.Drawing.Size(378, 18);
            this.progressBarControl.TabIndex = 9;
            // 
            // waitingControl1
            // 
            this.waitingControl1.BlankView = null;
            this.waitingControl1.DisplayedObject = null;
            this.waitingControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.waitingControl1.HasBlank = false;
            this.waitingControl1.Location = new System.Drawing.Point(0, 0);
            this.waitingControl1.Name = "waitingControl1";
            this.waitingControl1.Size = new System.Drawing.Size(402, 172);
            this.waitingControl1.TabIndex = 0;
            // 
            // WaitingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(402, 172);
            this.ControlBox = false;
            this.Controls.Add(this.progressBarControl);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.marqueeProgressBarControl1);
            this.Controls.Add(this.lblWaitingFormHint);
            this.Controls.Add(this.lblMainText);
            this.Controls.Add(this.waitingControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "WaitingForm";
            this.Shown += new System.EventHandler(this.WaitingForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.marqueeProgressBarControl1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarControl.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private WaitingControl waitingControl1;
        private DevExpress.XtraEditors.MarqueeProgressBarControl marqueeProgressBarControl1;
        private DevExpress.XtraEditors.LabelControl lblWaitingFormHint;
        private DevExpress.XtraEditors.LabelControl lblMainText;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.ProgressBarControl progressBarControl;

    }
}
