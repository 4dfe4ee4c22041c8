using System.ComponentModel;
using System.Windows.Forms;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    /// <summary>
    /// Date editor of the instruction card that reports whether it is bound to data (true by default).
    /// </summary>
    public class LDDateEdit : DevExpress.XtraEditors.DateEdit, IDataBindableControl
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
