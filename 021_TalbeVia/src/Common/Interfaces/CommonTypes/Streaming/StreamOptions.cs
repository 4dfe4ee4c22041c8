using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    /// <summary>
    /// Параметры передачи наборов данных потоком
    /// </summary>
    [Flags]
    public enum StreamOptions
    {
        None = 0,
        /// <summary> Отправленная таблица удаляется из набора </summary>
        RemoveSentTable = 1,
        CompressedAndEncrypted = 2
    }
}
