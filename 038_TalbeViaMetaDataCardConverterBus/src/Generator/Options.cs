/*
 * Builds the generator's run settings from two sources in a fixed order: application settings
 * first, then command-line arguments, which overwrite anything the settings supplied. A private
 * cursor class walks the argument array so that option handlers can consume a following value, or
 * step back when an optional value turns out to be the next switch. After parsing, an empty
 * command set defaults to generating from tables. The provider name is then reduced to one of two
 * canonical spellings, or construction fails. File paths that were not given fall back to fixed
 * names in the application base directory.
 */
using System;
using System.IO;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Generator
{
    public sealed class Options
    {
        /// <summary>
        /// One logger shared by all instances; it is also handed to LoggedException so thrown
        /// errors are logged through it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every setter is private, so values come only from the constructor's two passes, and an
        /// argument overrides a setting read earlier.
        /// </summary>
        public string ServerName { get; private set; }
        public string DatabaseName { get; private set; }
        public string Port { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string ProviderType { get; private set; }
        /// <summary>
        /// Switches OR their flags into this value, so several commands can be requested at once;
        /// zero means none was given.
        /// </summary>
        public Command Command { get; private set; }
        public string ViewFilter { get; private set; }
        public string TableFilter { get; private set; }
        public bool FixMetaData { get; private set; }
        public bool IgnoreWrongDB { get; private set; }
        public bool IgnoreSchemaErrors { get; private set; }
        public string RepositorySuffix { get; private set; }
        public bool IntegratedSecurityEnabled { get; private set; }
        public int ConnectionTimeout { get; private set; }
        public bool NoPatches { get; private set; }
        public bool CustomizeCoreObjects { get; private set; }
        public bool EnableMethodCompatibilityCheck { get; private set; }
        public bool StrictInheritance { get; private set; }

        /// <summary>
        /// A null backing field means no file was given, and the getter then builds the default
        /// path on every read.
        /// </summary>
        private string _importFile;
        public string ImportFile
        {
            get { return _importFile ?? GetAbsolutePath("metadata.xml"); }
            private set { _importFile = value; }
        }

        private string _exportFile;
        public string ExportFile
        {
            // The export default is the same file name as the import default, so both resolve to
            // one path unless one is set explicitly.
            get { return _exportFile ?? GetAbsolutePath("metadata.xml"); }
            private set { _exportFile = value; }
        }

        private string _reportFile;
        public string ReportFile
        {
            get { return _reportFile ?? GetAbsolutePath("RGenReport.txt"); }
            private set { _reportFile = value; }
        }

        /// <summary>
        /// Resolves against the AppDomain's ApplicationBase rather than the current working
        /// directory; for example, a base of C:\app\ yields C:\app\metadata.xml.
        /// </summary>
        private static string GetAbsolutePath(string fileName)
        {
            var baseDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            return Path.Combine(baseDirectory, fileName);
        }

        /// <summary>
        /// Cursor over the raw arguments; handlers share it so that a value they consume is never
        /// seen again as a switch.
        /// </summary>
        private sealed class ArgumentsReader
        {
            private readonly string[] _args;
            private int _argIndex;
            public ArgumentsReader(string[] args)
            {
                _args = args;
                _argIndex = 0;
            }
            public string GetNextArgument()
            {
                // Returns null past the end, so a value option given as the last token, such as a
                // trailing -s, sets its property to null.
                return _argIndex < _args.Length ? _args[_argIndex++] : null;
            }
            /// <summary>
            /// Each caller invokes this right after a non-null read, so it un-reads exactly that
            /// one token.
            /// </summary>
            public void Retreat()
            {
                _argIndex--;
            }
        }

        public Options(string[] args, IConsole console)
        {
            // Settings are read before arguments so that arguments win, the default command is
            // applied only after parsing so any explicit command switch suppresses it, and the
            // provider check comes last so it covers both sources.
            ReadConfiguration();
            ParseArguments(args, console);
            if (Command == 0) Command = Command.Generate | Command.ParseTables;
            CheckProviderType();
        }

        private void ReadConfiguration()
        {
            string database = AppSettingsHelper.GetAppSettingsString("Database");
            if (!string.IsNullOrEmpty(database))
            {
                // One part sets only the server; with two or more, the first is the database and
                // the second the server. For example, Sales:db01:1433 gives database Sales, server
                // db01 and port 1433, and any part after the third is ignored.
                string[] dbInfo = database.Split(':');
                if (dbInfo.Length == 1)
                {
                    ServerName = dbInfo[0];
                }
                else
                {
                    DatabaseName = dbInfo[0];
                    ServerName = dbInfo[1];
                    if (dbInfo.Length > 2) Port = dbInfo[2];
                }
            }
            UserName = AppSettingsHelper.GetAppSettingsString("ServerLogin");
            Password = AppSettingsHelper.GetAppSettingsString("ServerPassword");
            ProviderType = AppSettingsHelper.GetAppSettingsString("DataProvider");
            RepositorySuffix = AppSettingsHelper.GetAppSettingsString("NewRepository", "NewRepository.xml");
            IgnoreSchemaErrors = AppSettingsHelper.GetAppSettingsBool("SuppressValidationError");
            EnableMethodCompatibilityCheck = AppSettingsHelper.GetAppSettingsBool("EnableMethodCompatibilityCheck", true);
            IntegratedSecurityEnabled = AppSettingsHelper.GetAppSettingsBool("ServerWindowsAuthentication");
            ConnectionTimeout = AppSettingsHelper.GetAppSettingsInt("ConnectionTimeout");
            CustomizeCoreObjects = AppSettingsHelper.GetAppSettingsBool("CustomizeCoreObjects");
            StrictInheritance = AppSettingsHelper.GetAppSettingsBool("StrictInheritance");
        }

        private void ParseArguments(string[] args, IConsole console)
        {
            // Logs only the count of arguments, not their values.
            if (args.Length > 0) log.InfoFormat("Аргументы {0}", args.Length);
            var argumentsReader = new ArgumentsReader(args);
            string text;
            // Every matched case ends with continue, so falling out of the switch means the token
            // matched nothing.
            while ((text = argumentsReader.GetNextArgument()) != null)
            {
                switch (text)
                {
                    case "-s":
                    case "-server":
                        // Value options take the next token unconditionally, even one starting
                        // with a dash: with -s -db x, ServerName becomes -db and x is then
                        // rejected as unknown.
                        ServerName = argumentsReader.GetNextArgument();
                        continue;
                    case "-db":
                        DatabaseName = argumentsReader.GetNextArgument();
                        continue;
                    case "-u":
                    case "-user":
                    case "-login":
                        UserName = argumentsReader.GetNextArgument();
                        continue;
                    case "-p":
                    case "-pwd":
                    case "-password":
                        Password = argumentsReader.GetNextArgument();
                        continue;
                    case "-provider":
                        ProviderType = argumentsReader.GetNextArgument();
                        continue;
                    case "-view-filter":
                        ViewFilter = argumentsReader.GetNextArgument();
                        continue;
                    case "-table-filter":
                        TableFilter = argumentsReader.GetNextArgument();
                        continue;
                    // Each flag has an on and an off form, and the last one given wins; the off
                    // forms can also clear a value that came from settings, such as
                    // IgnoreSchemaErrors.
                    case "-fix-metadata":
                        FixMetaData = true;
                        continue;
                    case "-no-fix-metadata":
                        FixMetaData = false;
                        continue;
                    case "-ignore-wrong-db":
                        IgnoreWrongDB = true;
                        continue;
                    case "-no-ignore-wrong-db":
                        IgnoreWrongDB = false;
                        continue;
                    case "-ignore-schema-errors":
                        IgnoreSchemaErrors = true;
                        continue;
                    case "-no-ignore-schema-errors":
                        IgnoreSchemaErrors = false;
                        continue;
                    case "-integrated-security":
                        IntegratedSecurityEnabled = true;
                        continue;
                    case "-no-integrated-security":
                        IntegratedSecurityEnabled = false;
                        continue;
                    case "-connection-timeout":
                        // A missing value leaves the timeout unchanged without a message. A
                        // non-numeric or non-positive value, such as 0, is reported to the log and
                        // the console, and parsing continues with the previous timeout.
                        text = argumentsReader.GetNextArgument();
                        if (text != null)
                        {
                            int parsedValue;
                            if (int.TryParse(text, out parsedValue) && parsedValue > 0)
                            {
                                ConnectionTimeout = parsedValue;
                            }
                            else
                            {
                                log.WarnFormat("Неверный аргумент для таймаута: `{0}`", text);
                                console.WriteLine(string.Format("Неверный аргумент для таймаута: `{0}`", text));
                            }
                        }
                        continue;
                    case "-np":
                    case "-no-patches":
                        NoPatches = true;
                        continue;
                    case "-a":
                    case "-analyze":
                        Command = Command | Command.Analyze;
                        continue;
                    case "-g":
                    case "-generate":
                        Command = Command | Command.Generate;
                        continue;
                    case "-v":
                    case "-parse-views":
                        Command = Command | Command.ParseViews;
                        continue;
                    case "-t":
                    case "-parse-tables":
                        Command = Command | Command.ParseTables;
                        continue;
                    case "-i":
                    case "-import-metadata":
                        Command = Command | Command.ImportMetaData;
                        // The file value is optional. A blank token is logged and consumed. A
                        // token starting with a dash is stepped back over so the loop handles it
                        // as the next switch. Any other token becomes the file, so -i -g imports
                        // from the default file and also generates. A file name that begins with a
                        // dash cannot be given here.
                        text = argumentsReader.GetNextArgument();
                        if (text != null)
                        {
                            if (text.Trim().Length == 0)
                            {
                                log.Warn("Пустой аргумент для команды импорта");
                            }
                            else if (text[0] == '-')
                            {
                                argumentsReader.Retreat();
                            }
                            else
                            {
                                ImportFile = text;
                            }
                        }
                        continue;
                    case "-e":
                    case "-export-metadata":
                        Command = Command | Command.ExportMetaData;
                        // Same optional-value handling as the import switch, applied to the export
                        // file.
                        text = argumentsReader.GetNextArgument();
                        if (text != null)
                        {
                            if (text.Trim().Length == 0)
                            {
                                log.Warn("Пустой аргумент для команды экспорта");
                            }
                            else if (text[0] == '-')
                            {
                                argumentsReader.Retreat();
                            }
                            else
                            {
                                ExportFile = text;
                            }
                        }
                        continue;
                    case "-h":
                    case "-help":
                    case "-?":
                        // Printing help does not stop parsing: later arguments are still processed
                        // and construction continues.
                        console.WriteLine("Commands: -a -analyze -g -generate -v -parse-views -t -parse-tables\n" +
                            "  -i -import-metadata [FILE] -e -export-metadata [FILE]\n" +
                            "Options: -s -server SERVER -db DBNAME -u -user -login USERNAME\n" +
                            "  -p -pwd -password PWD -provider MSSQL|Oracle -view-filter REGEXP\n" +
                            "  -table-filter REGEXP -fix-metadata -no-fix-metadata -ignore-wrong-db\n" +
                            "  -no-ignore-wrong-db -ignore-schema-errors -no-ignore-schema-errors\n" +
                            "  -integrated-security -no-integrated-security -connection-timeout SECONDS\n" +
                            "  -no-patches -np\n" +
                            "  -h -? -help\n");
                        continue;
                }

                // Reached only for an unrecognised token; it is written to the console and then
                // thrown, which aborts construction.
                console.WriteLine("Неизвестный аргумент: " + text);
                throw new LoggedException("Неизвестный аргумент: " + text, log);
            }
        }

        private void CheckProviderType()
        {
            // Matching ignores case and the canonical spelling is stored, so mssql becomes MSSQL.
            // A null or empty provider matches neither branch and throws.
            if ("MSSQL".Equals(ProviderType, StringComparison.OrdinalIgnoreCase))
            {
                ProviderType = "MSSQL";
            }
            else if ("Oracle".Equals(ProviderType, StringComparison.OrdinalIgnoreCase))
            {
                ProviderType = "Oracle";
            }
            else
            {
                throw new LoggedException(
                    string.Format("Неизвестный тип провайдера: {0}. Возможные значения: {1}, {2}",
                        ProviderType, "MSSQL", "Oracle"),
                    log);
            }
        }
    }
}
