namespace TalbeVia.Reporting.Common
{
    /// <summary>
    /// Shared by the service process and whoever waits for it, so both sides build identical names.
    /// </summary>
    public static class ServiceParameters
    {
        private const string EventName = "ElbeRen";

        public const string ServiceTitle = "ElbeRenService.exe";

        /// <summary>
        /// For example, process 4120 gives "ElbeRen#4120", which keeps the names of
        /// separate server processes apart.
        /// </summary>
        public static string GetEventName(int processId)
        {
            return string.Format("{0}#{1}", EventName, processId);
        }
    }
}
