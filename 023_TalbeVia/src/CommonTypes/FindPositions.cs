namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Позиции начала выборки списка.
    /// </summary>
    public static class FindPositions
    {
        /// <summary>
        /// Без постраничной выборки: список читается целиком.
        /// </summary>
        public const int All = -1;
    }
}
