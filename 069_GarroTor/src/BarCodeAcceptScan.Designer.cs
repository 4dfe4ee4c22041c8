namespace GarroTor
{
    partial class BarCodeAcceptScan
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.yesBtn = new DevExpress.XtraEditors.SimpleButton();
            this.noBtn = new DevExpress.XtraEditors.SimpleButton();
            this.yesForAllBtn = new DevExpress.XtraEditors.SimpleButton();
            this.noForAllBtn = new DevExpress.XtraEditors.SimpleButton();
            this.infoME = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.infoME.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // yesBtn
            // 
            this.yesBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.yesBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.yesBtn.Location = new System.Drawing.Point(12, 80);
            this.yesBtn.Name = "yesBtn";
            this.yesBtn.Size = new System.Drawing.Size(75, 23);
            this.yesBtn.TabIndex = 0;
            this.yesBtn.Text = "Да";
            this.yesBtn.Click += new System.EventHandler(this.yesBtn_Click);
            // 
            // noBtn
            // 
            this.noBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.noBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.noBtn.Location = new System.Drawing.Point(93, 80);
            this.noBtn.Name = "noBtn";
            this.noBtn.Size = new System.Drawing.Size(75, 23);
            this.noBtn.TabIndex = 1;
            this.noBtn.Text = "Нет";
            this.noBtn.Click += new System.EventHandler(this.noBtn_Click);
            // 
            // yesForAllBtn
            // 
            this.yesForAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.yesForAllBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.yesForAllBtn.Location = new System.Drawing.Point(254, 80);
            this.yesForAllBtn.Name = "yesForAllBtn";
            this.yesForAllBtn.Size = new System.Drawing.Size(75, 23);
            this.yesForAllBtn.TabIndex = 2;
            this.yesForAllBtn.Text = "Да для всех";
            this.yesForAllBtn.Click += new System.EventHandler(this.yesForAllBtn_Click);
            // 
            // noForAllBtn
            // 
            this.noForAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.noForAllBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.noForAllBtn.Location = new System.Drawing.Point(335, 80);
            this.noForAllBtn.Name = "noForAllBtn";
            this.noForAllBtn.Size = new System.Drawing.Size(75, 23);
            this.noForAllBtn.TabIndex = 3;
            this.noForAllBtn.Text = "Нет для всех";
            this.noForAllBtn.Click += new System.EventHandler(this.noForAllBtn_Click);
            // 
            // infoME
            // 
            this.infoME.EditValue = "Документ <filename> уже содержит штрих-код. Хотите распознать штрих-код вновь? Текущий штрих-код документа будет заменен штрих-кодом, полученным в результате выполнения операции распознавания.";
            this.infoME.Location = new System.Drawing.Point(12, 10);
            this.infoME.Name = "infoME";
            this.infoME.Properties.ReadOnly = true;
            this.infoME.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.infoME.Size = new System.Drawing.Size(398, 58);
            this.infoME.TabIndex = 4;
            // 
            // BarCodeAcceptScan
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 115);
            this.Controls.Add(this.infoME);
            this.Controls.Add(this.noForAllBtn);
            this.Controls.Add(this.yesForAllBtn);
            this.Controls.Add(this.noBtn);
            this.Controls.Add(this.yesBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BarCodeAcceptScan";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Подтверждение";
            ((System.ComponentModel.ISupportInitialize)(this.infoME.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.SimpleButton yesBtn;
        private DevExpress.XtraEditors.SimpleButton noBtn;
        private DevExpress.XtraEditors.SimpleButton yesForAllBtn;
        private DevExpress.XtraEditors.SimpleButton noForAllBtn;
        private DevExpress.XtraEditors.MemoEdit infoME;
    }
}
