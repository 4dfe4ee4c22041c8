/*
 * Key names Path32 and three provider-type settings, held separately from the Configuration keys.
 */
namespace TalbeVia.Server.Constants
{
    public class ConfigurationInternal
    {
        public const string Path32 = "Path32";

        public const string DocumentServerProviderType = "DocumentServerProviderType";
        public const string ExternalDataProvider = "ExternalDataProviderType";
        public const string ExternalFastReportProvider = "ExternalFastReportProvider";
    }
}
