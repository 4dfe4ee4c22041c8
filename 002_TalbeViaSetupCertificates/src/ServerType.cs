/*
 * Choices for the ServerType setting, which SettingsHelper reads with Both as the default.
 */
namespace TalbeVia.Setup.Certificates
{
    public enum ServerType
    {
        STS,
        AAS,
        Both
    }
}
