using System;
using System.Collections;
using System.Linq;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Client.Offline.Sync
{
    /// <summary>
    /// Текст для журнала, который строится, только когда журнал его выводит.
    /// </summary>
    internal static class Lazy
    {
        /// <summary>
        /// Элементы перечисления через запятую.
        /// </summary>
        public static object Text(Func<IEnumerable> values)
        {
            return Delayed.ToString(() => string.Join(", ", values().Cast<object>()));
        }
    }
}
