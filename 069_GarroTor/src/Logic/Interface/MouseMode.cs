namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Default is the first member, so an unassigned field holds Default.
    /// </summary>
    public enum MouseMode
    {
        /// <summary>
        /// Обычный режим.
        /// </summary>
        Default,

        /// <summary>
        /// Режим перетаскивания.
        /// </summary>
        Pan,

        /// <summary>
        /// Режим выбора области.
        /// </summary>
        Area,

        /// <summary>
        /// Автоматическое масштабирование по области.
        /// </summary>
        AutoZoom
    };
}
