namespace Talbevia.Client.CommonTypes
{    
    /// <summary>
    /// Константы, используемые при фильтрации прав доступа на выполнение задач.
    /// </summary>    
    public static class AccessConstants
    {
        /// <summary>
        /// Общий доступ
        /// </summary>
        public const int CommonAccess = 1;

        /// <summary>
        /// Личный доступ
        /// </summary>
        public const int Personal = 999;

        /// <summary>
        /// Конфиденциально
        /// </summary>
        public const int Confidential = 1000;
    }
}
