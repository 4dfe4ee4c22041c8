using System.ComponentModel;
using DevExpress.XtraLayout;
using TalbeVia.GuiBase.Interfaces;


namespace TalbeVia.VisualControls.InstructionNavigateLayOutControls
{
    /// <summary>
    /// Layout control of the instruction and task cards that reports whether it is bound to data (true by default).
    /// </summary>
    public class LDLayOutControl : LayoutControl, IDataBindableControl
    {
        private bool boundToData = true;

        [Category("Основные свойства")]
        [DefaultValue(true)]
        [Description("Привязан ли элемент к данным")]
        public bool BoundToData
        {
            get { return boundToData; }
            set { boundToData = value; }
        }
    }
}
