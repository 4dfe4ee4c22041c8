namespace GarroTor.Services
{
    /// <summary>
    /// Предоставляет механизм асинхронного старта внешней программы.
    /// </summary>
    public interface IStartProcessService
    {
        /// <summary>
        /// Стартует внешнюю программу, указав как параметр путь к файлу.
        /// </summary>
        /// <param name="filePath">Путь к запускаемой программы.</param>
        void StartProcess(string filePath);
    }
}
