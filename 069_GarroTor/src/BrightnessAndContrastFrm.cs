/*
 * Runs a modal dialog where the user picks brightness and contrast in the range -100..100 and sees
 * a live preview of the adjusted image. The caller sets m_CurrentImage to a GdPicture image handle
 * before showing the form. Load resets both values to 0 and draws the first preview. Moving a
 * track bar updates the matching field and text box, then rebuilds the thumbnail through
 * ShowThumbnail. Typing in a text box pushes the number into the track bar, which drives the same
 * path. On OK the final values are copied into fields that Data packs for the caller.
 */
#region

using System;
using System.Windows.Forms;
using DevExpress.Utils.Controls;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GarroTor.Logic;

#endregion

namespace GarroTor
{
    public class BrightnessAndContrastFrm : DevExpress.XtraEditors.XtraForm
    {

        /// <summary>
        /// Brightnes and Contrast follow the track bars while they move, so the preview can be
        /// redrawn. They are read from the track bars again when OK is clicked, and both stay
        /// within the track bars' range of -100..100.
        /// </summary>
        public int Brightnes;
        public int Contrast;

        /// <summary>
        /// Set only in OKButton_Click from the check box; it is false until then.
        /// </summary>
        public bool CommitToAllPages;

        /// <summary>
        /// Handle of the preview thumbnail this form creates and releases; 0 means no thumbnail
        /// exists.
        /// </summary>
        public int m_CurrentThumbnail;
        /// <summary>
        /// Handle of the source image, set by the caller before the form loads. When it is 0 there
        /// is nothing to preview, and ShowThumbnail only clears the old thumbnail.
        /// </summary>
        public int m_CurrentImage;

        private IContainer components;
        private System.Windows.Forms.GroupBox groupBoxContrastAndBrightness;
        private DevExpress.XtraEditors.LabelControl labelControlContrast;
        private DevExpress.XtraEditors.LabelControl labelControlBrightness;
        private System.Windows.Forms.CheckBox ToAllPagesCheckBox;
        private DevExpress.XtraEditors.SimpleButton CnclButton;
        private DevExpress.XtraEditors.SimpleButton OKButton;
        private DevExpress.XtraEditors.TrackBarControl ContrasttrackBarControl;
        private DevExpress.XtraEditors.TrackBarControl BrightnesstrackBarControl;
        private DevExpress.XtraEditors.TextEdit ContrastTE;
        private DevExpress.XtraEditors.TextEdit BrightnessTE;
        internal GdPicture10.GdViewer GdViewPreview;
        private GdPicture10.GdPictureImaging oGdPictureImaging;

        /// <summary>
        /// Builds a new snapshot on each read, so read it after the dialog returns OK to get the
        /// committed values.
        /// </summary>
        public BrightnessContrastData Data
        {
            get 
            { 
                return new BrightnessContrastData { Brightness = Brightnes, Contrast = Contrast, Commit2AllPages = CommitToAllPages };
            }
        }

        #region public ---

        /// <summary>
        /// enableApplyToAll only enables or disables the check box; its checked state is still read
        /// when OK is clicked.
        /// </summary>
        public BrightnessAndContrastFrm(bool enableApplyToAll)
        {
            InitializeComponent();
            ToAllPagesCheckBox.Enabled = enableApplyToAll;
        }

        #endregion

        private void ToAllPagesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
        }

        #region обработка событий

        /// <summary>
        /// Runs before the form closes with DialogResult.OK, so the caller sees the final track bar
        /// positions and check box state.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            Brightnes = BrightnesstrackBarControl.Value;
            Contrast = ContrasttrackBarControl.Value;
            CommitToAllPages = ToAllPagesCheckBox.Checked;
        }

        private void BrightnessAndContrastFrm_Load(object sender, EventArgs e)
        {
            this.GdViewPreview.SetLicenseNumber("YOUR-GDPICTURE-LICENSE-KEY");
            this.oGdPictureImaging.SetLicenseNumber("YOUR-GDPICTURE-LICENSE-KEY");

            // Each opening starts from a neutral 0/0 preview instead of the values from an earlier
            // session.
            Brightnes = 0;
            Contrast = 0;
            BrightnessTE.Text = "0";
            ContrastTE.Text = "0";
            BrightnesstrackBarControl.Value = 0;
            ContrasttrackBarControl.Value = 0;

            ShowThumbnail(Brightnes, Contrast);

        }

        private void BrightnesstrackBarControl_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            Brightnes = Convert.ToInt32(e.NewValue); ;
            ShowThumbnail(Brightnes, Contrast);
        }

        private void CnclButton_Click(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Rebuilds the preview from scratch on each call. The old thumbnail is released first so
        /// handles do not pile up, and a new one is cut from the source image at the viewer's size.
        /// Brightness is applied before contrast, and only to the thumbnail handle, so
        /// m_CurrentImage itself is left unchanged.
        /// </summary>
        private void ShowThumbnail(int AValueBrightness, int AValueContrast)
        {
            
            if (m_CurrentThumbnail != 0)
            {
                // Clear the viewer before releasing the image it is showing.
                this.GdViewPreview.Clear();
                this.oGdPictureImaging.ReleaseGdPictureImage(this.m_CurrentThumbnail);
                this.m_CurrentThumbnail = 0;
            }
                                 
            if (this.m_CurrentImage != 0)
            {
                m_CurrentThumbnail = this.oGdPictureImaging.CreateThumbnail(this.m_CurrentImage, this.GdViewPreview.Width, this.GdViewPreview.Height);
                this.oGdPictureImaging.SetBrightness(m_CurrentThumbnail, AValueBrightness);
                this.oGdPictureImaging.SetContrast(m_CurrentThumbnail, AValueContrast);          
                this.GdViewPreview.DisplayFromGdPictureImage(m_CurrentThumbnail);
            }
        }
        
        private void ContrasttrackBarControl_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            Contrast = Convert.ToInt32(e.NewValue); ;
            ShowThumbnail(Brightnes, Contrast);
        }

        /// <summary>
        /// Wired to the brightness track bar: on every step it keeps the field and the text box in
        /// step with the slider and redraws the preview.
        /// </summary>
        private void BrightnesstrackBarControl_EditValueChanging_1(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            Brightnes = Convert.ToInt32(e.NewValue); ;
            BrightnessTE.Text = Convert.ToString(Brightnes) ;
            ShowThumbnail(Brightnes, Contrast);
        }

        private void ContrasttrackBarControl_EditValueChanging_1(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            Contrast = Convert.ToInt32(e.NewValue); ;
            ContrastTE.Text = Convert.ToString(Contrast) ;
            ShowThumbnail(Brightnes, Contrast);
        }

        /// <summary>
        /// Writing the typed number into the track bar raises the track bar's changing event, which
        /// updates Brightnes and the preview.
        /// </summary>
        private void BrightnessTE_EditValueChanged(object sender, EventArgs e)
        {
            // A lone minus sign or an empty box is what appears midway through typing a negative
            // number. Convert.ToInt32 would throw on both, so they are skipped.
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
        /// Cancels any edit whose text is not a whole Int32 or lies outside -100..100; for example
        /// 150 is rejected while -100 and 100 pass. The assignment inside the condition sets Cancel
        /// from the parse result, and the range check runs only when parsing succeeded.
        /// </summary>
        private void BrightnessTE_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            int val;
            if ((e.Cancel = (!(Int32.TryParse(Convert.ToString(e.NewValue), out val)))) == false)
            {
                if (val > 100)
                {
                    e.Cancel = true;
                }
                else if (val < -100)
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Same rule as for the brightness box, applied to the contrast box.
        /// </summary>
        private void ContrastTE_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
        {
            int val;
            if ((e.Cancel = (!(Int32.TryParse(Convert.ToString(e.NewValue), out val)))) == false)
            {
                if (val > 100)
                {
                    e.Cancel = true;
                }
                else if (val < -100)
                {
                    e.Cancel = true;
                }
            }
        }

        private void BrightnessAndContrastFrm_FormClosed(object sender, FormClosedEventArgs e)
        {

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


        /// <summary>
        /// Both track bars span -100..100, the same limits the text boxes enforce. The window has
        /// no title-bar buttons and a fixed size, which leaves OK and Cancel as the visible ways
        /// out; their DialogResult values close the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            var res = new System.ComponentModel.ComponentResourceManager(typeof(BrightnessAndContrastFrm));
            this.groupBoxContrastAndBrightness = new System.Windows.Forms.GroupBox();
            this.ContrastTE = new DevExpress.XtraEditors.TextEdit();
            this.BrightnessTE = new DevExpress.XtraEditors.TextEdit();
            this.ContrasttrackBarControl = new DevExpress.XtraEditors.TrackBarControl();
            this.BrightnesstrackBarControl = new DevExpress.XtraEditors.TrackBarControl();
            this.labelControlContrast = new DevExpress.XtraEditors.LabelControl();
            this.labelControlBrightness = new DevExpress.XtraEditors.LabelControl();
            this.ToAllPagesCheckBox = new System.Windows.Forms.CheckBox();
            this.CnclButton = new DevExpress.XtraEditors.SimpleButton();
            this.OKButton = new DevExpress.XtraEditors.SimpleButton();
            this.GdViewPreview = new GdPicture10.GdViewer();
            this.oGdPictureImaging = new GdPicture10.GdPictureImaging();
            this.groupBoxContrastAndBrightness.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ContrastTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BrightnessTE.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContrasttrackBarControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContrasttrackBarControl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BrightnesstrackBarControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BrightnesstrackBarControl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxContrastAndBrightness
            // 
            this.groupBoxContrastAndBrightness.Controls.Add(this.ContrastTE);
            this.groupBoxContrastAndBrightness.Controls.Add(this.BrightnessTE);
            this.groupBoxContrastAndBrightness.Controls.Add(this.ContrasttrackBarControl);
            this.groupBoxContrastAndBrightness.Controls.Add(this.BrightnesstrackBarControl);
            this.groupBoxContrastAndBrightness.Controls.Add(this.labelControlContrast);
            this.groupBoxContrastAndBrightness.Controls.Add(this.labelControlBrightness);
            this.groupBoxContrastAndBrightness.Location = new System.Drawing.Point(5, 8);
            this.groupBoxContrastAndBrightness.Name = "groupBoxContrastAndBrightness";
            this.groupBoxContrastAndBrightness.Size = new System.Drawing.Size(281, 146);
            this.groupBoxContrastAndBrightness.TabIndex = 7;
            this.groupBoxContrastAndBrightness.TabStop = false;
            this.groupBoxContrastAndBrightness.Text = "Яркость и контрастность";
            // 
            // ContrastTE
            // 
            this.ContrastTE.Location = new System.Drawing.Point(180, 95);
            this.ContrastTE.Name = "ContrastTE";
            this.ContrastTE.Properties.Mask.EditMask = "f0";
            this.ContrastTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.ContrastTE.Properties.Mask.ShowPlaceHolders = false;
            this.ContrastTE.Properties.MaxLength = 6;
            this.ContrastTE.Size = new System.Drawing.Size(81, 20);
            this.ContrastTE.TabIndex = 14;
            this.ContrastTE.EditValueChanged += new System.EventHandler(this.ContrastTE_EditValueChanged);
            this.ContrastTE.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.ContrastTE_EditValueChanging);
            // 
            // BrightnessTE
            // 
            this.BrightnessTE.Location = new System.Drawing.Point(180, 25);
            this.BrightnessTE.Name = "BrightnessTE";
            this.BrightnessTE.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.BrightnessTE.Properties.Mask.EditMask = "f0";
            this.BrightnessTE.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
            this.BrightnessTE.Properties.Mask.ShowPlaceHolders = false;
            this.BrightnessTE.Properties.MaxLength = 6;
            this.BrightnessTE.Size = new System.Drawing.Size(81, 20);
            this.BrightnessTE.TabIndex = 13;
            this.BrightnessTE.EditValueChanged += new System.EventHandler(this.BrightnessTE_EditValueChanged);
            this.BrightnessTE.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.BrightnessTE_EditValueChanging);
            // 
            // ContrasttrackBarControl
            // 
            this.ContrasttrackBarControl.EditValue = null;
            this.ContrasttrackBarControl.Location = new System.Drawing.Point(10, 112);
            this.ContrasttrackBarControl.Name = "ContrasttrackBarControl";
            this.ContrasttrackBarControl.Properties.Maximum = 100;
            this.ContrasttrackBarControl.Properties.Minimum = -100;
            this.ContrasttrackBarControl.Size = new System.Drawing.Size(257, 34);
            this.ContrasttrackBarControl.TabIndex = 6;
            this.ContrasttrackBarControl.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.ContrasttrackBarControl_EditValueChanging_1);
            // 
            // BrightnesstrackBarControl
            // 
            this.BrightnesstrackBarControl.EditValue = null;
            this.BrightnesstrackBarControl.Location = new System.Drawing.Point(11, 47);
            this.BrightnesstrackBarControl.Name = "BrightnesstrackBarControl";
            this.BrightnesstrackBarControl.Properties.Maximum = 100;
            this.BrightnesstrackBarControl.Properties.Minimum = -100;
            this.BrightnesstrackBarControl.Size = new System.Drawing.Size(257, 34);
            this.BrightnesstrackBarControl.TabIndex = 5;
            this.BrightnesstrackBarControl.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.BrightnesstrackBarControl_EditValueChanging_1);
            // 
            // labelControlContrast
            // 
            this.labelControlContrast.Location = new System.Drawing.Point(10, 95);
            this.labelControlContrast.Name = "labelControlContrast";
            this.labelControlContrast.Size = new System.Drawing.Size(77, 13);
            this.labelControlContrast.TabIndex = 4;
            this.labelControlContrast.Text = "Контрастность";
            // 
            // labelControlBrightness
            // 
            this.labelControlBrightness.Location = new System.Drawing.Point(10, 27);
            this.labelControlBrightness.Name = "labelControlBrightness";
            this.labelControlBrightness.Size = new System.Drawing.Size(42, 13);
            this.labelControlBrightness.TabIndex = 3;
            this.labelControlBrightness.Text = "Яркость";
            // 
            // ToAllPagesCheckBox
            // 
            this.ToAllPagesCheckBox.AutoSize = true;
            this.ToAllPagesCheckBox.Location = new System.Drawing.Point(8, 160);
            this.ToAllPagesCheckBox.Name = "ToAllPagesCheckBox";
            this.ToAllPagesCheckBox.Size = new System.Drawing.Size(236, 17);
            this.ToAllPagesCheckBox.TabIndex = 21;
            this.ToAllPagesCheckBox.Text = "Применить ко всем страницам документа";
            this.ToAllPagesCheckBox.UseVisualStyleBackColor = true;
            this.ToAllPagesCheckBox.CheckedChanged += new System.EventHandler(this.ToAllPagesCheckBox_CheckedChanged);
            // 
            // CnclButton
            // 
            this.CnclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CnclButton.Location = new System.Drawing.Point(155, 188);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(75, 23);
            this.CnclButton.TabIndex = 20;
            this.CnclButton.Text = "Отмена";
            this.CnclButton.Click += new System.EventHandler(this.CnclButton_Click);
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(60, 188);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 19;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // GdViewPreview
            // 
            this.GdViewPreview.Enabled = true;
            this.GdViewPreview.Location = new System.Drawing.Point(292, 12);
            this.GdViewPreview.Name = "GdViewPreview";
            this.GdViewPreview.Size = new System.Drawing.Size(178, 199);
            this.GdViewPreview.TabIndex = 23;
            // 
            // BrightnessAndContrastFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(482, 223);
            this.ControlBox = false;
            this.Controls.Add(this.GdViewPreview);
            this.Controls.Add(this.ToAllPagesCheckBox);
            this.Controls.Add(this.CnclButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.groupBoxContrastAndBrightness);
            this.Icon = ((System.Drawing.Icon)(res.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(490, 250);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(490, 250);
            this.Name = "BrightnessAndContrastFrm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Регулировка яркости и контрастности";
            this.Load += new System.EventHandler(this.BrightnessAndContrastFrm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BrightnessAndContrastFrm_FormClosed);
            this.groupBoxContrastAndBrightness.ResumeLayout(false);
            this.groupBoxContrastAndBrightness.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ContrastTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BrightnessTE.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContrasttrackBarControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContrasttrackBarControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BrightnesstrackBarControl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BrightnesstrackBarControl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
    }
}
