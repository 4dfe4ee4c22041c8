using System.Collections.Generic;
using System.ComponentModel;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    /// <summary>
    /// Combo box of the instruction card: the list shows the texts of popupSource, SelectedValue gives the
    /// value kept for the chosen text. Reports whether it is bound to data (true by default).
    /// </summary>
    public class LDComboBoxEdit : DevExpress.XtraEditors.ComboBoxEdit, IDataBindableControl
    {
        /// <summary>
        /// Texts of the list with the value of each.
        /// </summary>
        public class PopupSource : Dictionary<string, object>
        {
        }

        private bool boundToData = true;
        private PopupSource _popupSource;

        [Category("Основные свойства")]
        [DefaultValue(true)]
        [Description("Привязан ли элемент к данным")]
        public bool BoundToData
        {
            get { return boundToData; }
            set { boundToData = value; }
        }

        /// <summary>
        /// Setting it replaces the items of the list by its texts.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PopupSource popupSource
        {
            get { return _popupSource; }
            set
            {
                _popupSource = value;
                Properties.Items.BeginUpdate();
                Properties.Items.Clear();
                if (value != null)
                {
                    foreach (string text in value.Keys)
                    {
                        Properties.Items.Add(text);
                    }
                }
                Properties.Items.EndUpdate();
            }
        }

        /// <summary>
        /// Value of the text shown; null when the text is not in popupSource. Setting a value shows its text
        /// (nothing when no text has that value).
        /// </summary>
        [Browsable(false)]
        public object SelectedValue
        {
            get
            {
                object value;
                var text = EditValue as string;
                if (_popupSource != null && text != null && _popupSource.TryGetValue(text, out value))
                {
                    return value;
                }
                return null;
            }
            set
            {
                string found = null;
                if (_popupSource != null && value != null)
                {
                    foreach (KeyValuePair<string, object> item in _popupSource)
                    {
                        if (value.Equals(item.Value))
                        {
                            found = item.Key;
                            break;
                        }
                    }
                }
                EditValue = found;
            }
        }

        [Browsable(false)]
        public object DataSource { get; set; }

        [Browsable(false)]
        public string DisplayMember { get; set; }

        [Browsable(false)]
        public string ValueMember { get; set; }
    }
}
