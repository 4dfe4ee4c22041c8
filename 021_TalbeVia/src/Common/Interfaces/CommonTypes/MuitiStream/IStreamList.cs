using System;
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes.MuitiStream
{
    /// <summary>
    /// Потоки, принятые одним составным потоком; доступ по номеру
    /// </summary>
    public interface IStreamList : IDisposable
    {
        int Count { get; }

        Stream OpenStream(int index);
    }
}
