using System;
using System.Text;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Formats Version values for queries against stored version numbers.
    /// </summary>
    public static class VersionExtender
    {
        /// <summary>
        /// Перевод строки в вид для запроса по номеру версии (в строке по мере необходимости незначимые 0 будут удалены)
        /// </summary>
        /// <param name="version">строка с номером версии, которую нужно преобразовать</param>
        /// <returns>строка преобразованная для запроса</returns>
        public static string ConvertToQueryFormat(this Version version)
        {
            Func<int, string> generateString = number =>
            {
                // Pads components to three digits: 7 becomes "007", 42 becomes "042". Values over
                // 99 get no padding, so 1234 stays four digits.
                var zeroString = number < 0 ? "000" : number > 999 ? String.Empty : number > 99 ? String.Empty : number > 9 ? "0" : "00";

                if (number < 0)
                {
                    // An undefined Build or Revision (-1) becomes "000".
                    return zeroString;
                }

                return zeroString + number;
            };

            var stringBuilder = new StringBuilder();

            var majorString = generateString(version.Major);
            var minorString = generateString(version.Minor);
            var revisionString = generateString(version.Revision);
            var buildString = generateString(version.Build);

            stringBuilder.Append(majorString);
            stringBuilder.Append(".");
            stringBuilder.Append(minorString);
            stringBuilder.Append(".");
            stringBuilder.Append(buildString);
            stringBuilder.Append(".");
            stringBuilder.Append(revisionString);

            return stringBuilder.ToString();
        }
    }
}
