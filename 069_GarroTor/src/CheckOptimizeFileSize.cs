/*
 * Shows a modal warning that a document's file exceeds the allowed size. The caller sets FileName,
 * SoftMode and presenter before showing the form. Load puts the name into the message and picks
 * which button to show. The buttons close the dialog through their DialogResult values, while the
 * link passes optimization to the presenter and leaves the dialog open.
 */
using DevExpress.XtraEditors;
using GarroTor.Logic;
using GarroTor.Properties;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarroTor
{
    public class CheckOptimizeFileSize : XtraForm
    {
        /// <summary>
        /// Load substitutes this for the FileName placeholder in the message, so setting it after
        /// the form has loaded does not update the label.
        /// </summary>
        public string FileName = string.Empty;
        public bool SoftMode;

        internal FormPresenter presenter;

        private IContainer components;
        private SimpleButton RepeatButton;
        private SimpleButton OKButton;
        private SimpleButton CancуlButton;
        private LabelControl WarningLbl;
        private SimpleButton IgnoreButton;
        private LinkLabel OptimizeLink;

        public CheckOptimizeFileSize()
        {
            InitializeComponent();
        }


        private void CheckOptimizeFileSize_Load(object sender, EventArgs e)
        {
            string s = "Размер файла документа FileName " +
                "превышает максимально допустимый размер. " +
                "Произведите оптимизацию размера документа.";
            WarningLbl.Text = s.Replace("FileName", FileName);

            // Retry and Ignore sit at the same position, so only one is visible. SoftMode true
            // shows Ignore, and false shows Retry.
            if (SoftMode)
            {
                RepeatButton.Visible = false;
                IgnoreButton.Visible = true;
            }
            else
            {
                RepeatButton.Visible = true;
                IgnoreButton.Visible = false;
            }
        }

        private void OptimizeLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // presenter must be assigned before the link is clicked.
            presenter.OnOptimizeButtonClick();
        }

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
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(CheckOptimizeFileSize));
            this.RepeatButton = new DevExpress.XtraEditors.SimpleButton();
            this.OKButton = new DevExpress.XtraEditors.SimpleButton();
            this.CancуlButton = new DevExpress.XtraEditors.SimpleButton();
            this.WarningLbl = new DevExpress.XtraEditors.LabelControl();
            this.IgnoreButton = new DevExpress.XtraEditors.SimpleButton();
            this.OptimizeLink = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // RepeatButton
            // 
            this.RepeatButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.RepeatButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.RepeatButton.Location = new System.Drawing.Point(171, 99);
            this.RepeatButton.Name = "RepeatButton";
            this.RepeatButton.Size = new System.Drawing.Size(75, 25);
            this.RepeatButton.TabIndex = 12;
            this.RepeatButton.Text = "Повторить";
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(83, 99);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 25);
            this.OKButton.TabIndex = 11;
            this.OKButton.Text = "OK";
            this.OKButton.Visible = false;
            // 
            // CancуlButton
            // 
            this.CancуlButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.CancуlButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancуlButton.Location = new System.Drawing.Point(260, 99);
            this.CancуlButton.Name = "CancуlButton";
            this.CancуlButton.Size = new System.Drawing.Size(75, 25);
            this.CancуlButton.TabIndex = 13;
            this.CancуlButton.Text = "Отмена";
            // 
            // WarningLbl
            // 
            this.WarningLbl.Appearance.Image = global::GarroTor.Properties.Resources.IconError;
            this.WarningLbl.Appearance.Options.UseImage = true;
            this.WarningLbl.Appearance.Options.UseTextOptions = true;
            this.WarningLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.WarningLbl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.WarningLbl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.WarningLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.WarningLbl.Location = new System.Drawing.Point(12, 12);
            this.WarningLbl.Name = "WarningLbl";
            this.WarningLbl.Size = new System.Drawing.Size(338, 39);
            this.WarningLbl.TabIndex = 25;
            this.WarningLbl.Text = "Размер файла документа <Имя файла> превышает максимально допустимый размер. Произ" +
    "ведите оптимизацию размера документа.";
            // 
            // IgnoreButton
            // 
            this.IgnoreButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.IgnoreButton.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.IgnoreButton.Location = new System.Drawing.Point(171, 99);
            this.IgnoreButton.Name = "IgnoreButton";
            this.IgnoreButton.Size = new System.Drawing.Size(75, 25);
            this.IgnoreButton.TabIndex = 26;
            this.IgnoreButton.Text = "Пропустить";
            // 
            // OptimizeLink
            // 
            this.OptimizeLink.AutoSize = true;
            this.OptimizeLink.Location = new System.Drawing.Point(52, 68);
            this.OptimizeLink.Name = "OptimizeLink";
            this.OptimizeLink.Size = new System.Drawing.Size(188, 13);
            this.OptimizeLink.TabIndex = 27;
            this.OptimizeLink.TabStop = true;
            this.OptimizeLink.Text = "Оптимизировать размер документа";
            this.OptimizeLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OptimizeLink_LinkClicked);
            // 
            // CheckOptimizeFileSize
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(342, 136);
            this.ControlBox = false;
            this.Controls.Add(this.OptimizeLink);
            this.Controls.Add(this.IgnoreButton);
            this.Controls.Add(this.WarningLbl);
            this.Controls.Add(this.CancуlButton);
            this.Controls.Add(this.RepeatButton);
            this.Controls.Add(this.OKButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(350, 170);
            this.MinimumSize = new System.Drawing.Size(350, 170);
            this.Name = "CheckOptimizeFileSize";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Предупреждение";
            this.Load += new System.EventHandler(this.CheckOptimizeFileSize_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
