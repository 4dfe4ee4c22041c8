/*
 * Shows general, read-only data about a vocabulary entry: an icon and a heading with the entry's
 * display name, the creation and last-edit dates and users, a URL box and the numeric ID.
 * LoadMode, LoadSchema, DataControl and DisplayData override members of ProcessorView. The
 * attribute collection comes from outside through CollectionAttribute, and DisplayData fills the
 * fields from it only when it has been set. All the controls sit on pnlHolder, which starts
 * hidden.
 */
namespace TalbeVia.SmartControls
{
    using DevExpress.XtraEditors;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.GuiBase;
    using TalbeVia.Repository;
    using TalbeVia.SmartControls.Url;
    using log4net;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Клас описващ изглед показващ общите данни за елемент
    ///  от Vocabulary
    /// </summary>
    public class VocElemPropGeneralTab : ProcessorView
    {
        private ViewConstants.PropertiesObject objectType;        
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Attribute collection set from outside; while it is null, DisplayData fills no field and
        /// only calls the base.
        /// </summary>
        private IAttributeCollection data;

        private IContainer components;
        private PanelControl pnlHolder;
        private Label lblObjectType;
        private PictureBox imgType;
        private Label lblTopSeparator;
        private TextEdit txtChanged;
        private Label lblChanged;
        private TextEdit txtChangeDate;
        private Label lblChangeDate;
        private TextEdit txtCreationDate;
        private Label lblCreationDate;
        private Label lblBottomSeparator;
        private Label lblCreated;
        private TextEdit txtCreated;
        private TextEdit txtIdentifier;
        private Label lblIdentifier;
        private Label lblUrlSeparator;
        private UrlBox ubUrl;
        private Label lblUrl;
        private Label lblIdentifierSeparator;

        /// <summary>
        /// Задава типа на обекта, визуализиран от този изглед
        /// </summary>
        public ViewConstants.PropertiesObject TypeOfObject
        {
            set
            {
                this.objectType = value;
            }
        }

        /// <summary>
        /// Колекция от атрибути, задавани от екстернален източник.
        /// </summary>
        public IAttributeCollection CollectionAttribute
        {
            set
            {
                this.data = value;
            }
        }

        protected override string LoadMode
        {
            get { return "AllAttributes"; }
        }

        protected override LoadSchema LoadSchema
        {
            get
            {
                return new LoadSchema(GroupAttributes.DocumentPropertiesView);
            }
        }

        protected override Control DataControl
        {
            get { return this.pnlHolder; }
        }

        /// <summary>
        /// Инициализира екземпляр на VocElemPropGeneralTab
        /// </summary>
        public VocElemPropGeneralTab()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Дава команда за визуализация на данни на базата на колекцията от атрибути.
        /// </summary>
        protected override void DisplayData()
        {
            // For anything that is not an IBusinessObject, it returns without filling fields and
            // without calling the base.
            if (!(this.DisplayedObject is IBusinessObject))
                return;

            // The "as" cast gives null for other types; the VocabularyEntry check below then
            // fails, and objectName stays empty.
            IDocumentViewDocument businessObject = this.DisplayedObject as IDocumentViewDocument;

            if (this.data == null)
            {
                base.DisplayData();
                return;
            }

            string objectName = "";

            // Only for a VocabularyEntry are the heading text and the 32x32 icon replaced. For
            // other objects the label keeps its earlier text, and the next line appends to it.
            if (businessObject is VocabularyEntry)
            {
                this.lblObjectType.Text = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "VocabularyElement");
                this.imgType.Image = TalbeViaResourceManager.Instance.GetImage("FormsGroup", "icon_vocabulary", new Size(32, 32));

                objectName = (businessObject as VocabularyEntry).GetDisplayName();
            }

            // Appends the name in quotes; for an entry named Term the heading becomes the
            // localized type text followed by "Term" in quotes. With no entry, two bare quotes are
            // appended.
            this.lblObjectType.Text += "\"" + objectName + "\"";
            this.txtCreationDate.Text = this.data.GetShortDateTimeString("CreateDateTime");
            this.txtCreated.Text = this.data.GetString("Creator");
            this.txtChangeDate.Text = this.data.GetShortDateTimeString("LastEditDateTime");
            this.txtChanged.Text = this.data.GetString("LastEditor");
            // vocEntry is null when the object is not a VocabularyEntry, and it is passed to the
            // URL box as it is.
            VocabularyEntry vocEntry = businessObject as VocabularyEntry;
            this.ubUrl.InitializeByBusinessObject(vocEntry);
            txtIdentifier.Text = data.GetLong("ID").ToString();   
            // The base is called only after every field has been filled.
            base.DisplayData();
        }

        /// <summary>
        /// Освобождава използваните ресурси.
        /// </summary>
        /// <param name="disposing">Вярно, ако управлявани ресурси трябва да бъдат освободени.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }        

        /// <summary>
        /// Designer layout. Captions sit in a column at x 6 and values at x 134. The values are
        /// borderless, read-only TextEdits without tab stops, anchored left and right so they
        /// stretch with the width. The 2-pixel Fixed3D labels serve as separator lines.
        /// SetChildIndex brings pnlHolder in front of the inherited lblNoElements.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHolder = new PanelControl();
            this.ubUrl = new UrlBox();
            this.lblUrl = new Label();
            this.lblIdentifierSeparator = new Label();
            this.txtIdentifier = new TextEdit();
            this.lblIdentifier = new Label();
            this.lblUrlSeparator = new Label();
            this.txtChanged = new TextEdit();
            this.lblChanged = new Label();
            this.txtChangeDate = new TextEdit();
            this.lblChangeDate = new Label();
            this.txtCreationDate = new TextEdit();
            this.lblCreationDate = new Label();
            this.lblBottomSeparator = new Label();
            this.lblCreated = new Label();
            this.txtCreated = new TextEdit();
            this.lblObjectType = new Label();
            this.imgType = new PictureBox();
            this.lblTopSeparator = new Label();
            ((ISupportInitialize)(this.pnlHolder)).BeginInit();
            this.pnlHolder.SuspendLayout();
            ((ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtChanged.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtChangeDate.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtCreationDate.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtCreated.Properties)).BeginInit();
            ((ISupportInitialize)(this.imgType)).BeginInit();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new Size(419, 533);
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.ubUrl);
            this.pnlHolder.Controls.Add(this.lblUrl);
            this.pnlHolder.Controls.Add(this.lblIdentifierSeparator);
            this.pnlHolder.Controls.Add(this.txtIdentifier);
            this.pnlHolder.Controls.Add(this.lblIdentifier);
            this.pnlHolder.Controls.Add(this.lblUrlSeparator);
            this.pnlHolder.Controls.Add(this.txtChanged);
            this.pnlHolder.Controls.Add(this.lblChanged);
            this.pnlHolder.Controls.Add(this.txtChangeDate);
            this.pnlHolder.Controls.Add(this.lblChangeDate);
            this.pnlHolder.Controls.Add(this.txtCreationDate);
            this.pnlHolder.Controls.Add(this.lblCreationDate);
            this.pnlHolder.Controls.Add(this.lblBottomSeparator);
            this.pnlHolder.Controls.Add(this.lblCreated);
            this.pnlHolder.Controls.Add(this.txtCreated);
            this.pnlHolder.Controls.Add(this.lblObjectType);
            this.pnlHolder.Controls.Add(this.imgType);
            this.pnlHolder.Controls.Add(this.lblTopSeparator);
            this.pnlHolder.Dock = DockStyle.Fill;
            this.pnlHolder.Location = new Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new Size(419, 533);
            this.pnlHolder.TabIndex = 2;
            this.pnlHolder.Visible = false;
            // 
            // ubUrl
            // 
            this.ubUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ubUrl.Location = new Point(134, 164);
            this.ubUrl.Name = "ubUrl";
            this.ubUrl.Size = new Size(279, 18);
            this.ubUrl.TabIndex = 34;
            // 
            // lblUrl
            // 
            this.lblUrl.Location = new Point(6, 167);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new Size(120, 13);
            this.lblUrl.TabIndex = 40;
            this.lblUrl.Text = "lblUrl";
            // 
            // lblIdentifierSeparator
            // 
            this.lblIdentifierSeparator.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblIdentifierSeparator.BorderStyle = BorderStyle.Fixed3D;
            this.lblIdentifierSeparator.Enabled = false;
            this.lblIdentifierSeparator.Location = new Point(6, 189);
            this.lblIdentifierSeparator.Name = "lblIdentifierSeparator";
            this.lblIdentifierSeparator.Size = new Size(406, 2);
            this.lblIdentifierSeparator.TabIndex = 42;
            // 
            // txtIdentifier
            // 
            this.txtIdentifier.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtIdentifier.Location = new Point(134, 196);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdentifier.Properties.ReadOnly = true;
            this.txtIdentifier.Size = new Size(279, 18);
            this.txtIdentifier.TabIndex = 35;
            this.txtIdentifier.TabStop = false;
            // 
            // lblIdentifier
            // 
            this.lblIdentifier.Location = new Point(6, 196);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new Size(120, 13);
            this.lblIdentifier.TabIndex = 41;
            this.lblIdentifier.Text = "lblIdentifier";
            // 
            // lblUrlSeparator
            // 
            this.lblUrlSeparator.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblUrlSeparator.BorderStyle = BorderStyle.Fixed3D;
            this.lblUrlSeparator.Enabled = false;
            this.lblUrlSeparator.Location = new Point(7, 157);
            this.lblUrlSeparator.Name = "lblUrlSeparator";
            this.lblUrlSeparator.Size = new Size(406, 2);
            this.lblUrlSeparator.TabIndex = 39;
            // 
            // txtChanged
            // 
            this.txtChanged.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtChanged.Location = new Point(134, 132);
            this.txtChanged.Name = "txtChanged";
            this.txtChanged.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChanged.Properties.ReadOnly = true;
            this.txtChanged.Size = new Size(279, 18);
            this.txtChanged.TabIndex = 33;
            this.txtChanged.TabStop = false;
            // 
            // lblChanged
            // 
            this.lblChanged.Location = new Point(6, 135);
            this.lblChanged.Name = "lblChanged";
            this.lblChanged.Size = new Size(120, 13);
            this.lblChanged.TabIndex = 39;
            this.lblChanged.Text = "lblChanged";
            // 
            // txtChangeDate
            // 
            this.txtChangeDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtChangeDate.Location = new Point(134, 107);
            this.txtChangeDate.Name = "txtChangeDate";
            this.txtChangeDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtChangeDate.Properties.ReadOnly = true;
            this.txtChangeDate.Size = new Size(279, 18);
            this.txtChangeDate.TabIndex = 32;
            this.txtChangeDate.TabStop = false;
            // 
            // lblChangeDate
            // 
            this.lblChangeDate.Location = new Point(6, 110);
            this.lblChangeDate.Name = "lblChangeDate";
            this.lblChangeDate.Size = new Size(120, 13);
            this.lblChangeDate.TabIndex = 38;
            this.lblChangeDate.Text = "lblChangeDate";
            // 
            // txtCreationDate
            // 
            this.txtCreationDate.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCreationDate.Location = new Point(134, 50);
            this.txtCreationDate.Name = "txtCreationDate";
            this.txtCreationDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreationDate.Properties.ReadOnly = true;
            this.txtCreationDate.Size = new Size(279, 18);
            this.txtCreationDate.TabIndex = 30;
            this.txtCreationDate.TabStop = false;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Location = new Point(6, 53);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Size = new Size(120, 13);
            this.lblCreationDate.TabIndex = 36;
            this.lblCreationDate.Text = "lblCreationDate";
            // 
            // lblBottomSeparator
            // 
            this.lblBottomSeparator.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblBottomSeparator.BorderStyle = BorderStyle.Fixed3D;
            this.lblBottomSeparator.Enabled = false;
            this.lblBottomSeparator.Location = new Point(7, 100);
            this.lblBottomSeparator.Name = "lblBottomSeparator";
            this.lblBottomSeparator.Size = new Size(406, 2);
            this.lblBottomSeparator.TabIndex = 36;
            // 
            // lblCreated
            // 
            this.lblCreated.Location = new Point(6, 78);
            this.lblCreated.Name = "lblCreated";
            this.lblCreated.Size = new Size(120, 13);
            this.lblCreated.TabIndex = 37;
            this.lblCreated.Text = "lblCreated";
            // 
            // txtCreated
            // 
            this.txtCreated.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtCreated.Location = new Point(134, 75);
            this.txtCreated.Name = "txtCreated";
            this.txtCreated.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreated.Properties.ReadOnly = true;
            this.txtCreated.Size = new Size(279, 18);
            this.txtCreated.TabIndex = 31;
            this.txtCreated.TabStop = false;
            // 
            // lblObjectType
            // 
            this.lblObjectType.AutoSize = true;
            this.lblObjectType.Location = new Point(44, 16);
            this.lblObjectType.Name = "lblObjectType";
            this.lblObjectType.Size = new Size(73, 13);
            this.lblObjectType.TabIndex = 13;
            this.lblObjectType.Text = "lblObjectType";
            // 
            // imgType
            // 
            this.imgType.Location = new Point(6, 6);
            this.imgType.Name = "imgType";
            this.imgType.Size = new Size(32, 32);
            this.imgType.TabIndex = 20;
            this.imgType.TabStop = false;
            // 
            // lblTopSeparator
            // 
            this.lblTopSeparator.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblTopSeparator.BorderStyle = BorderStyle.Fixed3D;
            this.lblTopSeparator.Enabled = false;
            this.lblTopSeparator.Location = new Point(6, 43);
            this.lblTopSeparator.Name = "lblTopSeparator";
            this.lblTopSeparator.Size = new Size(407, 2);
            this.lblTopSeparator.TabIndex = 15;
            // 
            // VocElemPropGeneralTab
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlHolder);
            this.Name = "VocElemPropGeneralTab";
            this.Size = new Size(419, 533);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            ((ISupportInitialize)(this.pnlHolder)).EndInit();
            this.pnlHolder.ResumeLayout(false);
            this.pnlHolder.PerformLayout();
            ((ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
            ((ISupportInitialize)(this.txtChanged.Properties)).EndInit();
            ((ISupportInitialize)(this.txtChangeDate.Properties)).EndInit();
            ((ISupportInitialize)(this.txtCreationDate.Properties)).EndInit();
            ((ISupportInitialize)(this.txtCreated.Properties)).EndInit();
            ((ISupportInitialize)(this.imgType)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
