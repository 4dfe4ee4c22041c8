using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    /// <summary>
    /// Параметры формата потока версии 2 (записываются в поток): сжатие GZip или Deflate
    /// </summary>
    [Flags]
    public enum StreamFormatOptions
    {
        None = 0,
        GZip = 1,
        Deflate = 2,
        UseSchema = 4
    }
}
