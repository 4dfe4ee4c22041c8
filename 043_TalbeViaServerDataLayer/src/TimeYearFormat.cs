/*
 * Holds a custom format string that renders a DateTime's year as at least four digits, padded with
 * leading zeros.
 */
namespace TalbeVia.Server.DataLayer
{
    public static class TimeYearFormat
    {
        public const string FormatYear = "yyyy";
    }
}
