/*
 * Oracle SQL fragments, including a colon bind-parameter prefix that hides the base one.
 */
namespace TalbeVia.DataProvider.Oracle
{
    public class Sql : Base.Sql
    {
        public const string Colon = ":";
        public const string SelectCount = "count(1) as COUNT";
        /// <summary>
        /// Ends the open literal, concatenates CHR(39), then reopens it.
        /// </summary>
        public const string SqlSingleQuote = "'||CHR(39)||'";
        public const string ToDate = "TO_DATE";


        public new const string ParameterNamePrefix = ":";

    }
}
