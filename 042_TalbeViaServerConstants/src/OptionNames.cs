/*
 * Names of options as strings, each value spelled exactly like its field, covering templates, list
 * limits, exchange settings, deputy notification texts, execution dates and file size.
 */
namespace TalbeVia.Server.Constants
{
    public static class OptionNames
    {
        public const string TemplateDir = "TemplateDir";
        public const string SheafDateInterval = "SheafDateInterval";
        public const string NotCreateExemplar = "NotCreateExemplar";
        public const string MaxRecordsInLists = "MaxRecordsInLists";
        public const string AllowVocabularyVersions = "AllowVocabularyVersions";
        public const string ExchangeSystem = "ExchangeSystem";
        public const string ExchangeDisableDocN = "ExchangeDisableDocN";
        public const string GRKUpdateField = "GRKUpdateField";
        /// <summary>
        /// Two options keep an LDES_ prefix with an underscore, unlike the rest.
        /// </summary>
        public const string LDES_ImportRights = "LDES_ImportRights";
        public const string LDES_RightCriteriaMemberID = "LDES_RightCriteriaMemberID";
        /// <summary>
        /// Subject and text pairs for three deputy events: deleted, created and period updated.
        /// </summary>
        public const string DeputyDeletedSubject = "DeputyDeletedSubject";
        public const string DeputyDeletedText = "DeputyDeletedText";
        public const string DeputyCreatedSubject = "DeputyCreatedSubject";
        public const string DeputyCreatedText = "DeputyCreatedText";
        public const string DeputyPeriodUpdatedSubject = "DeputyPeriodUpdatedSubject";
        public const string DeputyPeriodUpdatedText = "DeputyPeriodUpdatedText";
        /// <summary>
        /// Three period wordings: undefined, from-to, and from only.
        /// </summary>
        public const string DeputyPeriodUndefined = "DeputyPeriodUndefined";
        public const string DeputyPeriodFromTo = "DeputyPeriodFromTo";
        public const string DeputyPeriodFrom = "DeputyPeriodFrom";
        public const string ExecFromCurrentDate = "ExecFromCurrentDate";
        public const string NotCountFreeDays = "NotCountFreeDays";
        public const string MaxFileSize = "MaxFileSize";
    }
}
