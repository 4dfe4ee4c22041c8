using DevExpress.XtraBars;
namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Toolbar contract over a DevExpress bar, so code can arrange bars without depending on the
    /// concrete type.
    /// </summary>
    public interface IBar
    {
        bool Visible { get; set; }
        BarOptions OptionsBar { get; }

        /// <summary>
        /// Returns true if bar is main menu bar.
        /// </summary>
        bool IsMainMenu {get;}

        /// <summary>
        /// True, если IsMainMenu возвращает false и нужно спросить
        /// Bar.OptionsBar.SetMainMenu
        /// </summary>
        bool IsStatusBar { get; }
        bool IsFloating { get; }

        /// <summary>
        /// Dock row and column take effect only after ApplyDockRowCol is called.
        /// </summary>
        int DockRow { get; set; }
        int DockCol { get; set; }
        int Offset { get; set; }
        /// <summary>
        /// Применить значения DockRow и DockCol к баре
        /// если при установке не сделать doRefresh = true, forDesignTime = 'TRUE', ничего не сработает
        /// см. код DevExpress::SetDockRowCol
        /// </summary>
        void ApplyDockRowCol();

        string Name { get; }
        BarItemLinkCollection ItemLinks { get; }
        string Text { get; set; }
    }
}
