/*
 * Declares a single parameterless Load call that returns a string for report configuration.
 */
namespace TalbeVia.Server.DataLayer.Reporting
{
    public interface IReportConfigLoader
    {
        string Load();
    }
}
