namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Предоставляет обозреватель свойств файлов.
    /// </summary>
    public interface IImageCapabilities
    {
        /// <summary>
        /// Возможные операции
        /// </summary>
        Operations Operations { get; }

    }
}
