namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Вид масштабирования.
    /// </summary>
    public static class ZoomKind
    {
        /// <summary>
        /// 100%
        /// </summary>
        public const int Actual = 100;

        /// <summary>
        /// наилучшим образом
        /// </summary>
        public const int All = 0;

        /// <summary>
        /// По ширине
        /// </summary>
        public const int Width = -1;

        /// <summary>
        /// По высоте
        /// </summary>
        public const int Height = -2;

        /// <summary>
        /// На 20% больше текущего
        /// </summary>
        public const int In = -3;

        /// <summary>
        /// На 20% меньше текущего
        /// </summary>
        public const int Out = -4;
    }
}
