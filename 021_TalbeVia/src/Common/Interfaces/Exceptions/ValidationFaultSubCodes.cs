/*
 * String constants naming validation fault sub-codes. Each value equals its constant name, so a
 * sub-code compares identically as text or as a constant. None marks no specific fault.
 */
namespace TalbeVia.Common.Interfaces.Exceptions
{
    public class ValidationFaultSubCodes
    {
        public const string None = "None";
        public const string ReportHasNoText = "ReportHasNoText";
        public const string ReportHasNoDocument = "ReportHasNoDocument";
        public const string ReportHasNoTextOrDocument = "ReportHasNoTextOrDocument";
        public const string ReportHasNoTextAndDocument = "ReportHasNoTextAndDocument";

		public const string IncorrectSqlFilter = "IncorrectSqlFilter";
    }
}
