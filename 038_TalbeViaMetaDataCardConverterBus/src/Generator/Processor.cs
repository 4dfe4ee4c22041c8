/*
 * Runs one conversion pass over a database's card metadata, driven by the command flags in
 * Options. It loads the live database schema first, then takes the metadata model either from an
 * XML import file or from the database. It checks that model with the analyzer, and can generate a
 * repository and check that as well. It always writes a report of all findings, and can then save
 * the imported model, export to XML, and apply patches. Each step is logged and echoed to the
 * console, and the steps run in a fixed order.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Generator
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml;

    using log4net;

    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
    using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;
    using TalbeVia.Server.Repository;

    /// <summary>
    /// Процессор для запуска операций репозитория.
    /// </summary>
    public sealed class Processor
    {
        /// <summary>
        /// Логирование.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Содержит параметры выполнения.
        /// </summary>
        private readonly Options _options;

        /// <summary>
        /// Содержит поставщик метаданных.
        /// </summary>
        private readonly IMetadataProvider _metadataProvider;

        /// <summary>
        /// Содержит генератор.
        /// </summary>
        private readonly IRepositoryGenerator _generator;

        /// <summary>
        /// Содержит выгрузчик репозитория.
        /// </summary>
        private readonly IXmlExporter _xmlExporter;

        /// <summary>
        /// Содержит анализатор репозитория.
        /// </summary>
        private readonly IAnalyzer _analyzer;

        /// <summary>
        /// Содержит построитель отчётов.
        /// </summary>
        private readonly IReportBuilder _reportBuilder;

        /// <summary>
        /// Содержит консоль.
        /// </summary>
        private readonly IConsole _console;

        /// <summary>
        /// Содержит патчер.
        /// </summary>
        private readonly IPatcher _patch;

        /// <summary>
        /// Инициализация процессора.
        /// </summary>
        /// <param name="options">Параметры.</param>
        /// <param name="provider">Провайдер метаданных.</param>
        /// <param name="generator">Генератор.</param>
        /// <param name="xmlExporter">Выгрузчик репозитория.</param>
        /// <param name="analyzer">Анализатор.</param>
        /// <param name="reportBuilder">Построитель отчётов.</param>
        /// <param name="console">Консоль.</param>
        /// <param name="patch">Патчер.</param>
        public Processor(Options options, IMetadataProvider provider, IRepositoryGenerator generator,
                         IXmlExporter xmlExporter,IAnalyzer analyzer,
                         IReportBuilder reportBuilder, IConsole console, IPatcher patch)
        {
            // Stores the collaborators as given; Execute is the only public entry point and uses
            // all of them.
            this._options = options;
            this._metadataProvider = provider;
            _generator = generator;
            this._xmlExporter = xmlExporter;
            _analyzer = analyzer;
            this._reportBuilder = reportBuilder;
            _console = console;
            this._patch = patch;
        }

        /// <summary>
        /// Метод выполнения команды.
        /// </summary>
        public void Execute()
        {
            log.Debug(@"Execute: вход");

            log.Info(@"Загрузка схемы базы данных");
            this._console.WriteLine(@"Загрузка схемы базы данных");

            DatabaseSchema databaseSchema;
            try
            {
                // The live schema is loaded before anything else, because both the import check
                // and every analysis compare against it.
                databaseSchema = this._metadataProvider.GetDatabaseSchema();
            }
            catch (AuthenticationException e)
            {
                // An authentication failure is shown on the console and then rethrown unchanged,
                // so the run stops before any metadata is touched.
                this._console.WriteLine(e.Message);
                throw;
            }

            log.Info(@"Загрузка схемы базы данных - [OK]");

            bool doSaveMetaData = false;
            MetadataModel metadataModel;

            if ((this._options.Command & Command.ImportMetaData) != 0)
            {
                log.Info(@"Загрузка метаданных из файла");
                this._console.WriteLine(@"Загрузка метаданных из файла");

                DatabaseSchema importedDatabaseSchema;
                using ( var reader = new XmlTextReader(File.OpenRead(this._options.ImportFile)) )
                {
                    // With the resolver set to null, the reader does not fetch external DTDs or
                    // entities named in the import file.
                    reader.XmlResolver = null;
                    this._xmlExporter.LoadFromXml(reader, out importedDatabaseSchema, out metadataModel);
                }
                // Saving the imported model is allowed only when every table, column and view in
                // the file's schema exists in the live database.
                doSaveMetaData = DatabaseSchemasMatch(databaseSchema, importedDatabaseSchema);

                // IgnoreWrongDB forces the save even when that schema check fails; the mismatch is
                // logged only as a warning.
                if (!doSaveMetaData && _options.IgnoreWrongDB)
                {
                    log.Warn(@"Импорт схемы: игнорирование несоответствия схем БД");
                    doSaveMetaData = true;
                }

                log.Info(@"Загрузка метаданных из файла - [OK]");
            }
            else
            {
                log.Info(@"Загрузка метаданных из базы данных");
                this._console.WriteLine(@"Загрузка метаданных из базы данных");

                metadataModel = this._metadataProvider.GetMetadataModel();

                log.Info(@"Загрузка метаданных из базы данных - [OK]");
            }

            log.Info(@"Проверка корректности метаданных");
            this._console.WriteLine(@"Проверка корректности метаданных");

            // This first analysis covers metadata only; the repository slot is null because
            // nothing has been generated yet. A null table list means all tables are checked.
            var testCategory = GetTestCategoryToRun();
            var includedTables = GetFilteredTables(metadataModel);
            IEnumerable<TestResult> analyzeResult = _analyzer.Analyze(
                testCategory, 
                new TestContext(
                    databaseSchema, 
                    metadataModel, 
                    null,
                    Severity.Warning,
                    includedTables));
            if (analyzeResult.Any())
            {
                log.InfoFormat(@"Проверка корректности метаданных - [{0} замечаний]", analyzeResult.Count());
            }
            else
            {
                log.Info(@"Проверка корректности метаданных - [ОК]");
            }

            if ((this._options.Command & Command.Generate) != 0)
            {
                log.Info(@"Генерация репозитория");
                this._console.WriteLine(@"Генерация репозитория");

                RepositoryClass repository = this.GenerateRepository(metadataModel);
               
                log.Info(@"Генерация репозитория - [OK]");

                log.Info(@"Проверка корректности репозитория");
                this._console.WriteLine(@"Проверка корректности репозитория");

                // RepositoryBasic always runs, and RepositoryAdvanced is added only under Analyze.
                // For example, Generate alone gives RepositoryBasic, and Generate|Analyze gives
                // RepositoryBasic|RepositoryAdvanced.
                testCategory = TestCategory.RepositoryBasic | ((_options.Command & Command.Analyze) != 0 ? TestCategory.RepositoryAdvanced : TestCategory.None);

                var repositoryResult = _analyzer.Analyze(testCategory, new TestContext(databaseSchema, metadataModel, repository, Severity.Warning, null));
                // Concat is deferred, so the combined sequence of metadata and repository findings
                // is enumerated later by the report builder.
                analyzeResult = analyzeResult.Concat(repositoryResult);
                foreach (var r in repositoryResult)
                {
                    // Only Critical findings stop the run here; Error and Warning findings are
                    // just reported.
                    if (r.Severity == Severity.Critical)
                    {
                        log.ErrorFormat(@"{0} {1}: entity `{2}`, attribute `{3}`, table `{4}`, column `{5}`: {6}. {7}", r.TestID, r.Severity, r.EntityName, r.AttributeName, r.TableName, r.ColumnName, r.Text, r.DetailedDescription);
                        if (this._options.IgnoreSchemaErrors)
                        {
                            // With IgnoreSchemaErrors set, the loop ends at the first Critical
                            // finding and execution continues. Any later findings are not logged
                            // one by one here, but they stay in the report.
                            break;
                        }
                        // The report is written before the exception, so the findings exist on
                        // disk even though the import save, export and patches never run.
                        this._reportBuilder.CreateReport(analyzeResult, this._options.ReportFile);
                        throw new LoggedException(@"Критическая ошибка в репозитории", log);
                    }
                }

                if (repositoryResult.Any())
                {
                    log.InfoFormat(@"Проверка корректности репозитория - [{0} замечаний]", repositoryResult.Count);
                }
                else
                {
                    log.Info(@"Проверка корректности репозитория - [OK]");
                }
            }

            log.Info(@"Сохранение отчёта о проверках корректности данных");
            // The notice appears only when some finding is Error or Critical. The report itself is
            // written in every case.
            if(analyzeResult.Any(res => res.Severity == Severity.Error || res.Severity == Severity.Critical))
            {
                _console.WriteLine("");
                _console.WriteLine("Есть существенные замечания к корректности данных");
                _console.WriteLine(String.Format("Посмотрите отчет в файле {0}.", Path.GetFileName(_options.ReportFile)));
                _console.WriteLine("");
            }
            this._console.WriteLine(@"Сохранение отчёта о проверках корректности данных");
            this._reportBuilder.CreateReport(analyzeResult, this._options.ReportFile);
            log.Info(@"Сохранение отчёта о проверках корректности данных - [OK]");

            if ((this._options.Command & Command.ImportMetaData) != 0)
            {
                // This is reached only if no Critical repository finding stopped the run, or such
                // findings were ignored.
                if (doSaveMetaData)
                {
                    log.Info(@"Сохранение метаданных в базе данных");
                    this._console.WriteLine(@"Сохранение метаданных в базе данных");

                    this._metadataProvider.SaveMetadataModel(metadataModel);
                    log.Info(@"Сохранение метаданных в базе данных - [OK]");
                }
                else
                {
                    log.Info(@"Сохранение метаданных в базе данных отменено");
                    this._console.WriteLine(@"Сохранение метаданных в базе данных отменено");
                }
            }

            if ((this._options.Command & Command.ExportMetaData) != 0)
            {
                log.Info(@"Экспорт метаданных в файл");
                this._console.WriteLine(@"Экспорт метаданных в файл");

                // The export writes the live database schema together with the current model,
                // which may be the imported one. File.CreateText overwrites an existing file.
                using ( XmlTextWriter writer = new XmlTextWriter(File.CreateText(this._options.ExportFile)) )
                {
                    this._xmlExporter.SaveToXml(writer, databaseSchema, metadataModel);
                }

                log.Info(@"Экспорт метаданных в файл - [OK]");
            }

            // Patches are applied before the final repository version is loaded, so that load sees
            // the patched state. The load uses the public Instance, while generation uses
            // InternalInstance.
            if ( !this._options.NoPatches )
            {
                this._patch.ApplyPatches();

                log.Info(@"Загрузка репозитория");
                this._console.WriteLine(@"Загрузка репозитория");

                RGenRepositoryManager.Instance.LoadFinalVersion();
                log.Info("Загрузка репозитория - [OK?]");
            }

            log.Debug(@"Execute: выход");
        }

        /// <summary>
        /// Builds the table whitelist for metadata analysis from the TableFilter option.
        /// </summary>
        private string[] GetFilteredTables(MetadataModel model)
        {
            // Returning null, not an empty array, is how "no filter" is passed to TestContext.
            if (string.IsNullOrEmpty(_options.TableFilter)) return null; // по умолчанию анализируются все таблицы
            var tables = new List<string>();

            // The match is case-insensitive and unanchored, so any substring hit counts. For
            // example, "card" includes both "DOC_CARD" and "Cards".
            var filter = new Regex(_options.TableFilter, RegexOptions.IgnoreCase);
            foreach (var tableRow in model.LDTABLE)
            {
                // Only rows whose Type is "T" are considered; other LDTABLE rows are never
                // included.
                if (tableRow.Type != @"T") continue;
                if (filter.IsMatch(tableRow.Name))
                {
                    tables.Add(tableRow.Name);
                }
            }

            log.InfoFormat(@"GetFilteredTables: фильтр `{0}`, включено {1} таблиц", _options.TableFilter, tables.Count);

            // If nothing matches, this is an empty array rather than null.
            return tables.ToArray();
        }

        /// <summary>
        /// Checks that the imported schema is contained in the live one, in one direction only:
        /// objects that exist only in the database do not cause a mismatch.
        /// </summary>
        private static bool DatabaseSchemasMatch(DatabaseSchema databaseSchema, DatabaseSchema importedDatabaseSchema)
        {
            // Tables are checked first, then columns, then views. The method returns false at the
            // first missing object and logs only that one.
            foreach (var importedTable in importedDatabaseSchema.DBTable)
            {
                var dbTable = databaseSchema.DBTable.FindBySchemaTableName(
                    importedTable.Schema, 
                    importedTable.TableName);
                if (dbTable == null)
                {
                    log.ErrorFormat(@"Схемы баз данных не совпадают. В базе отсутствует таблица из схемы импорта {0}.{1}", importedTable.Schema, importedTable.TableName);
                    return false;
                }
            }
            foreach (var importedColumn in importedDatabaseSchema.DBColumn)
            {
                var dbColumn = databaseSchema.DBColumn.FindBySchemaColumnNameTableName(
                    importedColumn.Schema,
                    importedColumn.ColumnName,
                    importedColumn.TableName);
                if (dbColumn == null)
                {
                    log.ErrorFormat(@"Схемы баз данных не совпадают. В базе отсутствует столбец из схемы импорта {0}.{1}.{2}", importedColumn.Schema, importedColumn.TableName, importedColumn.ColumnName);
                    return false;
                }
            }
            foreach (var importedView in importedDatabaseSchema.DBView)
            {
                var dbView = databaseSchema.DBView.FindBySchemaViewName(
                    importedView.Schema,
                    importedView.ViewName);
                if (dbView == null)
                {
                    log.ErrorFormat(@"Схемы баз данных не совпадают. В базе отсутствует вьюха из схемы импорта {0}.{1}", importedView.Schema, importedView.ViewName);
                    return false;
                }
            }
            // An imported schema with no tables, columns or views also counts as a match.
            return true;
        }

        /// <summary>
        /// Builds the metadata test set from the command flags. MetaData is always included,
        /// GlobalMeta is added under Analyze, and MetadataUpdate is added under ImportMetaData. For
        /// example, Analyze|ImportMetaData gives MetaData|GlobalMeta|MetadataUpdate.
        /// </summary>
        private TestCategory GetTestCategoryToRun()
        {
            return TestCategory.MetaData | (_options.Command.HasFlag(Command.Analyze) ? TestCategory.GlobalMeta : TestCategory.None)
                 | (_options.Command.HasFlag(Command.ImportMetaData) ? TestCategory.MetadataUpdate : TestCategory.None);
        }

        /// <summary>
        /// Builds the repository in two phases around the XML-module conversion and returns the
        /// in-memory repository for analysis.
        /// </summary>
        private RepositoryClass GenerateRepository(MetadataModel metadataModel)
        {
            var manager = RGenRepositoryManager.InternalInstance;

            // Generation starts from the server version of the repository, which the generator
            // then fills from the metadata model.
            manager.LoadServerVersion();

            this._generator.Generate(manager.Repository, metadataModel);
            if (_options.IgnoreSchemaErrors)
            {
                // Invalid entities are removed before the conversion, so they never reach the XML
                // modules.
                manager.Repository.RemoveInvalidEntities();
            }

            manager.ConvertRepositoryToXmlModules();

            // The second generator phase works on the converted modules, so it has to follow
            // ConvertRepositoryToXmlModules.
            this._generator.GenerateXmlPhase(manager.XmlModules, metadataModel);

            // The version is calculated after all generation steps and before the modules are
            // saved.
            manager.CalculateVersion();
            manager.SaveXmlModules();

            return manager.Repository;
        }
    }
}
