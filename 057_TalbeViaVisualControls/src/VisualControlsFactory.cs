using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Фабрика диалогов и помощников элементов управления, заданная приложением при запуске
    /// </summary>
    public static class VisualControlsFactory
    {
        public static IVisualControlsFactory Factory { get; set; }
    }
}
