/*
 * Runs the registered checks of one category against a context and collects their findings. A test
 * is skipped when its category flags share no bit with the request or when it needs a schema,
 * metadata model or repository that the context lacks. A throwing test becomes one critical result
 * instead of ending the run, and results are kept only if they reach the target severity and,
 * under a table filter, name a listed table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers
{
    /// <summary>
    /// Обеспечивает анализ различных аспектов карточек переписки.
    /// </summary>
    public sealed class Analyzer : IAnalyzer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ITestRepository _testRepository;

        public Analyzer(ITestRepository testRepository)
        {
            _testRepository = testRepository;
        }

        public IList<TestResult> Analyze(TestCategory category, TestContext context)
        {
            IList<IMetadataTest> tests = _testRepository.GetTests(category);
            List<TestResult> collectedResults = new List<TestResult>();
            // Stays null when no filter is set; a non-null but empty OnlyTables yields an empty
            // set, so every result is dropped.
            HashSet<string> onlyTables = null;
            if (context.OnlyTables != null)
            {
                onlyTables = new HashSet<string>();
                foreach (string tableName in context.OnlyTables)
                {
                    // Both sides are upper-cased with the invariant culture, so filter "orders"
                    // keeps a result for table "Orders".
                    onlyTables.Add(tableName.ToUpperInvariant());
                }
            }

            foreach (IMetadataTest test in tests)
            {
                if ((test.Category & category) == 0)
                    continue;

                if (test.RequireDatabaseSchema && context.DatabaseSchema == null)
                    continue;

                if (test.RequireMetadata && context.MetadataModel == null)
                    continue;

                if (test.RequireRepository && context.Repository == null)
                    continue;

                log.InfoFormat("Выполняется проверка {0}", test.ID);
                IList<TestResult> results;
                try
                {
                    results = test.Check(context);
                }
                catch (Exception exc)
                {
                    log.Error("Исключение в тесте " + test.ID, exc);
                    // This result has no table name, so an active table filter drops it.
                    results = new List<TestResult>
                    {
                        TestResult.AttributeTestResult(test.ID, Severity.Critical, null, null, null, null, "Исключение в тесте", exc.Message)
                    };
                }

                foreach (TestResult result in results)
                {
                    // Results below the target are dropped; equal severity is kept.
                    if (result.Severity < context.TargetSeverity)
                        continue;

                    if (onlyTables != null)
                    {
                        if (string.IsNullOrEmpty(result.TableName) || !onlyTables.Contains(result.TableName.ToUpperInvariant()))
                            continue;
                    }

                    collectedResults.Add(result);
                }
            }

            return collectedResults;
        }
    }
}
