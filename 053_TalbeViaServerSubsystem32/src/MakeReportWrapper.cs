/*
 * Wraps one shared MakeReport COM object. A static lock serializes every access, and all COM work
 * runs on a single dedicated STA thread, with a failure callback handed to STAThread.Invoke. Init
 * sets the log and template paths that later calls read, then creates the object once, configuring
 * its logging through IMainTenance when the object supports it. Each report call recreates the
 * object if it was released, pings it and rebuilds it on a failed ping, appends the template dir
 * to the parameter XML, then calls the library. Fail drops the object after any delegate error,
 * and MakeReportAutoRelease also drops it after each successful call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.DataLayer.Interfaces.x86;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using MakeReport;
using System.Xml.Linq;

namespace TalbeVia.Server.Subsystem32
{
    internal class MakeReportWrapper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Log levels passed to IMainTenance.Logs. GetLogType maps the log4net level onto them,
        /// while Init always passes ltDebug.
        /// </summary>
        private const int ltDebug = 3;
        private const int ltInfo = 2;
        private const int ltError = 1;

        /// <summary>
        /// При false - com-объект не освобождается
        /// позволяет отчеткам хранить какие-то данные в объекте, и не рассчитывать только на статические поля объекта
        /// </summary>
        private static bool _autoRelease = AppSettingsHelper.GetAppSettingsBool("MakeReportAutoRelease", false);

        /// <summary>
        /// Held for the whole body of every public method, so lib, the paths and the STA work of
        /// only one report operation are active at a time.
        /// </summary>
        private static readonly object reportLock = new object();
        /// <summary>
        /// Null before creation and after each release; every report call then creates a fresh
        /// object before use.
        /// </summary>
        private static IMakeReport lib = null;
        /// <summary>
        /// The COM object is created and used only inside delegates run by this thread's Invoke.
        /// </summary>
        private static STAThread staThread = new STAThread();

        private static string _logPath;
        private static string _templatePath;

        /// <summary>
        /// Calling it again updates the paths and log folder, but it returns before creating a
        /// second COM object once lib is set.
        /// </summary>
        public static void Init(MakeReportInfo reportInfo)
        {
            lock (reportLock)
            {
                log.InfoFormat("Init. TemplatePath=[{0}], LogPath=[{1}], autoRelease={2}", reportInfo.TemplateDir, reportInfo.LogPath, _autoRelease);
                // A relative log path is resolved against the process current directory, so "logs"
                // becomes an absolute path under it.
                _logPath = Path.GetFullPath(reportInfo.LogPath);
                _templatePath = reportInfo.TemplateDir;
                // Makes a non-empty template dir end in a backslash, e.g. "Templates" becomes
                // "Templates\"; an empty string stays empty.
                if (_templatePath.Length > 0 && _templatePath[_templatePath.Length - 1] != '\\')
                    _templatePath += '\\';
                log.DebugFormat("Init. Adjusted log path: [{0}]", _logPath);

                // A failure to create the log folder is only logged, and initialization goes on.
                try
                {
                    if (!Directory.Exists(_logPath))
                        Directory.CreateDirectory(_logPath);
                }
                catch (Exception e)
                {
                    log.Warn("Init. Create log folder failed", e);
                }

                if (lib != null)
                {
                    log.Info("Init. Already intitialized");
                    return;
                }

                // Declared outside the delegate so the error handler can release an object that
                // was created but never stored in lib.
                IMakeReport report = null;

                staThread.Invoke(
                    () =>
                        {
                            report = new MakeRepClass();
                            try
                            {
                                // The cast throws InvalidCastException when the object lacks
                                // IMainTenance, and the fallback below then stores it without
                                // logging setup.
                                var extended = (IMainTenance)report;
                                InitReportObject(extended, ltDebug);
                                log.InfoFormat("MakeReport.Init Успешно инициализирован в расширенном режиме. LogeLevel={0}", GetLogType());
                                lib = report;
                                // Cleared once lib owns the object, so the error handler will not
                                // release the stored instance.
                                report = null;
                                return;
                            }
                            catch (InvalidCastException)
                            {
                                log.Warn("MakeReport. IMainTenance is not supported");
                            }
                            lib = report;
                            report = null;
                        },
                    e =>
                    {
                        // Only an object still held in report is released, for example when
                        // InitReportObject throws something other than InvalidCastException.
                        log.Warn("MakeReport.Init failed", e);
                        if (report != null)
                            Marshal.ReleaseComObject(report);
                    });
            }
        }

        /// <summary>
        /// Returns the parameter XML that the library fills in for report id. The input starts as
        /// an xml root holding only TemplateDir. result is assigned only after the library call
        /// succeeds, so it stays null if the delegate stops early.
        /// </summary>
        public static string GetReportParameters(int id, string languagePrefix, string login, string password, string sqlType, string database)
        {
            lock (reportLock)
            {
                log.InfoFormat("GetReportParameters. id={0}, login=[{1}], language=[{2}], sqlType=[{3}], database=[{4}]", id, login, languagePrefix, sqlType, database);
                string result = null;

                staThread.Invoke(
                    () =>
                        {
                            // Checked before the COM object is touched, so a bad template path
                            // never creates or pings it.
                            if (!Directory.Exists(_templatePath))
                                throw new GetReportParamException("Ошибка формирования отчета: путь к шаблонам отчетов задан неверно", log);

                            // Recreates the object after a release done by Fail, AutoRelease or
                            // ReleaseReports.
                            if (lib == null)
                                lib = CreateComObject();

                            // May replace lib, so it must run before lib is used below.
                            TryPing();

                            var listing = string.Empty;
                            // With null input this yields
                            // "<xml><TemplateDir>…</TemplateDir></xml>", holding the stored
                            // template path.
                            var parameters = InjectPaths(null);

                            // Данный метод не выбрасывает exception, см. в dll обертку function GetReportParameters
                            // но вышеуказанное не выполняется в библиотеке Finance2XLS, ошибка внутри нее не обрабатывается и из нее бросается исключение (AccessViolation)
                            // поэтому в окружении должно бытьtry/catch/finally
                            if (!lib.get_MRCheckReport(id, languagePrefix, login, password, sqlType, database, ref listing, ref parameters))
                                throw new GetReportParamException(listing, log);
                            // Runs before result is set; the returned string does not depend on
                            // the released object.
                            AutoRelease();
                            result = parameters;
                        },
                    Fail);

                return result;
            }
        }

        /// <summary>
        /// Makes the same library call as CreateReport but reports the outcome as a value rather
        /// than an exception. It returns an empty string when the call returns true and null
        /// otherwise, discards listing, and does not check the template path.
        /// </summary>
        public static string CheckReportParameters(int id, string login, string password, string sqlType, string database, string parametersXml)
        {
            lock (reportLock)
            {
                log.InfoFormat("CheckReportParameters. id={0}, login=[{1}], sqlType=[{3}], database=[{4}], params=[{2}]", id,
                    login, parametersXml.LogLong(64), sqlType, database);
                string result = null;

                staThread.Invoke(
                    () =>
                        {
                            if (lib == null)
                                lib = CreateComObject();

                            TryPing();

                            var listing = string.Empty;
                            // The caller's XML is replaced by a copy whose root has TemplateDir
                            // appended, which is what the library receives.
                            parametersXml = InjectPaths(parametersXml);
                            if (lib.get_MRCreateReport(id, login, password, sqlType, database, parametersXml, ref listing))
                                result = string.Empty;

                            AutoRelease();
                        },
                    Fail);

                return result;
            }
        }

        /// <summary>
        /// Returns the listing text produced by the library. Going by the comment below, this is
        /// the report file name.
        /// </summary>
        public static string CreateReport(int id, string login, string password, string sqlType, string database, string parametersXml)
        {
            lock (reportLock)
            {
                log.InfoFormat("CreateReport. id={0}, login=[{1}], sqlType=[{3}], database=[{4}], params=[{2}]", id,
                    login, parametersXml.LogLong(64), sqlType, database);
                string result = null;

                staThread.Invoke(
                    () =>
                        {
                            if (!Directory.Exists(_templatePath))
                                throw new CreateReportException("Ошибка формирования отчета: путь к шаблонам отчетов задан неверно", log);

                            if (lib == null)
                                lib = CreateComObject();

                            TryPing();

                            var listing = string.Empty;
                            parametersXml = InjectPaths(parametersXml);
                            // A false return throws with the library's listing text as the
                            // message, and that throw passes through to Fail.
                            if (!lib.get_MRCreateReport(id, login, password, sqlType, database, parametersXml, ref listing))
                                throw new CreateReportException(listing, log);
                            // listing содержит имя файла (если attrib='2' в <result/>) или исключение (если attrib='1'), но оно здесь не выводится (! attrib='2')
                            // проверяем на пустоту
                            if (string.IsNullOrEmpty(listing))
                                throw new CreateReportException("Ошибка формирования отчета: не найден шаблон отчета", log);

                            AutoRelease();
                            result = listing;
                        },
                    Fail);

                // Logs null as the name when the delegate did not finish.
                log.InfoFormat("CreateReport. Подготовлен отчет с именем [{0}]", result);
                return result;
            }
        }

        /// <summary>
        /// Releases the shared object on the STA thread; the next report call creates a new one.
        /// </summary>
        public static void ReleaseReports()
        {
            lock (reportLock)
            {
                log.InfoFormat("ReleaseReports");
                staThread.Invoke(ReleaseComObject, Fail);
            }
        }

        /// <summary>
        /// Points the library at three log files in _logPath. A negative logType means the level is
        /// derived from log4net.
        /// </summary>
        private static void InitReportObject(IMainTenance makeReportEx, int logType)
        {
            var logCode = Path.Combine(_logPath, "report_code.log");
            var logSql = Path.Combine(_logPath, "report_sql.log");
            var log = Path.Combine(_logPath, "report.log");

            if (logType < 0)
                logType = GetLogType();
            // Values 1 to 3 fit in sbyte unchanged.
            makeReportEx.Logs((sbyte)logType, logCode, logSql, log);

            // A false Ping here is only logged; the object is still used.
            if (!makeReportEx.Ping)
                MakeReportWrapper.log.Error("Init. Ping failed");
        }

        /// <summary>
        /// Objects without IMainTenance cannot be checked and are kept as they are. A Ping that
        /// returns false or throws causes the object to be released and replaced.
        /// </summary>
        private static void TryPing()
        {
            IMainTenance extended;
            try
            {
                extended = (IMainTenance)lib;
            }
            catch (InvalidCastException)
            {
                log.Debug("Ping failed. IMainTenance Not supported");
                return;
            }
            try
            {
                if (extended.Ping)
                {
                    log.Debug("Ping succeeded");
                    return;
                }
                log.Info("Ping return false. освобождаем и заново создаём com-объект MakeReport");
            }
            catch (Exception e)
            {
                log.Warn("Ping failed: освобождаем и заново создаём com-объект MakeReport", e);
            }

            ReleaseComObject();
            lib = CreateComObject();
        }

        /// <summary>
        /// With debug enabled the result is 3, with only info enabled it is 2, and otherwise it is
        /// 1, so errors are always logged.
        /// </summary>
        private static int GetLogType()
        {
            var logLevel = ltError; // ошибки всегда
            if (log.IsDebugEnabled)
                logLevel = ltDebug;
            else if (log.IsInfoEnabled)
                logLevel = ltInfo;
            return logLevel;
        }

        /// <summary>
        /// Empty input starts a new "xml" root. Otherwise the input is parsed, and malformed XML
        /// throws inside the delegate, reaching Fail. TemplateDir is added as the root's last
        /// child, and the result is serialized without indentation.
        /// </summary>
        private static string InjectPaths(string paramXml)
        {
            XDocument doc;
            if (string.IsNullOrEmpty(paramXml))
                doc = new XDocument(new XElement("xml"));
            else
                doc = XDocument.Parse(paramXml);
            doc.Root.Add(new XElement("TemplateDir", _templatePath));
            return doc.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Unlike Init, this takes its log level from log4net. Exceptions other than
        /// InvalidCastException leave the method without the object being stored in lib.
        /// </summary>
        private static IMakeReport CreateComObject()
        {
            IMakeReport lib = new MakeRepClass();
            try
            {
                var extended = (IMainTenance)lib;
                InitReportObject(extended, -1);
                return lib;
            }
            catch (InvalidCastException)
            {
            }
            return lib;
        }

        /// <summary>
        /// The exception is not inspected. The object is dropped so that the next call starts with
        /// a new one.
        /// </summary>
        private static void Fail(Exception obj)
        {
            ReleaseComObject();
        }

        /// <summary>
        /// With the setting off, the object stays alive between calls and keeps any data the
        /// reports store in it.
        /// </summary>
        private static void AutoRelease()
        {
            if (_autoRelease)
                ReleaseComObject();
        }

        /// <summary>
        /// lib is cleared before Marshal.ReleaseComObject is called, so it is null even when the
        /// release throws; such errors are only logged.
        /// </summary>
        private static void ReleaseComObject()
        {
            var obj = lib;
            if (obj == null)
                return;

            lib = null;
            try
            {
                Marshal.ReleaseComObject(obj);
            }
            catch (Exception e)
            {
                log.Warn("Ошибка при освобождении COM-объекта", e);
            }
        }
    }
}
