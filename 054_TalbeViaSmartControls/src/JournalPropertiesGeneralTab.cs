/*
 * A WinForms tab that shows a journal's general properties in text boxes on one panel. The panel
 * is handed to the ProcessorView base through DataControl, and the base is given "AllAttributes"
 * through LoadMode. DisplayData fills the boxes from the displayed object's attributes and its
 * list count. It fills nothing unless that object is both an IBusinessObject and an IObjectList.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.SmartControls
{
    public class JournalPropertiesGeneralTab : ProcessorView
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger( MethodInfo.GetCurrentMethod().DeclaringType );
        private Panel pnlHolder;

        protected override string LoadMode
        {
            get
            {
                log.Debug( "Свойство LoadMode, get" );
                // The same string comes back on every read, and each read is logged.
                return "AllAttributes";
            }
        }

        protected override Control DataControl
        {
            get
            {
                // This panel holds every label and text box, and InitializeComponent creates it
                // with Visible set to false.
                return pnlHolder;
            }
        }

        public JournalPropertiesGeneralTab()
        {
            log.Debug( "Конструктор, вход" );

            InitializeComponent();
            // The displayed object is cleared only once InitializeComponent has built the child
            // controls.
            DisplayedObject = null;

            log.Debug( "Конструктор, выход" );
        }

        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
            if ( disposing )
            {
                log.Debug( "Dispose" );
                
                // This is reached only when disposing is true, after base.Dispose has already run.
                DisplayedObject = null;
                
                log.Debug( "Dispose, return" );
            }
        }

        private void InitializeComponent()
        {
            pnlHolder = new System.Windows.Forms.Panel();
            this.lblIndex = new System.Windows.Forms.Label();
            this.txtIndex = new System.Windows.Forms.TextBox();
            this.lblDepartment = new System.Windows.Forms.Label();
            this.txtDepartment = new System.Windows.Forms.TextBox();
            this.lblNumberTemplate = new System.Windows.Forms.Label();
            this.txtNumbertemplate = new System.Windows.Forms.TextBox();
            this.lblTypeSeparator = new System.Windows.Forms.Label();
            this.txtCreationDate = new System.Windows.Forms.TextBox();
            this.lblCreationDate = new System.Windows.Forms.Label();
            this.lblBottomSeparator = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblTopSeparator = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.txtType = new System.Windows.Forms.TextBox();
            this.lblContainDocuments = new System.Windows.Forms.Label();
            this.txtContainsData = new System.Windows.Forms.TextBox();
            this.lblCreated = new System.Windows.Forms.Label();
            this.txtCreated = new System.Windows.Forms.TextBox();
            pnlHolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHolder
            // 
            pnlHolder.Controls.Add(this.lblIndex);
            pnlHolder.Controls.Add(this.txtIndex);
            pnlHolder.Controls.Add(this.lblDepartment);
            pnlHolder.Controls.Add(this.txtDepartment);
            pnlHolder.Controls.Add(this.lblNumberTemplate);
            pnlHolder.Controls.Add(this.txtNumbertemplate);
            pnlHolder.Controls.Add(this.lblTypeSeparator);
            pnlHolder.Controls.Add(this.txtCreationDate);
            pnlHolder.Controls.Add(this.lblCreationDate);
            pnlHolder.Controls.Add(this.lblBottomSeparator);
            pnlHolder.Controls.Add(this.lblName);
            pnlHolder.Controls.Add(this.txtName);
            pnlHolder.Controls.Add(this.lblTopSeparator);
            pnlHolder.Controls.Add(this.lblType);
            pnlHolder.Controls.Add(this.txtType);
            pnlHolder.Controls.Add(this.lblContainDocuments);
            pnlHolder.Controls.Add(this.txtContainsData);
            pnlHolder.Controls.Add(this.lblCreated);
            pnlHolder.Controls.Add(this.txtCreated);
            pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlHolder.Location = new System.Drawing.Point(0, 0);
            pnlHolder.Name = "pnlHolder";
            pnlHolder.Size = new System.Drawing.Size(450, 320);
            pnlHolder.TabIndex = 1;
            pnlHolder.Visible = false;
            // 
            // lblIndex
            // 
            this.lblIndex.Location = new System.Drawing.Point(0, 216);
            this.lblIndex.Name = "lblIndex";
            this.lblIndex.Size = new System.Drawing.Size(120, 18);
            this.lblIndex.TabIndex = 9;
            this.lblIndex.Text = "lblIndex";
            // 
            // txtIndex
            // 
            this.txtIndex.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtIndex.Location = new System.Drawing.Point(128, 216);
            this.txtIndex.Name = "txtIndex";
            this.txtIndex.ReadOnly = true;
            this.txtIndex.Size = new System.Drawing.Size(320, 13);
            this.txtIndex.TabIndex = 8;
            this.txtIndex.TabStop = false;
            // 
            // lblDepartment
            // 
            this.lblDepartment.Location = new System.Drawing.Point(0, 192);
            this.lblDepartment.Name = "lblDepartment";
            this.lblDepartment.Size = new System.Drawing.Size(120, 18);
            this.lblDepartment.TabIndex = 7;
            this.lblDepartment.Text = "lblDepartment";
            // 
            // txtDepartment
            // 
            this.txtDepartment.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDepartment.Location = new System.Drawing.Point(128, 192);
            this.txtDepartment.Name = "txtDepartment";
            this.txtDepartment.ReadOnly = true;
            this.txtDepartment.Size = new System.Drawing.Size(320, 13);
            this.txtDepartment.TabIndex = 6;
            this.txtDepartment.TabStop = false;
            // 
            // lblNumberTemplate
            // 
            this.lblNumberTemplate.Location = new System.Drawing.Point(0, 168);
            this.lblNumberTemplate.Name = "lblNumberTemplate";
            this.lblNumberTemplate.Size = new System.Drawing.Size(120, 16);
            this.lblNumberTemplate.TabIndex = 5;
            this.lblNumberTemplate.Text = "lblNumberTemplate";
            // 
            // txtNumbertemplate
            // 
            this.txtNumbertemplate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtNumbertemplate.Location = new System.Drawing.Point(128, 168);
            this.txtNumbertemplate.Name = "txtNumbertemplate";
            this.txtNumbertemplate.ReadOnly = true;
            this.txtNumbertemplate.Size = new System.Drawing.Size(320, 13);
            this.txtNumbertemplate.TabIndex = 4;
            this.txtNumbertemplate.TabStop = false;
            // 
            // lblTypeSeparator
            // 
            this.lblTypeSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTypeSeparator.Enabled = false;
            this.lblTypeSeparator.Location = new System.Drawing.Point(0, 69);
            this.lblTypeSeparator.Name = "lblTypeSeparator";
            this.lblTypeSeparator.Size = new System.Drawing.Size(450, 2);
            this.lblTypeSeparator.TabIndex = 3;
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCreationDate.Location = new System.Drawing.Point(128, 120);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.ReadOnly = true;
            this.txtCreationDate.Size = new System.Drawing.Size(320, 13);
            this.txtCreationDate.TabIndex = 0;
            this.txtCreationDate.TabStop = false;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Location = new System.Drawing.Point(0, 120);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Size = new System.Drawing.Size(120, 18);
            this.lblCreationDate.TabIndex = 0;
            this.lblCreationDate.Text = "lblCreationDate";
            // 
            // lblBottomSeparator
            // 
            this.lblBottomSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblBottomSeparator.Enabled = false;
            this.lblBottomSeparator.Location = new System.Drawing.Point(0, 103);
            this.lblBottomSeparator.Name = "lblBottomSeparator";
            this.lblBottomSeparator.Size = new System.Drawing.Size(450, 2);
            this.lblBottomSeparator.TabIndex = 0;
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(0, 6);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(120, 18);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "lblName";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(128, 4);
            this.txtName.MaxLength = 128;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(320, 20);
            this.txtName.TabIndex = 2;
            // 
            // lblTopSeparator
            // 
            this.lblTopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTopSeparator.Enabled = false;
            this.lblTopSeparator.Location = new System.Drawing.Point(0, 35);
            this.lblTopSeparator.Name = "lblTopSeparator";
            this.lblTopSeparator.Size = new System.Drawing.Size(450, 2);
            this.lblTopSeparator.TabIndex = 0;
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(0, 46);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(120, 18);
            this.lblType.TabIndex = 0;
            this.lblType.Text = "lblType";
            // 
            // txtType
            // 
            this.txtType.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtType.Location = new System.Drawing.Point(128, 46);
            this.txtType.Name = "txtType";
            this.txtType.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(320, 13);
            this.txtType.TabIndex = 0;
            this.txtType.TabStop = false;
            // 
            // lblContainDocuments
            // 
            this.lblContainDocuments.Location = new System.Drawing.Point(0, 80);
            this.lblContainDocuments.Name = "lblContainDocuments";
            this.lblContainDocuments.Size = new System.Drawing.Size(120, 18);
            this.lblContainDocuments.TabIndex = 0;
            this.lblContainDocuments.Text = "lblContainDocuments";
            // 
            // txtContainsData
            // 
            this.txtContainsData.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtContainsData.Location = new System.Drawing.Point(128, 80);
            this.txtContainsData.Name = "txtContainsData";
            this.txtContainsData.ReadOnly = true;
            this.txtContainsData.Size = new System.Drawing.Size(320, 13);
            this.txtContainsData.TabIndex = 0;
            // 
            // lblCreated
            // 
            this.lblCreated.Location = new System.Drawing.Point(0, 144);
            this.lblCreated.Name = "lblCreated";
            this.lblCreated.Size = new System.Drawing.Size(120, 18);
            this.lblCreated.TabIndex = 0;
            this.lblCreated.Text = "lblCreated";
            // 
            // txtCreated
            // 
            this.txtCreated.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtCreated.Location = new System.Drawing.Point(128, 144);
            this.txtCreated.Name = "txtCreated";
            this.txtCreated.ReadOnly = true;
            this.txtCreated.Size = new System.Drawing.Size(320, 13);
            this.txtCreated.TabIndex = 0;
            this.txtCreated.TabStop = false;
            // 
            // JournalPropertiesGeneralTab
            // 
            this.Controls.Add(pnlHolder);
            this.Name = "JournalPropertiesGeneralTab";
            this.Size = new System.Drawing.Size(450, 320);
            this.Controls.SetChildIndex(pnlHolder, 0);
            pnlHolder.ResumeLayout(false);
            pnlHolder.PerformLayout();
            this.ResumeLayout(false);

        }

        private Label lblName;
        /// <summary>
        /// This is the only text box left editable, and it is capped at 128 characters.
        /// </summary>
        private TextBox txtName;
        private Label lblTopSeparator;
        private Label lblType;
        private TextBox txtType;
        private Label lblContainDocuments;
        private TextBox txtContainsData;
        private Label lblBottomSeparator;
        private Label lblCreationDate;
        private TextBox txtCreationDate;
        private Label lblCreated;
        private Label lblTypeSeparator;
        private Label lblNumberTemplate;
        private TextBox txtNumbertemplate;
        private Label lblDepartment;
        private TextBox txtDepartment;
        private Label lblIndex;
        private TextBox txtIndex;
        private TextBox txtCreated;

        protected override void DisplayData()
        {
            log.Debug( "Метод DisplayData, вход" );

            // If either interface is missing, the method returns early and base.DisplayData is
            // never called.
            if ( !( DisplayedObject is IBusinessObject ) ||
               !( DisplayedObject is IObjectList ) )
            {
                return;
            }

            IObjectList objectList = DisplayedObject as IObjectList;
            IAttributeCollection attrs = ( DisplayedObject as IBusinessObject ).Attributes;                

            txtName.Text = attrs.GetString( "Name" );

            txtType.Text = attrs.GetString( "JournalType" );               
            // The count comes from the list, not from an attribute, so a journal holding 3 items
            // shows "3".
            string numRows = objectList.Count.ToString();
            txtContainsData.Text = numRows;

            txtCreationDate.Text = attrs.GetString( "CreateDateTime" );
            txtCreated.Text = attrs.GetString( "Creator" );

            txtNumbertemplate.Text = attrs.GetString( "NumberTemplate" );
            txtDepartment.Text = attrs.GetString( "Department" );
            txtIndex.Text = attrs.GetString( "Index" );

            // The base runs only after every box has been filled.
            base.DisplayData();
            log.Debug( "Метод DisplayData, выход" );
        }
    }
}
