using TalbeVia.CommonTypes;

namespace Talbevia.Client.CommonTypes.Connection
{
    /// <summary>
    /// Приемник данных запросов с уведомлением через события
    /// </summary>
    public interface IExtendedDataReceiver : IDataReceiver
    {
        /// <summary>
        /// Событие, вызываемое во время приема данных
        /// </summary>
        event DataEvent DataReceived;
        /// <summary>
        /// Событие, вызываемое во время приема малых данных
        /// </summary>
        event LightDataEvent LightDataReceived;
        /// <summary>
        /// Событие, вызываемое при отмене запроса
        /// </summary>
        event RequestCanceledEvent RequestCanceled;
        /// <summary>
        /// Событие, вызываемое по завершении запроса
        /// </summary>
        event RequestProcessingEvent RequestCompleted;
    }
}
