using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Расширения составного ключа.
    /// </summary>
    public static class CompoundKeyExtensions
    {
        /// <summary>
        /// Части ключа, приведенные к типу T.
        /// </summary>
        public static T[] ToArray<T>(this CompoundKey key)
        {
            return key.ToArray().Select(part => CommonTools.ConvertTo<T>(part)).ToArray();
        }
    }
}
