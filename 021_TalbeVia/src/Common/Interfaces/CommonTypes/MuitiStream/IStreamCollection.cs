using System;
using System.Collections.Generic;
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes.MuitiStream
{
    /// <summary>
    /// Потоки, передаваемые одним составным потоком (MultiStreamOutput), в порядке передачи
    /// </summary>
    public interface IStreamCollection : IEnumerable<Stream>, IDisposable
    {
    }
}
