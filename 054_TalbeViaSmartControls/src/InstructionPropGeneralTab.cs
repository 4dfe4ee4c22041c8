/*
 * Shows the read-only general properties of an instruction or instruction folder on a panel of
 * borderless text boxes. The caller fills the write-only properties, chiefly the attribute
 * collections, before the base class asks this tab to display. DisplayData then copies named
 * attributes from the main collection into the boxes, takes the execution date from the second
 * collection for tasks with a related object, and finishes with the base display. LoadMode,
 * LoadSchema and DataControl are overrides that the ProcessorView base consults.
 */
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Common.Interfaces;
using TalbeVia.CommonConstants;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.FilteringData;
using TalbeVia.SmartControls.Url;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;
using TalbeVia.BusinessObjects;

namespace TalbeVia.SmartControls
{
    ///<summary>
    ///Единица (основное свойствиво) для поручения/резолюции
    ///</summary>
    public class InstructionPropGeneralTab : ProcessorView
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found by reflection so the line
        /// names no type.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        ///<summary>
        ///В данный момент отображается новый объект или
        ///объект существующий?
        ///</summary>
        private ViewConstants.PropertiesObject objectType;

        ///<summary>
        ///Тип объекта - устанавливается снаружи
        ///</summary>
        public ViewConstants.PropertiesObject TypeOfObject
        {
            set { objectType = value; }
        }

        ///<summary>
        ///Установили снаружи
        ///</summary>
        private IAttributeCollection data;
        /// <summary>
        /// DisplayData reads this as the main source of field values; when it is null, only the
        /// base display runs.
        /// </summary>
        public IAttributeCollection CollectionAttribute { set { data = value; } }

        /// <summary>
        /// Установили снаружи
        /// </summary>
        private IAttributeCollection reportData;
        /// <summary>
        /// Read only for tasks that have a related object, where the execution date comes from here
        /// instead of from the main collection.
        /// </summary>
        public IAttributeCollection ReportCollectionAttribute { set { reportData = value; } }

        private DevExpress.XtraEditors.TextEdit txtChangeDate;
        private System.Windows.Forms.Label lblReadDate;
        private DevExpress.XtraEditors.TextEdit txtCreationDate;
        private System.Windows.Forms.Label lblCreationDate;
        private System.Windows.Forms.Label lblBottomSeparator;
        private System.Windows.Forms.Label lblCreator;
        private DevExpress.XtraEditors.TextEdit txtCreated;
        private System.Windows.Forms.Panel pnlHolder;
        private System.Windows.Forms.Label lblDisposition;
        private DevExpress.XtraEditors.TextEdit txtDisposition;
        private System.Windows.Forms.Label lblType;
        private DevExpress.XtraEditors.TextEdit txtType;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblState;
        private DevExpress.XtraEditors.TextEdit txtState;
        private System.Windows.Forms.Label lblSender;
        private DevExpress.XtraEditors.TextEdit txtSender;
        private DevExpress.XtraEditors.TextEdit txtExecDate;
        private System.Windows.Forms.Label lblExecDate;
        private DevExpress.XtraEditors.TextEdit txtIdentifier;
        private System.Windows.Forms.Label lblIdentifier;
        private System.Windows.Forms.Label lblIdantifierSeparator;
        private UrlBox ubUrl;
        private System.Windows.Forms.Label lblUrl;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Fixed load mode string returned to the base class, so this tab always requests all
        /// attributes.
        /// </summary>
        protected override string LoadMode
        {
            get 
            {
                log.Debug("Свойство LoadMode, get");
                return "AllAttributes";
            }
        }

        /// <summary>
        /// Folders of the Common class load only their subfolders, creation date and creator, with
        /// children included. Any other object gets a default schema.
        /// </summary>
        protected override LoadSchema LoadSchema
        {
            get
            {
                if (InstructionFolder.IsFolderOfClass(DisplayedObject, InstructionConstants.FolderClass.Common))
                {
                    return new LoadSchema("INSTRUCTIONFOLDER", ServerTypes.GroupAttributes.SelectedAttributesAndChildren, new[] { "SUBFOLDERS", "CreateDateTime", "Creator" }, null, null, null);
                }
                return new LoadSchema();
            }
        }

        /// <summary>
        /// The panel holding every field control is returned to the base as this tab's data area.
        /// </summary>
        protected override Control DataControl
        {
            get { return pnlHolder; }
        }
        


        ///<summary>
        ///Конструктор
        ///</summary>
        public InstructionPropGeneralTab()
        {
            log.Debug("Конструктор, вход");
            InitializeComponent();
            // With a null object, DisplayData's business-object check fails, so the fields stay
            // untouched until an object is assigned.
            DisplayedObject = null;
            log.Debug("Конструктор, выход");
        }
        ///<summary>
        ///<param name="disposing"></param>
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            // The component container is released only on explicit disposal; base disposal runs in
            // both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        ///<summary>
        ///Отображение данных
        ///</summary>
        protected override void DisplayData()
        {
            log.Debug("Метод DisplayData, вход");
            // Anything that is not a business object, null included, shows nothing, and the base
            // DisplayData is not called on this path.
            if (!(DisplayedObject is IBusinessObject))
            {
                return;
            }
            // Without an attribute collection the text boxes keep their previous text, and only
            // the base display runs.
            if (data == null)
            {
                base.DisplayData();
                return;
            }

            //Тип
            txtType.Text = data.GetString("InstructionTypeName");
            //Распоряжение
            txtDisposition.Text = data.GetString("Kind");
            //Состояние
            txtState.Text = data.GetString("StateName");
            //Отправитель
            txtSender.Text = data.GetString("InitiatorName");
            //Дата создания
            txtCreationDate.Text = data.GetString("CreateDateTime");
            //Автор
            txtCreated.Text = data.GetString("Creator");
            //Дата ознакомления
            txtChangeDate.Text = data.GetString("ReadDate");
            //Контроль исполнения
            txtExecDate.Visible = lblExecDate.Visible = data.GetString("UseControl") == "+";

            //ИД
            var id = data.GetLong("ID");
            // IDs of 0 or below are not shown, and the identifier box is not cleared in that case.
            if(id>0)
            {
                txtIdentifier.Text = id.ToString();
            }

            // Null when the object is not an Instruction, for example an instruction folder.
            var instruction = DisplayedObject as Instruction;

            //Дата исполнения
            if (instruction != null && instruction.IsTask && instruction.RelationObject != null)
            {
                // A task with a related object reads its execution date from reportData.
                txtExecDate.Text = reportData.GetString("ExecutionDate");
            }
            else
            {
                // Folders, and instructions that are not tasks or have no related object, read the
                // date from the main collection.
                txtExecDate.Text = data.GetString("ExecutionDate");
            }

            //URL
            ubUrl.InitializeByBusinessObject((IBusinessObject)DisplayedObject);
            
            // The base display runs last, after all fields are filled.
            base.DisplayData();
            log.Debug("Метод DisplayData, выход");
        }

        /// <summary>
        /// Designer layout: labels sit at x 6 and read-only value boxes at x 137–138, with 2-pixel
        /// 3D labels as separator lines. Everything is placed inside pnlHolder, which docks to fill
        /// the tab and starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtChangeDate = new DevExpress.XtraEditors.TextEdit();
            this.lblReadDate = new System.Windows.Forms.Label();
            this.txtCreationDate = new DevExpress.XtraEditors.TextEdit();
            this.lblCreationDate = new System.Windows.Forms.Label();
            this.lblBottomSeparator = new System.Windows.Forms.Label();
            this.lblCreator = new System.Windows.Forms.Label();
            this.txtCreated = new DevExpress.XtraEditors.TextEdit();
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.ubUrl = new UrlBox();
            this.lblUrl = new System.Windows.Forms.Label();
            this.txtIdentifier = new DevExpress.XtraEditors.TextEdit();
            this.lblIdentifier = new System.Windows.Forms.Label();
            this.lblIdantifierSeparator = new System.Windows.Forms.Label();
            this.txtExecDate = new DevExpress.XtraEditors.TextEdit();
            this.lblExecDate = new System.Windows.Forms.Label();
            this.lblSender = new System.Windows.Forms.Label();
            this.txtSender = new DevExpress.XtraEditors.TextEdit();
            this.lblState = new System.Windows.Forms.Label();
            this.txtState = new DevExpress.XtraEditors.TextEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblDisposition = new System.Windows.Forms.Label();
            this.txtDisposition = new DevExpress.XtraEditors.TextEdit();
            this.lblType = new System.Windows.Forms.Label();
            this.txtType = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).BeginInit();
            this.pnlHolder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtExecDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSender.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtState.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDisposition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(512, 335);
            // 
            // txtChangeDate
            // 
            this.txtChangeDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtChangeDate.Location = new System.Drawing.Point(138, 172);
            this.txtChangeDate.Name = "txtChangeDate";
            this.txtChangeDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChangeDate.Properties.ReadOnly = true;
            this.txtChangeDate.Size = new System.Drawing.Size(360, 18);
            this.txtChangeDate.TabIndex = 20;
            this.txtChangeDate.TabStop = false;
            // 
            // lblReadDate
            // 
            this.lblReadDate.Location = new System.Drawing.Point(6, 172);
            this.lblReadDate.Name = "lblReadDate";
            this.lblReadDate.Size = new System.Drawing.Size(110, 18);
            this.lblReadDate.TabIndex = 19;
            this.lblReadDate.Text = "lblReadDate";
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreationDate.Location = new System.Drawing.Point(138, 117);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreationDate.Properties.ReadOnly = true;
            this.txtCreationDate.Size = new System.Drawing.Size(360, 18);
            this.txtCreationDate.TabIndex = 18;
            this.txtCreationDate.TabStop = false;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Location = new System.Drawing.Point(6, 117);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Size = new System.Drawing.Size(110, 18);
            this.lblCreationDate.TabIndex = 17;
            this.lblCreationDate.Text = "lblCreationDate";
            // 
            // lblBottomSeparator
            // 
            this.lblBottomSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBottomSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblBottomSeparator.Enabled = false;
            this.lblBottomSeparator.Location = new System.Drawing.Point(7, 139);
            this.lblBottomSeparator.Name = "lblBottomSeparator";
            this.lblBottomSeparator.Size = new System.Drawing.Size(490, 2);
            this.lblBottomSeparator.TabIndex = 15;
            // 
            // lblCreator
            // 
            this.lblCreator.Location = new System.Drawing.Point(6, 146);
            this.lblCreator.Name = "lblCreator";
            this.lblCreator.Size = new System.Drawing.Size(110, 18);
            this.lblCreator.TabIndex = 16;
            this.lblCreator.Text = "lblCreator";
            // 
            // txtCreated
            // 
            this.txtCreated.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreated.Location = new System.Drawing.Point(138, 146);
            this.txtCreated.Name = "txtCreated";
            this.txtCreated.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreated.Properties.ReadOnly = true;
            this.txtCreated.Size = new System.Drawing.Size(360, 18);
            this.txtCreated.TabIndex = 14;
            this.txtCreated.TabStop = false;
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.ubUrl);
            this.pnlHolder.Controls.Add(this.lblUrl);
            this.pnlHolder.Controls.Add(this.txtIdentifier);
            this.pnlHolder.Controls.Add(this.lblIdentifier);
            this.pnlHolder.Controls.Add(this.lblIdantifierSeparator);
            this.pnlHolder.Controls.Add(this.txtExecDate);
            this.pnlHolder.Controls.Add(this.lblExecDate);
            this.pnlHolder.Controls.Add(this.lblSender);
            this.pnlHolder.Controls.Add(this.txtSender);
            this.pnlHolder.Controls.Add(this.lblState);
            this.pnlHolder.Controls.Add(this.txtState);
            this.pnlHolder.Controls.Add(this.label2);
            this.pnlHolder.Controls.Add(this.label1);
            this.pnlHolder.Controls.Add(this.lblDisposition);
            this.pnlHolder.Controls.Add(this.txtDisposition);
            this.pnlHolder.Controls.Add(this.lblType);
            this.pnlHolder.Controls.Add(this.txtType);
            this.pnlHolder.Controls.Add(this.txtChangeDate);
            this.pnlHolder.Controls.Add(this.lblReadDate);
            this.pnlHolder.Controls.Add(this.txtCreationDate);
            this.pnlHolder.Controls.Add(this.lblCreationDate);
            this.pnlHolder.Controls.Add(this.lblBottomSeparator);
            this.pnlHolder.Controls.Add(this.lblCreator);
            this.pnlHolder.Controls.Add(this.txtCreated);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(512, 335);
            this.pnlHolder.TabIndex = 1;
            this.pnlHolder.Visible = false;
            // 
            // ubUrl
            // 
            this.ubUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.ubUrl.Location = new System.Drawing.Point(137, 231);
            this.ubUrl.Name = "ubUrl";
            this.ubUrl.Size = new System.Drawing.Size(360, 18);
            this.ubUrl.TabIndex = 35;
            this.ubUrl.TabStop = false;
            // 
            // lblUrl
            // 
            this.lblUrl.Location = new System.Drawing.Point(6, 231);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(110, 18);
            this.lblUrl.TabIndex = 34;
            this.lblUrl.Text = "lblUrl";
            // 
            // txtIdentifier
            // 
            this.txtIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIdentifier.Location = new System.Drawing.Point(137, 261);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdentifier.Properties.ReadOnly = true;
            this.txtIdentifier.Size = new System.Drawing.Size(360, 18);
            this.txtIdentifier.TabIndex = 37;
            this.txtIdentifier.TabStop = false;
            // 
            // lblIdentifier
            // 
            this.lblIdentifier.Location = new System.Drawing.Point(6, 261);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new System.Drawing.Size(110, 18);
            this.lblIdentifier.TabIndex = 36;
            this.lblIdentifier.Text = "lblIdentifier";
            // 
            // lblIdantifierSeparator
            // 
            this.lblIdantifierSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblIdantifierSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIdantifierSeparator.Enabled = false;
            this.lblIdantifierSeparator.Location = new System.Drawing.Point(7, 224);
            this.lblIdantifierSeparator.Name = "lblIdantifierSeparator";
            this.lblIdantifierSeparator.Size = new System.Drawing.Size(490, 2);
            this.lblIdantifierSeparator.TabIndex = 33;
            // 
            // txtExecDate
            // 
            this.txtExecDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtExecDate.Location = new System.Drawing.Point(138, 202);
            this.txtExecDate.Name = "txtExecDate";
            this.txtExecDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtExecDate.Properties.ReadOnly = true;
            this.txtExecDate.Size = new System.Drawing.Size(360, 18);
            this.txtExecDate.TabIndex = 32;
            this.txtExecDate.TabStop = false;
            // 
            // lblExecDate
            // 
            this.lblExecDate.Location = new System.Drawing.Point(6, 202);
            this.lblExecDate.Name = "lblExecDate";
            this.lblExecDate.Size = new System.Drawing.Size(110, 18);
            this.lblExecDate.TabIndex = 31;
            this.lblExecDate.Text = "lblExecDate";
            // 
            // lblSender
            // 
            this.lblSender.Location = new System.Drawing.Point(6, 92);
            this.lblSender.Name = "lblSender";
            this.lblSender.Size = new System.Drawing.Size(110, 18);
            this.lblSender.TabIndex = 30;
            this.lblSender.Text = "lblSender";
            // 
            // txtSender
            // 
            this.txtSender.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSender.Location = new System.Drawing.Point(138, 92);
            this.txtSender.Name = "txtSender";
            this.txtSender.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtSender.Properties.ReadOnly = true;
            this.txtSender.Size = new System.Drawing.Size(360, 18);
            this.txtSender.TabIndex = 29;
            this.txtSender.TabStop = false;
            // 
            // lblState
            // 
            this.lblState.Location = new System.Drawing.Point(6, 61);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(110, 18);
            this.lblState.TabIndex = 28;
            this.lblState.Text = "lblState";
            // 
            // txtState
            // 
            this.txtState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtState.Location = new System.Drawing.Point(138, 61);
            this.txtState.Name = "txtState";
            this.txtState.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtState.Properties.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(360, 18);
            this.txtState.TabIndex = 27;
            this.txtState.TabStop = false;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(7, 84);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(490, 2);
            this.label2.TabIndex = 26;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Enabled = false;
            this.label1.Location = new System.Drawing.Point(7, 54);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(490, 2);
            this.label1.TabIndex = 25;
            // 
            // lblDisposition
            // 
            this.lblDisposition.Location = new System.Drawing.Point(6, 32);
            this.lblDisposition.Name = "lblDisposition";
            this.lblDisposition.Size = new System.Drawing.Size(110, 18);
            this.lblDisposition.TabIndex = 24;
            this.lblDisposition.Text = "lblDisposition";
            // 
            // txtDisposition
            // 
            this.txtDisposition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDisposition.Location = new System.Drawing.Point(138, 32);
            this.txtDisposition.Name = "txtDisposition";
            this.txtDisposition.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtDisposition.Properties.ReadOnly = true;
            this.txtDisposition.Size = new System.Drawing.Size(360, 18);
            this.txtDisposition.TabIndex = 23;
            this.txtDisposition.TabStop = false;
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(6, 5);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(110, 18);
            this.lblType.TabIndex = 22;
            this.lblType.Text = "lblType";
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.Location = new System.Drawing.Point(138, 5);
            this.txtType.Name = "txtType";
            this.txtType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtType.Properties.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(360, 18);
            this.txtType.TabIndex = 21;
            this.txtType.TabStop = false;
            // 
            // InstructionPropGeneralTab
            // 
            this.Controls.Add(this.pnlHolder);
            this.Name = "InstructionPropGeneralTab";
            this.Size = new System.Drawing.Size(512, 335);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((System.ComponentModel.ISupportInitialize)(this.txtChangeDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreationDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreated.Properties)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtExecDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtSender.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtState.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDisposition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
