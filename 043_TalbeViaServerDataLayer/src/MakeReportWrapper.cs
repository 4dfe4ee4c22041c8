/*
 * Exposes static pass-through calls that forward report parameter retrieval, parameter checking
 * and report creation to the data manager's external data subsystem, returning its string result
 * unchanged.
 */
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.DataLayer
{
    class MakeReportWrapper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only this call takes a language prefix; the check and create calls take the parameters
        /// XML instead, and all three pass the login, password, SQL type and database as given.
        /// </summary>
        public static string GetReportParameters(IDataManagerEx dataManager, int id, 
            string languagePrefix, string login, string password, string sqlType, string database)
        {
            return dataManager.ExternalDataSubsystem.GetReportParameters(id, languagePrefix, login, password, sqlType, database);
        }

        public static string CheckReportParameters(IDataManagerEx dataManager, int id, string login, 
            string password, string sqlType, string database, string parametersXml)
        {
            return dataManager.ExternalDataSubsystem.CheckReportParameters(id, login, password, sqlType, database, parametersXml);
        }

        public static string CreateReport (IDataManagerEx dataManager, int id, string login, 
            string password, string sqlType, string database, string parametersXml)
        {
            return dataManager.ExternalDataSubsystem.CreateReport(id, login, password, sqlType, database, parametersXml);
        }
    }
}
