namespace TalbeVia.Common.Interfaces.CommonTypes.MuitiStream
{
    /// <summary>
    /// Источник потоков для MultiStreamOutput
    /// </summary>
    public abstract class StreamProvider
    {
        public abstract IStreamCollection GetStreams();
    }
}
