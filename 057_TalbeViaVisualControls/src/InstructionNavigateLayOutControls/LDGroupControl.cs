using DevExpress.XtraEditors;

namespace TalbeVia.VisualControls.InstructionNavigateLayOutControls
{
    /// <summary>
    /// Группа разметки карточки поручения: рамка с заголовком вокруг своих элементов.
    /// </summary>
    public class LDGroupControl : GroupControl
    {
    }
}
