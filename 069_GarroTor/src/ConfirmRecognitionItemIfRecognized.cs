/*
 * Asks whether a document that was recognized earlier should be recognized again. The caller sets
 * FileName, shows the form, then reads ResultDialog. Every button closes the dialog with
 * DialogResult.OK, so the click handlers record the choice as a number: 1 for yes, 2 for no and 3
 * for yes to all.
 */
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GarroTor
{
    public class ConfirmRecognitionItemIfRecognized : XtraForm
    {
        private string _fileName = string.Empty;
        /// <summary>
        /// Stays 0 if the dialog closes without a button click.
        /// </summary>
        private int _resultDialog;

        private IContainer components;
        private LabelControl AttentionLbl;
        private SimpleButton NoBBtn;
        private SimpleButton YesBBtn;
        private SimpleButton YesToAllBBtn;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public int ResultDialog
        {
            get { return _resultDialog; }
            set { _resultDialog = value; }
        }


        public ConfirmRecognitionItemIfRecognized()
        {
            InitializeComponent();
        }

        private void ConfirmRecognitionItemIfRecognized_Load(object sender, EventArgs e)
        {
            var s = "Документ FileName был распознан ранее. Хотите распознать документ вновь?";
            // Overwrites the designer's placeholder text, so the label shows this question with
            // the name that was set.
            AttentionLbl.Text = s.Replace("FileName", _fileName);
        }

        private void YesBBtn_Click(object sender, EventArgs e)
        {
            _resultDialog = 1;
        }

        private void NoBBtn_Click(object sender, EventArgs e)
        {
            _resultDialog = 2;
        }

        private void YesToAllBBtn_Click(object sender, EventArgs e)
        {
            // Because both buttons return DialogResult.OK, only this value tells yes to all apart
            // from a single yes.
            _resultDialog = 3;
        }

        private void NoToAllBBtn_Click(object sender, EventArgs e)
        {
            _resultDialog = 4;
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
                new System.ComponentModel.ComponentResourceManager(typeof(ConfirmRecognitionItemIfRecognized));
            this.AttentionLbl = new DevExpress.XtraEditors.LabelControl();
            this.NoBBtn = new DevExpress.XtraEditors.SimpleButton();
            this.YesBBtn = new DevExpress.XtraEditors.SimpleButton();
            this.YesToAllBBtn = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // AttentionLbl
            // 
            this.AttentionLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.AttentionLbl.Appearance.Options.UseFont = true;
            this.AttentionLbl.Appearance.Options.UseTextOptions = true;
            this.AttentionLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.AttentionLbl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.AttentionLbl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.AttentionLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.AttentionLbl.Location = new System.Drawing.Point(24, 14);
            this.AttentionLbl.Name = "AttentionLbl";
            this.AttentionLbl.Size = new System.Drawing.Size(237, 42);
            this.AttentionLbl.TabIndex = 51;
            this.AttentionLbl.Text = "Размер файла документа FileName превышает максимально допустимый размер. Продолж" +
    "ить экспорт?";
            // 
            // NoBBtn
            // 
            this.NoBBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.NoBBtn.Location = new System.Drawing.Point(105, 88);
            this.NoBBtn.Name = "NoBBtn";
            this.NoBBtn.Size = new System.Drawing.Size(75, 23);
            this.NoBBtn.TabIndex = 50;
            this.NoBBtn.Text = "Нет";
            this.NoBBtn.Click += new System.EventHandler(this.NoBBtn_Click);
            // 
            // YesBBtn
            // 
            this.YesBBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.YesBBtn.Location = new System.Drawing.Point(24, 88);
            this.YesBBtn.Name = "YesBBtn";
            this.YesBBtn.Size = new System.Drawing.Size(75, 23);
            this.YesBBtn.TabIndex = 49;
            this.YesBBtn.Text = "Да";
            this.YesBBtn.Click += new System.EventHandler(this.YesBBtn_Click);
            // 
            // YesToAllBBtn
            // 
            this.YesToAllBBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.YesToAllBBtn.Location = new System.Drawing.Point(186, 88);
            this.YesToAllBBtn.Name = "YesToAllBBtn";
            this.YesToAllBBtn.Size = new System.Drawing.Size(75, 23);
            this.YesToAllBBtn.TabIndex = 48;
            this.YesToAllBBtn.Text = "Да для всех";
            this.YesToAllBBtn.Click += new System.EventHandler(this.YesToAllBBtn_Click);
            // 
            // ConfirmRecognitionItemIfRecognized
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 124);
            this.ControlBox = false;
            this.Controls.Add(this.AttentionLbl);
            this.Controls.Add(this.NoBBtn);
            this.Controls.Add(this.YesBBtn);
            this.Controls.Add(this.YesToAllBBtn);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConfirmRecognitionItemIfRecognized";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Подтверждение";
            this.Load += new System.EventHandler(this.ConfirmRecognitionItemIfRecognized_Load);
            this.ResumeLayout(false);
        }
    }
}
