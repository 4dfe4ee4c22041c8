using DevExpress.XtraBars;

namespace TalbeVia.GuiBase
{
	/// <summary>
    /// Если есть xaml разметка, то там ссылка на элемент есть, а кода нет
    /// Специальный объект-пустышка удачно решает проблему
    /// </summary>
    public class NullPopupMenu : PopupMenu
    {
    }
}
