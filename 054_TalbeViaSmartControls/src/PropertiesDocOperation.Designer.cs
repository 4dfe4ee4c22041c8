using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace TalbeVia.SmartControls
{
    partial class PropertiesDocOperation
    {
        private Label ExecDate;
        private TextEdit txtDepartment;
        private Label lblTopSeparator;
        private Label lblBottomSeparator;
        private TextEdit txtOperTypeDisplay;
        private TextEdit txtDocName;
        private Label lblDocName;
        private Label lblJournalSepararor;
        private Label LastEditDateTime;
        private TextEdit txtLastEditDateTime;
        private Label UserName;
        private TextEdit txtLastEditor;
        private Label lbTypelSeparator;
        private PanelControl pnlHolder;
        private Label colLogOperID;
        private TextEdit txtSignDate;
        private Label fio;
        private TextEdit txtStateName;
        private Label lblStateName;
        private Label lblType;
        private TextEdit txtDocType;
        private Label lblObjectType;
        private Label lblCommentSeparator;
        private Label lblComment;
        private MemoEdit txtComment;
        private Label lblSepLife;
        private Label PositionName;
        private TextEdit txtVisorName;
        private Label Unit;
        private TextEdit txtPosition;
        private Label label1;
        private Label lblIdentifierSeparator;
        private Label lblIdentifier;
        private TextEdit txtIdentifier;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ExecDate = new System.Windows.Forms.Label();
            this.txtDepartment = new DevExpress.XtraEditors.TextEdit();
            this.lblTopSeparator = new System.Windows.Forms.Label();
            this.lblBottomSeparator = new System.Windows.Forms.Label();
            this.txtOperTypeDisplay = new DevExpress.XtraEditors.TextEdit();
            this.txtDocName = new DevExpress.XtraEditors.TextEdit();
            this.lblDocName = new System.Windows.Forms.Label();
            this.lblJournalSepararor = new System.Windows.Forms.Label();
            this.LastEditDateTime = new System.Windows.Forms.Label();
            this.txtLastEditDateTime = new DevExpress.XtraEditors.TextEdit();
            this.UserName = new System.Windows.Forms.Label();
            this.txtLastEditor = new DevExpress.XtraEditors.TextEdit();
            this.lbTypelSeparator = new System.Windows.Forms.Label();
            this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
            this.lblIdentifier = new System.Windows.Forms.Label();
            this.txtIdentifier = new DevExpress.XtraEditors.TextEdit();
            this.lblIdentifierSeparator = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Unit = new System.Windows.Forms.Label();
            this.txtPosition = new DevExpress.XtraEditors.TextEdit();
            this.lblSepLife = new System.Windows.Forms.Label();
            this.PositionName = new System.Windows.Forms.Label();
            this.lblCommentSeparator = new System.Windows.Forms.Label();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtComment = new DevExpress.XtraEditors.MemoEdit();
            this.lblObjectType = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.txtDocType = new DevExpress.XtraEditors.TextEdit();
            this.txtVisorName = new DevExpress.XtraEditors.TextEdit();
            this.fio = new System.Windows.Forms.Label();
            this.txtStateName = new DevExpress.XtraEditors.TextEdit();
            this.lblStateName = new System.Windows.Forms.Label();
            this.colLogOperID = new System.Windows.Forms.Label();
            this.txtSignDate = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDepartment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOperTypeDisplay.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLastEditDateTime.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLastEditor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).BeginInit();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPosition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVisorName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStateName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSignDate.Properties)).BeginInit();
            this.SuspendLayout();
            //
            // lblNoElements
            //
            this.lblNoElements.Size = new System.Drawing.Size(483, 537);
            //
            // ExecDate
            //
            this.ExecDate.Location = new System.Drawing.Point(4, 368);
            this.ExecDate.Name = "ExecDate";
            this.ExecDate.Size = new System.Drawing.Size(120, 18);
            this.ExecDate.TabIndex = 25;
            this.ExecDate.Text = "ExecDate";
            //
            // txtDepartment
            //
            this.txtDepartment.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtDepartment.Location = new System.Drawing.Point(130, 197);
            this.txtDepartment.Name = "txtDepartment";
            this.txtDepartment.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDepartment.Properties.ReadOnly = true;
            this.txtDepartment.Size = new System.Drawing.Size(347, 18);
            this.txtDepartment.TabIndex = 4;
            //
            // lblTopSeparator
            //
            this.lblTopSeparator.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.lblTopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTopSeparator.Enabled = false;
            this.lblTopSeparator.Location = new System.Drawing.Point(7, 91);
            this.lblTopSeparator.Name = "lblTopSeparator";
            this.lblTopSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblTopSeparator.TabIndex = 15;
            //
            // lblBottomSeparator
            //
            this.lblBottomSeparator.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right;
            this.lblBottomSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblBottomSeparator.Enabled = false;
            this.lblBottomSeparator.Location = new System.Drawing.Point(4, 352);
            this.lblBottomSeparator.Name = "lblBottomSeparator";
            this.lblBottomSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblBottomSeparator.TabIndex = 26;
            //
            // txtOperTypeDisplay
            //
            this.txtOperTypeDisplay.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtOperTypeDisplay.Location = new System.Drawing.Point(128, 321);
            this.txtOperTypeDisplay.Name = "txtOperTypeDisplay";
            this.txtOperTypeDisplay.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtOperTypeDisplay.Properties.ReadOnly = true;
            this.txtOperTypeDisplay.Size = new System.Drawing.Size(346, 18);
            this.txtOperTypeDisplay.TabIndex = 8;
            this.txtOperTypeDisplay.TabStop = false;
            //
            // txtDocName
            //
            this.txtDocName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtDocName.Location = new System.Drawing.Point(130, 98);
            this.txtDocName.Name = "txtDocName";
            this.txtDocName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDocName.Properties.ReadOnly = true;
            this.txtDocName.Size = new System.Drawing.Size(347, 18);
            this.txtDocName.TabIndex = 3;
            this.txtDocName.TabStop = false;
            //
            // lblDocName
            //
            this.lblDocName.Location = new System.Drawing.Point(4, 100);
            this.lblDocName.Name = "lblDocName";
            this.lblDocName.Size = new System.Drawing.Size(120, 18);
            this.lblDocName.TabIndex = 17;
            this.lblDocName.Text = "lblDocName";
            //
            // lblJournalSepararor
            //
            this.lblJournalSepararor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right;
            this.lblJournalSepararor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblJournalSepararor.Enabled = false;
            this.lblJournalSepararor.Location = new System.Drawing.Point(4, 127);
            this.lblJournalSepararor.Name = "lblJournalSepararor";
            this.lblJournalSepararor.Size = new System.Drawing.Size(472, 2);
            this.lblJournalSepararor.TabIndex = 18;
            //
            // LastEditDateTime
            //
            this.LastEditDateTime.Location = new System.Drawing.Point(4, 243);
            this.LastEditDateTime.Name = "LastEditDateTime";
            this.LastEditDateTime.Size = new System.Drawing.Size(120, 18);
            this.LastEditDateTime.TabIndex = 21;
            this.LastEditDateTime.Text = "LastEditDateTime";
            //
            // txtLastEditDateTime
            //
            this.txtLastEditDateTime.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right;
            this.txtLastEditDateTime.Location = new System.Drawing.Point(129, 241);
            this.txtLastEditDateTime.Name = "txtLastEditDateTime";
            this.txtLastEditDateTime.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtLastEditDateTime.Properties.ReadOnly = true;
            this.txtLastEditDateTime.Size = new System.Drawing.Size(347, 18);
            this.txtLastEditDateTime.TabIndex = 5;
            this.txtLastEditDateTime.TabStop = false;
            //
            // UserName
            //
            this.UserName.Location = new System.Drawing.Point(4, 279);
            this.UserName.Name = "UserName";
            this.UserName.Size = new System.Drawing.Size(120, 18);
            this.UserName.TabIndex = 22;
            this.UserName.Text = "UserName";
            //
            // txtLastEditor
            //
            this.txtLastEditor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtLastEditor.Location = new System.Drawing.Point(130, 277);
            this.txtLastEditor.Name = "txtLastEditor";
            this.txtLastEditor.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtLastEditor.Properties.ReadOnly = true;
            this.txtLastEditor.Size = new System.Drawing.Size(347, 18);
            this.txtLastEditor.TabIndex = 6;
            this.txtLastEditor.TabStop = false;
            //
            // lbTypelSeparator
            //
            this.lbTypelSeparator.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.lbTypelSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lbTypelSeparator.Enabled = false;
            this.lbTypelSeparator.Location = new System.Drawing.Point(3, 306);
            this.lbTypelSeparator.Name = "lbTypelSeparator";
            this.lbTypelSeparator.Size = new System.Drawing.Size(472, 2);
            this.lbTypelSeparator.TabIndex = 23;
            //
            // pnlHolder
            //
            this.pnlHolder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlHolder.Controls.Add(this.lblIdentifier);
            this.pnlHolder.Controls.Add(this.txtIdentifier);
            this.pnlHolder.Controls.Add(this.lblIdentifierSeparator);
            this.pnlHolder.Controls.Add(this.label1);
            this.pnlHolder.Controls.Add(this.Unit);
            this.pnlHolder.Controls.Add(this.txtPosition);
            this.pnlHolder.Controls.Add(this.lblSepLife);
            this.pnlHolder.Controls.Add(this.PositionName);
            this.pnlHolder.Controls.Add(this.lblCommentSeparator);
            this.pnlHolder.Controls.Add(this.lblComment);
            this.pnlHolder.Controls.Add(this.txtComment);
            this.pnlHolder.Controls.Add(this.lblObjectType);
            this.pnlHolder.Controls.Add(this.lblType);
            this.pnlHolder.Controls.Add(this.txtDocType);
            this.pnlHolder.Controls.Add(this.txtVisorName);
            this.pnlHolder.Controls.Add(this.fio);
            this.pnlHolder.Controls.Add(this.txtStateName);
            this.pnlHolder.Controls.Add(this.lblStateName);
            this.pnlHolder.Controls.Add(this.lbTypelSeparator);
            this.pnlHolder.Controls.Add(this.txtLastEditor);
            this.pnlHolder.Controls.Add(this.UserName);
            this.pnlHolder.Controls.Add(this.txtLastEditDateTime);
            this.pnlHolder.Controls.Add(this.LastEditDateTime);
            this.pnlHolder.Controls.Add(this.lblJournalSepararor);
            this.pnlHolder.Controls.Add(this.lblDocName);
            this.pnlHolder.Controls.Add(this.txtDocName);
            this.pnlHolder.Controls.Add(this.txtOperTypeDisplay);
            this.pnlHolder.Controls.Add(this.colLogOperID);
            this.pnlHolder.Controls.Add(this.lblBottomSeparator);
            this.pnlHolder.Controls.Add(this.lblTopSeparator);
            this.pnlHolder.Controls.Add(this.txtDepartment);
            this.pnlHolder.Controls.Add(this.ExecDate);
            this.pnlHolder.Controls.Add(this.txtSignDate);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Margin = new Padding(0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Padding = new Padding(0, 0, 0, 10);
            this.pnlHolder.Size = new System.Drawing.Size(483, 537);
            this.pnlHolder.TabIndex = 0;
            this.pnlHolder.Visible = false;
            //
            // lblIdentifier
            //
            this.lblIdentifier.Location = new System.Drawing.Point(4, 410);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new System.Drawing.Size(120, 18);
            this.lblIdentifier.TabIndex = 37;
            this.lblIdentifier.Text = "lblIdentifier";
            //
            // txtIdentifier
            //
            this.txtIdentifier.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtIdentifier.Location = new System.Drawing.Point(127, 408);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdentifier.Properties.ReadOnly = true;
            this.txtIdentifier.Size = new System.Drawing.Size(347, 18);
            this.txtIdentifier.TabIndex = 36;
            this.txtIdentifier.TabStop = false;
            //
            // lblIdentifierSeparator
            //
            this.lblIdentifierSeparator.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right;
            this.lblIdentifierSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIdentifierSeparator.Enabled = false;
            this.lblIdentifierSeparator.Location = new System.Drawing.Point(3, 396);
            this.lblIdentifierSeparator.Name = "lblIdentifierSeparator";
            this.lblIdentifierSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblIdentifierSeparator.TabIndex = 35;
            //
            // label1
            //
            this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Enabled = false;
            this.label1.Location = new System.Drawing.Point(4, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(472, 2);
            this.label1.TabIndex = 34;
            //
            // Unit
            //
            this.Unit.Location = new System.Drawing.Point(4, 199);
            this.Unit.Name = "Unit";
            this.Unit.Size = new System.Drawing.Size(120, 18);
            this.Unit.TabIndex = 33;
            this.Unit.Text = "Unit";
            //
            // txtPosition
            //
            this.txtPosition.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtPosition.Location = new System.Drawing.Point(130, 165);
            this.txtPosition.Name = "txtPosition";
            this.txtPosition.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtPosition.Properties.ReadOnly = true;
            this.txtPosition.Size = new System.Drawing.Size(347, 18);
            this.txtPosition.TabIndex = 32;
            this.txtPosition.TabStop = false;
            //
            // lblSepLife
            //
            this.lblSepLife.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right;
            this.lblSepLife.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSepLife.Enabled = false;
            this.lblSepLife.Location = new System.Drawing.Point(4, 227);
            this.lblSepLife.Name = "lblSepLife";
            this.lblSepLife.Size = new System.Drawing.Size(472, 2);
            this.lblSepLife.TabIndex = 31;
            //
            // PositionName
            //
            this.PositionName.Location = new System.Drawing.Point(4, 167);
            this.PositionName.Name = "PositionName";
            this.PositionName.Size = new System.Drawing.Size(120, 18);
            this.PositionName.TabIndex = 30;
            this.PositionName.Text = "PositionName";
            //
            // lblCommentSeparator
            //
            this.lblCommentSeparator.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                                | System.Windows.Forms.AnchorStyles.Right;
            this.lblCommentSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCommentSeparator.Enabled = false;
            this.lblCommentSeparator.Location = new System.Drawing.Point(4, 435);
            this.lblCommentSeparator.Name = "lblCommentSeparator";
            this.lblCommentSeparator.Size = new System.Drawing.Size(472, 2);
            this.lblCommentSeparator.TabIndex = 29;
            //
            // lblComment
            //
            this.lblComment.Location = new System.Drawing.Point(4, 447);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(120, 18);
            this.lblComment.TabIndex = 0;
            this.lblComment.Text = "lblComment";
            //
            // txtComment
            //
            this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComment.Location = new System.Drawing.Point(3, 468);
            this.txtComment.Margin = new Padding(0);
            this.txtComment.Name = "txtComment";
            this.txtComment.Properties.ReadOnly = true;
            this.txtComment.Size = new System.Drawing.Size(475, 59);
            this.txtComment.TabIndex = 1;
            //
            // lblObjectType
            //
            this.lblObjectType.AutoSize = true;
            this.lblObjectType.Location = new System.Drawing.Point(4, 6);
            this.lblObjectType.Name = "lblObjectType";
            this.lblObjectType.Size = new System.Drawing.Size(72, 13);
            this.lblObjectType.TabIndex = 13;
            this.lblObjectType.Text = "lblObjectType";
            //
            // lblType
            //
            this.lblType.Location = new System.Drawing.Point(4, 30);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(120, 18);
            this.lblType.TabIndex = 14;
            this.lblType.Text = "lblType";
            this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // txtDocType
            //
            this.txtDocType.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtDocType.Location = new System.Drawing.Point(130, 31);
            this.txtDocType.Name = "txtDocType";
            this.txtDocType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDocType.Properties.ReadOnly = true;
            this.txtDocType.Size = new System.Drawing.Size(347, 18);
            this.txtDocType.TabIndex = 1;
            this.txtDocType.TabStop = false;
            //
            // txtVisorName
            //
            this.txtVisorName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtVisorName.Location = new System.Drawing.Point(130, 136);
            this.txtVisorName.Name = "txtVisorName";
            this.txtVisorName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtVisorName.Properties.ReadOnly = true;
            this.txtVisorName.Size = new System.Drawing.Size(347, 18);
            this.txtVisorName.TabIndex = 11;
            this.txtVisorName.TabStop = false;
            //
            // fio
            //
            this.fio.Location = new System.Drawing.Point(4, 138);
            this.fio.Name = "fio";
            this.fio.Size = new System.Drawing.Size(120, 18);
            this.fio.TabIndex = 28;
            this.fio.Text = "fio";
            //
            // txtStateName
            //
            this.txtStateName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtStateName.Location = new System.Drawing.Point(129, 64);
            this.txtStateName.Name = "txtStateName";
            this.txtStateName.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtStateName.Properties.ReadOnly = true;
            this.txtStateName.Size = new System.Drawing.Size(347, 18);
            this.txtStateName.TabIndex = 10;
            this.txtStateName.TabStop = false;
            //
            // lblStateName
            //
            this.lblStateName.Location = new System.Drawing.Point(4, 66);
            this.lblStateName.Name = "lblStateName";
            this.lblStateName.Size = new System.Drawing.Size(120, 18);
            this.lblStateName.TabIndex = 27;
            this.lblStateName.Text = "lblStateName";
            //
            // colLogOperID
            //
            this.colLogOperID.Location = new System.Drawing.Point(4, 323);
            this.colLogOperID.Name = "colLogOperID";
            this.colLogOperID.Size = new System.Drawing.Size(120, 18);
            this.colLogOperID.TabIndex = 24;
            this.colLogOperID.Text = "colLogOperID";
            //
            // txtSignDate
            //
            this.txtSignDate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right;
            this.txtSignDate.Location = new System.Drawing.Point(128, 366);
            this.txtSignDate.Name = "txtSignDate";
            this.txtSignDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtSignDate.Properties.ReadOnly = true;
            this.txtSignDate.Size = new System.Drawing.Size(347, 18);
            this.txtSignDate.TabIndex = 9;
            this.txtSignDate.TabStop = false;
            //
            // PropertiesDocOperation
            //
            this.Controls.Add(this.pnlHolder);
            this.Name = "PropertiesDocOperation";
            this.Size = new System.Drawing.Size(483, 537);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtDepartment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtOperTypeDisplay.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLastEditDateTime.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtLastEditor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            this.pnlHolder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPosition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDocType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVisorName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtStateName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSignDate.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
