namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Режим масштабирования.
    /// </summary>
    public enum ZoomMode
    {
        /// <summary>
        /// 100%
        /// </summary>
        Actual = ZoomKind.Actual,

        /// <summary>
        /// По высоте и ширине
        /// </summary>
        All = ZoomKind.All,

        /// <summary>
        /// Указанный масштаб в процентах
        /// </summary>
        Custom = -5,

        /// <summary>
        /// По ширине
        /// </summary>
        Width = ZoomKind.Width,

        /// <summary>
        /// По высоте
        /// </summary>
        Height = ZoomKind.Height
    }
}
