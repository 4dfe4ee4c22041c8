using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Modal dialog listing documents by Guid. The caller reads DialogResult for the button pressed
    /// and SelectedValues for the ticked entries.
    /// </summary>
    public class NotAllFilesViewedDialog : DevExpress.XtraEditors.XtraForm
    {
        public enum DialogMessageResult
        {
            /// <summary>
            /// Specifies the first pushbutton.
            /// </summary>
            Button1 = 1,
            /// <summary>
            /// Specifies the second pushbutton.
            /// </summary>
            Button2 = 2,
            /// <summary>
            /// Specifies the third pushbutton.
            /// </summary>
            Button3 = 3,
            /// <summary>
            /// Specifies the Cancel button.
            /// </summary>
            Cancel = 10

        }

        private System.ComponentModel.IContainer components;
        public ListView listView1;
        protected DevExpress.XtraEditors.SimpleButton btnButton1;
        protected DevExpress.XtraEditors.SimpleButton btnButton2;
        protected DevExpress.XtraEditors.SimpleButton btnButton3;
        protected DevExpress.XtraEditors.LabelControl lblText;
        private TalbeVia.CommonTypes.InstructionDataSet instructionDataSet1;

        /// <summary>
        /// The button the user pressed to close the dialog.
        /// </summary>
        public new DialogMessageResult DialogResult
        {
            // Hides Form.DialogResult, so the ShowDialog result is ignored. Closing without a
            // button keeps the field's value, which is Cancel on the first showing. DialogShow
            // resets the field to Cancel before every showing.
            get { return dialogResult; }
        }

        /// <summary>
        /// Variable stores the result of the dialog.
        /// This value is the default evaluation.
        /// </summary>
        private DialogMessageResult dialogResult = DialogMessageResult.Cancel;

        /// <summary>
        /// Instantiates the dialog.
        /// </summary>
        public NotAllFilesViewedDialog()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Displays the dialog and waits for a response.
        /// </summary>
        /// <param name="owner">
        /// Any object that implements System.Windows.Forms.IWin32Window that will own 
        /// the modal dialog box.
        /// </param>
        /// <returns>
        /// One of DialogMessageResult
        /// </returns>
        public DialogMessageResult DialogShow(IWin32Window owner)
        {
            // A new list on every showing drops ticks from earlier showings. The list is null
            // until this runs, so entries must not be ticked before the first DialogShow call.
            SelectedValues=new List<Guid>();
            dialogResult = DialogMessageResult.Cancel;

            ShowDialog(owner);
            return dialogResult;
        }

        /// <summary>
        /// Displays the dialog and waits for a response.
        /// </summary>
        /// <param name="owner">
        /// Any object that implements System.Windows.Forms.IWin32Window that will own
        /// the modal dialog box.
        /// </param>
        /// <param name="caption">
        /// The caption of the dialog.
        /// </param>
        /// <param name="message">
        /// The message displayed on the dialog.
        /// </param>
        /// <returns>
        /// One of DialogMessageResult
        /// </returns>
        public DialogMessageResult DialogShow(IWin32Window owner, string caption, string message)
        {
            // Caption and message have to be in place before the modal loop starts, so they are
            // set before the inner call.
            Text = caption;
            lblText.Text = message;
            return DialogShow(owner);
        }

        /// <summary>
        /// Allows overriding of the button text.
        /// </summary>
        /// <param name="btn">
        /// One of DialogMessageResult specifying the button.
        /// </param>
        /// <param name="key">The keyname in resources file.</param>
        public void SetCaptionButton(DialogMessageResult btn, string key)
        {
            // The key is looked up in the "FormsGroup" resource group.
            string captionText = GetFormsResources(key);
            DialogMessageResult selected = btn;
            // Cancel or any other value changes no button, but the lookup still runs.
            switch (selected)
            {
                case DialogMessageResult.Button1:
                    btnButton1.Text = captionText;
                    break;
                case DialogMessageResult.Button2:
                    btnButton2.Text = captionText;
                    break;
                case DialogMessageResult.Button3:
                    btnButton3.Text = captionText;
                    break;

            }
        }

        public void AddListItem(KeyValuePair<Guid,string> item)
        {
            addListItem(item);
        }

        /// <summary>
        /// Returns the preset text representing the associated buttons.
        /// </summary>
        private string GetFormsResources(string name)
        {
            return TalbeViaResourceManager.Instance.GetString("FormsGroup", name);
        }


        /// <summary>
        /// Adds an item to the list, keeping its key in the item's tag.
        /// </summary>
        private void addListItem(KeyValuePair<Guid,string> item)
        {
            var listViewItem= listView1.Items.Add(item.Value);
            // The Guid key is stored boxed in Tag. The ItemChecked handler unboxes it with a cast,
            // so Tag must always hold a Guid.
            listViewItem.Tag = item.Key;
        }

        /// <summary>
        /// Sets the algorithm to evaluate button pressed event on button click event.
        /// </summary>
        private void btnButton1_Click(object sender, EventArgs e)
        {
            dialogResult = DialogMessageResult.Button1;
            // Closing a modal form ends ShowDialog, so DialogShow returns right after the field is
            // set.
            Close(); 
        }

        /// <summary>
        /// Sets the algorithm to evaluate button pressed event on button click event.
        /// </summary>
        private void btnButton2_Click(object sender, EventArgs e)
        {
            dialogResult = DialogMessageResult.Button2;
            Close();
        }

        /// <summary>
        /// Sets the algorithm to evaluate button pressed event on button click event.
        /// </summary>
        private void btnButton3_Click(object sender, EventArgs e)
        {
            dialogResult = DialogMessageResult.Button3;
            Close();
        }

        /// <summary>
        /// Fires only while listView1.CheckBoxes is on, and InitializeComponent leaves it off.
        /// </summary>
        private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if(e.Item.Checked)
            {
                SelectedValues.Add((Guid)e.Item.Tag);
            }
            else
            {
                // Remove drops a single occurrence. Two entries with the same Guid each add their
                // own copy.
                SelectedValues.Remove((Guid) e.Item.Tag);
            }
        }

        public List<Guid> SelectedValues { get; set; } 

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
            listView1 = new ListView();
            btnButton1 = new DevExpress.XtraEditors.SimpleButton();
            btnButton2 = new DevExpress.XtraEditors.SimpleButton();
            btnButton3 = new DevExpress.XtraEditors.SimpleButton();
            lblText = new DevExpress.XtraEditors.LabelControl();
            instructionDataSet1 = new TalbeVia.CommonTypes.InstructionDataSet();
            ((System.ComponentModel.ISupportInitialize)instructionDataSet1).BeginInit();
            SuspendLayout();
            // 
            // listView1
            // 
            listView1.FullRowSelect = true;
            listView1.Location = new Point(16, 61);
            listView1.MultiSelect = false;
            listView1.Name = "listView1";
            listView1.Size = new Size(618, 164);
            listView1.TabIndex = 4;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = View.List;
            listView1.ItemChecked += new ItemCheckedEventHandler(listView1_ItemChecked);
            // 
            // btnButton1
            // 
            btnButton1.Location = new Point(16, 231);
            btnButton1.Name = "btnButton1";
            btnButton1.Size = new Size(173, 23);
            btnButton1.TabIndex = 1;
            btnButton1.Text = "btnButton1";
            btnButton1.Click += new EventHandler(btnButton1_Click);
            // 
            // btnButton2
            // 
            btnButton2.Location = new Point(242, 231);
            btnButton2.Name = "btnButton2";
            btnButton2.Size = new Size(173, 23);
            btnButton2.TabIndex = 2;
            btnButton2.Text = "btnButton2";
            btnButton2.Click += new EventHandler(btnButton2_Click);
            // 
            // btnButton3
            // 
            btnButton3.Location = new Point(461, 231);
            btnButton3.Name = "btnButton3";
            btnButton3.Size = new Size(173, 23);
            btnButton3.TabIndex = 3;
            btnButton3.Text = "btnButton3";
            btnButton3.Click += new EventHandler(btnButton3_Click);
            // 
            // lblText
            // 
            lblText.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            lblText.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            lblText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            lblText.Location = new Point(16, 12);
            lblText.Name = "lblText";
            lblText.Size = new Size(618, 43);
            lblText.TabIndex = 5;
            lblText.Text = "lblText";
            // 
            // instructionDataSet1
            // 
            instructionDataSet1.DataSetName = "InstructionDataSet";
            instructionDataSet1.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // NotAllFilesViewedDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(646, 266);
            Controls.Add(btnButton3);
            Controls.Add(btnButton2);
            Controls.Add(btnButton1);
            Controls.Add(listView1);
            Controls.Add(lblText);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "NotAllFilesViewedDialog";
            StartPosition = FormStartPosition.CenterParent;
            Text = "NotAllFilesViewedDialog";
            ((System.ComponentModel.ISupportInitialize)instructionDataSet1).EndInit();
            ResumeLayout(false);
        }
    }
}
