/*
 * Provides a checkbox control that stores its state in a string or integer attribute through two
 * configurable values. Assigning an attribute resets those values to type defaults: "1"/"0" for
 * integers and "+"/"-" for strings. Value converts between the tick state and the stored text. The
 * nested CheckedConverter validates designer edits of the two values, requiring them to be
 * non-empty, parsable as int for integer attributes, and different from each other. The empty and
 * same-value checks apply only once the control sits on a parent card. The inner CheckEdit's
 * CheckedChanged is re-raised as this control's event.
 */
using System;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.AttributeControlTypes.Base;
using TalbeVia.VisualControls.Utils;
using DevExpress.XtraEditors;

using DataTypes = TalbeVia.Repository.DataTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.VisualControls
{
    [TypeConverter(typeof(ControlConverter))]
    [TalbeViaDisplayName("Флажок")]
    [TalbeViaDescription("Элемент для редактирования логических реквизитов")]
    [TalbeViaVisualControl("CheckBox")]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    [TalbeViaCategory("Редактирование атрибутов")]
    public class TalbeViaCheckBox : TalbeViaBaseAttributeView
    {
        private CheckEdit checkBox;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Never stored as null through the property setters: a null assignment is replaced by the
        /// default for the attribute's type.
        /// </summary>
        private string _checkedValue;
        private string _unCheckedValue;
        private const string DefaultIntegerChecked = "1";
        private const string DefaultIntegerUnChecked = "0";
        private const string DefaultStringChecked = "+";
        private const string DefaultStringUnChecked = "-";

        public event EventHandler CheckedChanged;


        public TalbeViaCheckBox()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows.Forms designer

        private void InitializeComponent()
        {
            this.checkBox = new CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.checkBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkBox
            // 
            this.checkBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkBox.Location = new System.Drawing.Point(0, 0);
            this.checkBox.Name = "checkBox";
            this.checkBox.Properties.Caption = "";
            this.checkBox.Properties.FullFocusRect = true;
            this.checkBox.Size = new System.Drawing.Size(155, 19);
            this.checkBox.TabIndex = 0;
            this.checkBox.CheckedChanged += new System.EventHandler(checkBox_CheckedChanged);
            // 
            // appearanceObjectPurpose
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(checkBox);
            this.Name = "TalbeViaCheckBox";
            this.Size = new System.Drawing.Size(155, 18);
            this.Resize += new System.EventHandler(this.TalbeViaCheckBox_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.checkBox.Properties)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion


        [AttributeEditorParameters(new[] { typeof(Repository.Attribute) }, new[] { DataTypes.String, DataTypes.Integer }, null, null)]
        [RefreshProperties(RefreshProperties.All)]
        public override IDataMember Attribute
        {
            get
            {
                return base.Attribute;
            }
            set
            {
                base.Attribute = value;
                // The defaults go through the property setters, not through CheckedConverter, so
                // they are not validated.
                SetDefaultCheckedUnCheckedValues();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            get { return ControllerFactory.Current.AttributeViewController; }
            set { }
        }

        /// <summary>
        /// A blank CheckedValue or UnCheckedValue falls back to "+" or "-" even for integer
        /// attributes. Example: with CheckedValue "1" and the box ticked, the result is
        /// AttributeValue("1").
        /// </summary>
        public override AttributeValue Value
        {
            get
            {
                string checkedValue;
                if (checkBox.Checked)
                {
                    checkedValue = string.IsNullOrWhiteSpace(CheckedValue) ? DefaultStringChecked : CheckedValue;
                }
                else
                {
                    checkedValue = string.IsNullOrWhiteSpace(UnCheckedValue) ? DefaultStringUnChecked : UnCheckedValue;
                }

                return new AttributeValue(checkedValue);
            }
            set
            {
                // Only the checked value is compared. With CheckedValue "1", a stored 1 ticks the
                // box, while "0", "2" or a null displayable value all leave it unticked.
                var s = string.IsNullOrWhiteSpace(CheckedValue) ? DefaultStringChecked : CheckedValue;
                checkBox.Checked = value.DisplayableValue != null && value.DisplayableValue.ToString() == s;
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Текст")]
        public string TextLD
        {
            get { return checkBox.Text; }
            set { checkBox.Text = value; }
        }

        [Category("Основные свойства")]
        [DisplayName("Помечен")]
        public bool Checked
        {
            get
            {
                return checkBox.Checked;
            }
            set
            {
                checkBox.Checked = value;
            }
        }

        [TypeConverter(typeof(CheckedConverter))]
        [Category("Основные свойства")]
        [DisplayName("Значение атрибута при установленном флажке")]
        public string CheckedValue
        {
            get { return _checkedValue; }
            set
            {
                // For an attribute that is neither integer nor string, or no attribute at all, the
                // default is an empty string.
                _checkedValue = value ?? GetDefaultValue(true);
            }
        }

        [DisplayName("Значение атрибута при снятом флажке")]
        [Category("Основные свойства")]
        [TypeConverter(typeof(CheckedConverter))]
        public string UnCheckedValue
        {
            get { return _unCheckedValue; }
            set
            {
                _unCheckedValue = value ?? GetDefaultValue(false);
            }
        }


        [DisplayName("Шрифт")]
        public Font Font
        {
            get { return checkBox.Font; }
            set
            {
                checkBox.Font = value;
            }
        }


        /// <summary>
        /// Hides the base TabStop and sets both the inner CheckEdit and the base control, so focus
        /// order stays consistent.
        /// </summary>
        [DefaultValue(true)]
        public bool TabStop
        {
            get { return checkBox.TabStop; }
            set { checkBox.TabStop = value; base.TabStop = value; }
        }

        #region Registrator
        /// <summary>
        /// Edit mode only enables or disables the inner checkbox; the value is still readable when
        /// disabled.
        /// </summary>
        protected override void ChangeEditMode(bool edit)
        {
            checkBox.Enabled = edit;
        }
        #endregion
        /// <summary>
        /// Accepts only IAttribute instances typed String or Integer; any other data member cannot
        /// be bound.
        /// </summary>
        protected override Boolean CanDisplayAttribute(IDataMember attr)
        {
            var attribute = attr as IAttribute;
            if (attribute == null)
                return false;
            return attribute.Type == DataTypes.String ||
                   attribute.Type == DataTypes.Integer;
        }

        /// <summary>
        /// Keeps the control's height equal to the inner CheckEdit's height whenever it is resized.
        /// </summary>
        private void TalbeViaCheckBox_Resize(object sender, EventArgs e)
        {
            Height = checkBox.Height;
        }


        /// <summary>
        /// The handler is copied to a local first so an unsubscribe between the null check and the
        /// call cannot cause a null invocation. The sender passed on is the inner CheckEdit, not
        /// this control.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            var handler = CheckedChanged;
            if (handler != null)
                handler(sender, e);
        }

        #region Custom converter

        /// <summary>
        /// Maps the attribute type to its default pair. Unknown yields an empty string, which
        /// CheckEmptyValue would reject once the control is on a card.
        /// </summary>
        private string GetDefaultValue(bool isChecked)
        {

            var dataType = GetAttributeType();
            if (dataType == DataTypes.Integer)
            {
                return isChecked ? DefaultIntegerChecked : DefaultIntegerUnChecked;
            }
            if (dataType == DataTypes.String)
            {
                return isChecked ? DefaultStringChecked : DefaultStringUnChecked;
            }
            return string.Empty;

        }

        /// <summary>
        /// Clears both values when no attribute is bound, otherwise loads the type defaults.
        /// </summary>
        private void SetDefaultCheckedUnCheckedValues()
        {
            if (Attribute == null)
            {
                CheckedValue = string.Empty;
                UnCheckedValue = string.Empty;
                return;
            }
            CheckedValue = GetDefaultValue(true);
            UnCheckedValue = GetDefaultValue(false);
        }

        /// <summary>
        /// Whitespace-only values count as empty. Outside a parent card, for example while the
        /// control is designed on its own, empty values are allowed.
        /// </summary>
        private void CheckEmptyValue(string value, bool isChecked)
        {
            if (ParentFlexibleCard != null && string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(isChecked
                                                ? TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCheckBoxEmptyValueChecked")
                                                : TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCheckBoxEmptyValueUnChecked"));
            }
        }

        /// <summary>
        /// Applies only to integer attributes. "yes" or "+" would throw here, while "-5" passes.
        /// </summary>
        private void CheckType(string value, bool isChecked)
        {
            int valueInt;
            if (GetAttributeType() == DataTypes.Integer && !int.TryParse(value, out valueInt))
            {
                throw new ArgumentException(isChecked
                                                ? TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCheckBoxWrongTypeChecked", Attribute.Name, GetAttributeType())
                                                : TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCheckBoxWrongTypeUnChecked", Attribute.Name, GetAttributeType()));
            }
        }

        /// <summary>
        /// Compared with CompareByValue and, like the empty check, enforced only when the control
        /// is on a parent card.
        /// </summary>
        private void CheckSameValues(string firstValue, string secondValue)
        {
            if (ParentFlexibleCard != null && firstValue.CompareByValue(secondValue))
            {
                throw new ArgumentException(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCheckBoxSameValues"));
            }
        }

        /// <summary>
        /// Anything that is not a Repository.Attribute is treated as Unknown, which switches off
        /// the integer check and the type defaults.
        /// </summary>
        private DataTypes GetAttributeType()
        {
            var attr = Attribute as Repository.Attribute;
            return attr != null ? attr.Type : DataTypes.Unknown;
        }

        /// <summary>
        /// Runs the checks in this order: empty, type, distinctness. The new value is compared with
        /// the opposite stored field, so editing CheckedValue checks against _unCheckedValue. A
        /// null value skips every check.
        /// </summary>
        private void ValidateCheckedUnCheckedValues(object value, bool isChecked)
        {
            if (value == null)
                return;

            CheckEmptyValue(value.ToString(), isChecked);
            CheckType(value.ToString(), isChecked);
            CheckSameValues(value.ToString(), isChecked ? _unCheckedValue : _checkedValue);
        }

        private class CheckedConverter : TypeConverter
        {
            /// <summary>
            /// Returns true for any source type once the edited control has an attribute. Before an
            /// attribute is chosen, the grid cannot convert typed text for these properties.
            /// </summary>
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                var cntrl = context != null ? context.Instance as TalbeViaCheckBox : null;
                if (cntrl != null && cntrl.Attribute != null)
                    return true;
                return false;
            }

            /// <summary>
            /// Validates and then returns the value unchanged. The property name decides which side
            /// is checked, and an exception thrown here stops the new value from reaching the
            /// setter.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            {
                if (context != null && context.Instance != null && context.PropertyDescriptor != null)
                {
                    ((TalbeViaCheckBox)context.Instance).ValidateCheckedUnCheckedValues(value,
                                                                                       context.PropertyDescriptor.Name == "CheckedValue");
                }
                return value;
            }

        }
        #endregion


    }
}
