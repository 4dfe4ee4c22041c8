/*
 * Builds an Oracle string literal, doubling embedded single quotes.
 */
using TalbeVia.Server.DataLayer;

namespace TalbeVia.DataProvider.Oracle
{
    public class UnicodeHelper : IUnicodeHelper
    {
        public string GetUnicodeStringSql(string str)
        {
            // A null input formats as empty, giving ''.
            return string.Format("'{0}'", str == null ? null : str.Replace("'", "''"));
        }
    }
}
