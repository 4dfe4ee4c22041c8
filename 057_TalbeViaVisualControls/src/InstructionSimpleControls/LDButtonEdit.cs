using System.ComponentModel;
using System.Windows.Forms;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls.InstructionSimpleControls
{
    /// <summary>
    /// Button editor of the instruction card that reports whether it is bound to data (true by default).
    /// </summary>
    public class LDButtonEdit : DevExpress.XtraEditors.ButtonEdit, IDataBindableControl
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

        /// <summary>
        /// Inner text box of the editor, where the text is typed
        /// </summary>
        [Browsable(false)]
        public Control InnerTextControl
        {
            get { return MaskBox; }
        }
    }
}
