/*
 * Shows fixed text inside an attribute view by wrapping one DevExpress LabelControl that fills the
 * whole control. Text, fore color, font, tab stop and HTML mode are all forwarded to that inner
 * label, so the label's text serves both as the designer-edited text (TextLD) and as the bound
 * attribute value (Value). The control always reports itself as read-only and ignores edit-mode
 * changes. It accepts only IAttribute members of Date, String or Complex type. The constructor
 * runs InitializeComponent first, because most forwarding properties dereference the inner label
 * without a null check.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Utils;

using DevExpress.XtraEditors;


namespace TalbeVia.VisualControls
{
    [TalbeViaVisualControl("StaticText")]
    [TalbeViaCategory("Простые элементы")]
    [TalbeViaDisplayName("Статическое текстовое поле")]
    [TalbeViaDescription("Элемент для отображения статического текста")]
    [TypeConverterAttribute(typeof(ControlConverter))]
    [System.ComponentModel.PropertyTab(typeof(System.Windows.Forms.Design.EventsTab), System.ComponentModel.PropertyTabScope.Component)]
    public class TalbeViaStaticLabel : TalbeViaBaseAttributeView, GuiBase.Interfaces.IDataBindableControl
    {
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.LabelControl lblStaticText;

        public TalbeViaStaticLabel()
        {
            InitializeComponent();
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblStaticText = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // lblStaticText
            // 
            this.lblStaticText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStaticText.Location = new System.Drawing.Point(0, 0);
            this.lblStaticText.Name = "lblStaticText";
            this.lblStaticText.Size = new System.Drawing.Size(63, 13);
            this.lblStaticText.TabIndex = 0;
            this.lblStaticText.Text = "labelControl1";
            // 
            // TalbeViaStaticLabel
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.lblStaticText);
            this.Name = "TalbeViaStaticLabel";
            this.Size = new System.Drawing.Size(192, 24);
            ResumeLayout(false);
            PerformLayout();
            this.TabStop = false;

        }
        #endregion

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Re-declares the base property only to attach editor parameters (Attribute type, Date and
        /// String data types); get and set pass straight through to the base.
        /// </summary>
        [AttributeEditorParameters(new Type[] { typeof(TalbeVia.Repository.Attribute) }, new TalbeVia.Repository.DataTypes[] { TalbeVia.Repository.DataTypes.Date, TalbeVia.Repository.DataTypes.String })]
        public override IDataMember Attribute
        {
            get
            {
                return base.Attribute;
            }
            set
            {
                base.Attribute = value;
            }
        }

        /// <summary>
        /// Управляющий объект
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            get
            {
                // Always hands back the current factory's AttributeViewController; the empty
                // setter drops any assigned value, so designer or code assignments have no effect.
                return ControllerFactory.Current.AttributeViewController;
            }
            set
            {
               
            }
        }
        public override AttributeValue Value
        {
            get
            {
                // Null or empty label text becomes an AttributeValue holding null, e.g. "" gives
                // new AttributeValue(null) while "abc" gives AttributeValue("abc").
                return new AttributeValue(string.IsNullOrEmpty(lblStaticText.Text) ? null : lblStaticText.Text);
            }
            set
            {
                // Writes the value's string form into the label; a null value would fail on
                // ToString.
                lblStaticText.Text = value.ToString();
            }
        }
        [ReadOnly(true)]
        public override bool ReadOnly
        {
            get
            {
                // Fixed at true and the setter ignores input, since static text has nothing to
                // edit.
                return true;
            }
            set
            {
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Текст")]
        public string TextLD
        {
            get
            {
                return this.lblStaticText.Text;
            }
            set
            {
                this.lblStaticText.Text = value;
            }
        }

        public override Color ForeColor
        {
            get
            {
                // Each read copies the base color onto the label, so the label catches up even
                // when the base color changed without going through this setter.
                lblStaticText.ForeColor = base.ForeColor;
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                lblStaticText.ForeColor = value;
            }
        }

        public bool AllowHtmlString
        {
            get
            {
                return lblStaticText.AllowHtmlString;
            }
            set
            {
                lblStaticText.AllowHtmlString = value;
            }
        }
        
        public override Font Font
        {
            get
            {
                // When the inner label does not exist yet, only the base font is returned and
                // nothing is copied.
                if (lblStaticText != null)
                {
                    lblStaticText.Font = base.Font;
                }
                return base.Font;
            }
            set
            {
                base.Font = value;
                lblStaticText.Font = value;
            }
        }
        [DefaultValue(false)]
        public new bool TabStop
        {
            get
            {
                // Hides the base TabStop with new; the getter reads the label's flag, while the
                // setter writes both. Because InitializeComponent assigns this.TabStop, that call
                // also resolves here and clears both.
                return lblStaticText.TabStop;
            }
            set
            {
                lblStaticText.TabStop = value;
                base.TabStop = value;
            }
        }

        protected override bool CanDisplayAttribute(IDataMember attr)
        {
            IAttribute sAttr = attr as IAttribute;
            if (sAttr == null)
                return false;
            // Rejects anything that is not an IAttribute, then admits only Date, String and
            // Complex types.
            return sAttr.Type == DataTypes.Date ||
                sAttr.Type == DataTypes.String ||
                sAttr.Type == DataTypes.Complex;
        }

        /// <summary>
        /// Left empty: a static label looks the same in edit and view mode.
        /// </summary>
        protected override void ChangeEditMode(bool edit)
        {
        }

        /// <summary>
        /// Defaults to true; this class only stores the flag behind BoundToData and never reads it
        /// itself.
        /// </summary>
        bool boundToData = true;
        /// <summary>
        /// Управление привязкой к данным
        /// </summary>
        [Description("Привязан ли элемент к данным")]
        [Category("Основные свойства")]
        [DefaultValue(true)]
        public bool BoundToData
        {
            get { return boundToData; }
            set { boundToData = value; }
        }
    }
}
