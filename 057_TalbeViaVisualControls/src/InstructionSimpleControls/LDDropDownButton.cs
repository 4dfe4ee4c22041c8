using System.ComponentModel;
using System.Windows.Forms;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    /// <summary>
    /// Drop-down button of the instruction card that reports whether it is bound to data (true by default).
    /// </summary>
    public class LDDropDownButton : DevExpress.XtraEditors.DropDownButton, IDataBindableControl
    {
        private bool boundToData = true;

        [Category("Основные свойства")]
        [DefaultValue(true)]
        [Description("Привязан ли элемент к данным")]
        public bool BoundToData
        {
            get
            {
                return boundToData;
            }
            set
            {
                boundToData = value;
            }
        }
    }
}
