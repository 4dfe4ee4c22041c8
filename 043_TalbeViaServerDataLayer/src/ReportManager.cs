/*
 * Wraps the external report library calls made through MakeReportWrapper, passing each one the
 * data manager and the login, password, SQL type and database from DataBaseConnection. Creating or
 * checking a report first puts the user id into the parameter set. It then reads the template
 * directory from the OPTION entity through GetReportInfo and serializes the parameters to XML with
 * that directory. Only GetReportParameters and CreateReport catch wrapper failures; they log a
 * warning and throw ReportException, while CheckReportParameters lets errors pass up unchanged.
 */
using System.Data;

using log4net;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using TalbeVia.Server.DataLayer.PrivateInterfaces;
using TalbeVia.Server.DataLayer.Reporting;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using TalbeVia.Server.Repository.Interfaces;

using System.Reflection;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Обертка вокруг вызова внешней библиотеки создания отчетов makereport.dll
    /// </summary>
    public class ReportManager : IReportManager
    {
        /// <summary>
        /// Keeps the data manager that every wrapper call and every GetReportInfo lookup in this
        /// class uses.
        /// </summary>
        public ReportManager(IDataManagerEx dataManager)
        {
            log.Debug( "Конструктор,ReportManager вход" );

            _dataManager = dataManager;

            log.Debug( "Конструктор,ReportManager выход" );
        }

        /// <summary>
        /// Получить параметры отчета
        /// </summary>
        /// <param name="reportID">id отчета</param>
        /// <param name="languagePrefix">префикс языка</param>
        /// <returns></returns>
        public ReportParameters GetReportParameters( int reportID, string languagePrefix )
        {
            try
            {
                // The wrapper returns the report's parameter description as an XML string, which
                // the next step turns into a ReportParameters object.
                string reportParametersAsXml =
						MakeReportWrapper.GetReportParameters( _dataManager, reportID, languagePrefix,
						DataBaseConnection.ServerLogin, DataBaseConnection.ServerPassword,
						DataBaseConnection.SqlType, DataBaseConnection.Database );

                var reportParameters = new ReportParametersParser().Parse( reportParametersAsXml );

                return reportParameters;
            }
            catch ( System.Exception e )
            {
                // The warning records the report id and language prefix; the caught exception
                // itself goes to the log call and into the ReportException that is thrown.
                var msg = string.Format( "Произошла ошибка во время генерации отчета: [{0}], languagePrefix = [{1}]",
                                         reportID,
                                         languagePrefix );
                log.Warn( msg, e );
                throw new ReportException( e, log );
            }
        }

        /// <summary>
        /// Формирование отчета
        /// </summary>
        /// <param name="userID">id текущего пользователя</param>
        /// <param name="reportID">id формируемого отчета</param>
        /// <param name="parameters">параметры отчета</param>
        public string CreateReport( decimal userID, int reportID, ReportParameters parameters )
        {
            // Slot 8 of the parameter set receives the caller's user id before serialization, so
            // the id ends up in the XML sent to the wrapper.
            parameters[ 8 ].Value = userID;

            // This runs outside the try block, so a failure in the OPTION lookup or in
            // serialization reaches the caller unwrapped.
            MakeReportInfo reportInfo = GetReportInfo( _dataManager );

            // If no TemplateDir option is stored, the template directory passed here is null.
            string reportParametersAsXml = _reportParametersParser.ToXml( parameters, reportInfo.TemplateDir );

            try
            {
                string res = MakeReportWrapper.CreateReport( _dataManager, reportID,
                                                             DataBaseConnection.ServerLogin,
                                                             DataBaseConnection.ServerPassword,
                                                             DataBaseConnection.SqlType,
                                                             DataBaseConnection.Database, reportParametersAsXml );
                return res;
            }
            catch ( System.Exception e )
            {
                // The full parameter XML and template directory are logged with the report and
                // user ids, so the exact failing input is kept in the log.
                var msg = string.Format( "Произошла ошибка во время генерации отчета: [{0}], userId = [{1}], Папка макетов = [{2}], параметры отчета = [{3}]",
                                         reportID, userID, reportInfo.TemplateDir, reportParametersAsXml );
                log.Warn( msg, e );
                throw new ReportException( e, log );
            }
        }

        /// <summary>
        /// Checks the parameters with the report's verification function; an empty string means no
        /// check was done, and wrapper exceptions are not caught here.
        /// </summary>
        public string CheckReportParameters( decimal userID, int reportID, ReportParameters parameters )
        {
            // Если макет не подразумевает проверку - возвращаем пустую строку
            if ( !parameters.VerifyFunction )
                return string.Empty;

            // Same user-id slot as in CreateReport, so the check sees the same input a later
            // CreateReport would send.
            parameters[ 8 ].Value = userID;

            MakeReportInfo reportInfo = GetReportInfo( _dataManager );
            string reportParametersAsXml = _reportParametersParser.ToXml( parameters, reportInfo.TemplateDir );

            string res = MakeReportWrapper.CheckReportParameters( _dataManager, reportID,
                                                    DataBaseConnection.ServerLogin,
                                                    DataBaseConnection.ServerPassword,
                                                    DataBaseConnection.SqlType,
                                                    DataBaseConnection.Database, reportParametersAsXml );
            return res;
        }

        /// <summary>
        /// Получить информацию для makereport.dll
        /// </summary>
        /// <returns></returns>
        public static MakeReportInfo GetReportInfo( IDataManagerEx dataManager )
        {
            // Builds a query on the OPTION entity for the row whose Name equals "TemplateDir",
            // selecting only Value, so column 0 of the result holds the directory.
            IServerEntity serverEntity = RepositoryManager.GetEntity( dataManager, "OPTION" );
            IServerAttribute nameAttribute = serverEntity.GetAttribute( "Name" );
            IServerAttribute valueAttribute = serverEntity.GetAttribute( "Value" );
            var query = new ReadQuery( serverEntity,
                                       AttributeConstraint.Equal( nameAttribute, "TemplateDir" ) );
            query.AddAttribute( valueAttribute );

            string templateDirPath = null;
            // The report log path comes from the ReportLogPath app setting, with "logs" used as
            // the default.
            string reportLogPath = AppSettingsHelper.GetAppSettingsString( "ReportLogPath",
                                                                "logs", true );

            DataTable table = SimpleDataLoader.GetData( dataManager, query ).DataTable;

            // With no table or no rows, only a warning is logged and TemplateDir stays null; with
            // several rows, the first one wins.
            if ( table == null || table.Rows.Count == 0 )
                log.Warn( "Путь к директории с шаблонов не задан в таблице LDOPTION" );
            else
                templateDirPath = table.Rows[ 0 ][ 0 ].ConvertTo<string>();

            return new MakeReportInfo()
            {
                TemplateDir = templateDirPath,
                LogPath = reportLogPath
            };
        }

        /// <summary>
        /// Serializer used by CreateReport and CheckReportParameters.
        /// </summary>
        private readonly IReportParameterParser _reportParametersParser = new ReportParametersParser();
        private readonly IDataManagerEx _dataManager;
        /// <summary>
        /// One static logger for the class, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );
    }
}
