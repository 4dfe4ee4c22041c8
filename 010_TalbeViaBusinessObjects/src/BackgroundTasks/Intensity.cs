namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Интенсивность фоновых запросов.
    /// </summary>
    public enum Intensity
    {
        /// <summary>
        /// Интенсивный обмен.
        /// </summary>
        High,
        /// <summary>
        /// Нормальный обмен.
        /// </summary>
        Medium,
        /// <summary>
        /// Реорденированный обмен.
        /// </summary>
        Low
    }
}
