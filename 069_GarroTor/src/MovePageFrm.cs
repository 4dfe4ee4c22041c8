/*
 * Runs a small modal dialog that asks for the page number a page should be moved to. The caller
 * sets MinPage, MaxPage and CurPage before showing it, and Load copies these into the spin
 * editor's bounds and start value and builds the title. A changing handler keeps edits inside
 * those bounds, and the OK click stores the chosen number in MoveToPage.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;

#endregion

namespace GarroTor
{
    public class MovePageFrm : DevExpress.XtraEditors.XtraForm
    {
        #region Private
        /// <summary>
        /// Result of the dialog, written only when OK is clicked; after Cancel it keeps its
        /// previous value, which is 0 on a new form.
        /// </summary>
        public int MoveToPage;
        public int MinPage;
        public int MaxPage;
        public int CurPage;
        private IContainer components;
        private DevExpress.XtraEditors.SimpleButton OKButton;
        private DevExpress.XtraEditors.SimpleButton CnclButton;
        private DevExpress.XtraEditors.LabelControl labelControlMoveNumber;
        private DevExpress.XtraEditors.SpinEdit MovePageTextSpinEdit;
        #endregion


        public MovePageFrm()
        {
            InitializeComponent();
        }



        private void labelControl1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Converts the decimal spin value to Int16 before storing it; the OK button's DialogResult
        /// then closes the form.
        /// </summary>
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            MoveToPage = Convert.ToInt16(MovePageTextSpinEdit.Value);
        }

        private void MovePageFrm_Load(object sender, EventArgs e)
        {
            MovePageTextSpinEdit.Properties.MinValue = MinPage;
            MovePageTextSpinEdit.Properties.MaxValue = MaxPage;
            MovePageTextSpinEdit.Value = CurPage;
            // Fills the title template by text replacement of PageNum and AllPages; for example,
            // CurPage 3 and MaxPage 10 put 3 and 10 in their places.
            string S = "Перемещение страницы PageNum из AllPages";
            string S1 = S.Replace("PageNum", Convert.ToString(CurPage));
            Text = S1.Replace("AllPages", Convert.ToString(MaxPage));

        }

        /// <summary>
        /// Cancels any value above MaxPage or below MinPage, while a null value is let through.
        /// </summary>
        private void MovePageTextSpinEdit_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            if (e.NewValue != null)
            {
                if (Convert.ToInt32(e.NewValue) > MaxPage)
                {
                    e.Cancel = true;
                }
                else
                    if (Convert.ToInt32(e.NewValue) < MinPage)
                    {
                        e.Cancel = true;
                    }
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            var res = new System.ComponentModel.ComponentResourceManager(typeof(MovePageFrm));
            this.OKButton = new DevExpress.XtraEditors.SimpleButton();
            this.CnclButton = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlMoveNumber = new DevExpress.XtraEditors.LabelControl();
            this.MovePageTextSpinEdit = new DevExpress.XtraEditors.SpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.MovePageTextSpinEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(93, 54);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 9;
            this.OKButton.Text = "ОК";
            this.OKButton.Click += new System.EventHandler(this.simpleButton2_Click);
            // 
            // CnclButton
            // 
            this.CnclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CnclButton.Location = new System.Drawing.Point(178, 54);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(75, 23);
            this.CnclButton.TabIndex = 8;
            this.CnclButton.Text = "Отмена";
            // 
            // labelControlMoveNumber
            // 
            this.labelControlMoveNumber.Location = new System.Drawing.Point(9, 15);
            this.labelControlMoveNumber.Name = "labelControlMoveNumber";
            this.labelControlMoveNumber.Size = new System.Drawing.Size(131, 13);
            this.labelControlMoveNumber.TabIndex = 7;
            this.labelControlMoveNumber.Text = "Переместить на страницу";
            this.labelControlMoveNumber.Click += new System.EventHandler(this.labelControl1_Click);
            // 
            // MovePageTextSpinEdit
            // 
            this.MovePageTextSpinEdit.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.MovePageTextSpinEdit.Location = new System.Drawing.Point(152, 13);
            this.MovePageTextSpinEdit.Name = "MovePageTextSpinEdit";
            this.MovePageTextSpinEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.MovePageTextSpinEdit.Properties.IsFloatValue = false;
            this.MovePageTextSpinEdit.Properties.Mask.EditMask = "N00";
            this.MovePageTextSpinEdit.Properties.MaxValue = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.MovePageTextSpinEdit.Size = new System.Drawing.Size(100, 20);
            this.MovePageTextSpinEdit.TabIndex = 10;
            this.MovePageTextSpinEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.MovePageTextSpinEdit_EditValueChanging);
            // 
            // MovePageFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(262, 86);
            this.Controls.Add(this.MovePageTextSpinEdit);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CnclButton);
            this.Controls.Add(this.labelControlMoveNumber);
            this.Icon = ((System.Drawing.Icon)(res.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(270, 120);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(270, 120);
            this.Name = "MovePageFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Перемещение страницы";
            this.Load += new System.EventHandler(this.MovePageFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.MovePageTextSpinEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
