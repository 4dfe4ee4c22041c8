using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Extenders
{
    /// <summary>
    /// Расширения для строк.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// Байты из шестнадцатеричной записи (два символа на байт).
        /// </summary>
        public static byte[] HexToBytes(this string data)
        {
            return CommonUtils.HexToBytes(data);
        }
    }
}
