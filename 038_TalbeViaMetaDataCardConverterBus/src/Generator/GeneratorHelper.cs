/*
 * Builds the dependency-injection setup for the converter: a Unity container that binds the
 * processing services to their implementations and picks the database and metadata providers by
 * the configured provider type, plus the repository of tests. CreateTestRepository runs first, and
 * its result is passed into CreateProvidersContainer, which registers it as an instance next to
 * the options. Services resolved from the returned container, such as Processor or IAnalyzer, can
 * then receive both.
 */
using System.Reflection;
using System.Xml.Serialization;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Patches;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Providers;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.MSSQL;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Providers.Oracle;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Tests;
using TalbeVia.MetaData.CardConverter.Generator;
using TalbeVia.Server.Repository;
using Microsoft.Practices.Unity;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Generator
{
    public static class GeneratorHelper
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Options and testRepository are registered as instances, so every resolve yields those
        /// same objects, while types registered without a lifetime manager are created anew on each
        /// resolve. An unknown provider type throws, so no container is returned without a database
        /// and metadata provider.
        /// </summary>
        public static IUnityContainer CreateProvidersContainer(Options options, ITestRepository testRepository)
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterInstance(options);
            container.RegisterType<IConsole, StandardConsole>();
            container.RegisterType<Processor>();
            container.RegisterType<IRepositoryGenerator, RepositoryGenerator>();
            container.RegisterInstance(testRepository);
            container.RegisterType<IAnalyzer, Analyzer>();
            container.RegisterType<IReportBuilder, ReportBuilder>();
            container.RegisterType<IXmlExporter, XmlExporter>();
            container.RegisterType<IPatcher, Patcher>();

            // The match is exact and case-sensitive, so "mssql" or null falls through to the
            // exception.
            if (options.ProviderType == "MSSQL")
            {
                container.RegisterType<IDatabaseProvider, Providers.MSSQL.DatabaseProvider>();
                // Both branches bind the same two interfaces and differ only in provider namespace
                // and model type argument, so another provider needs another branch here.
                container.RegisterType<IMetadataProvider, MetadataProviderBase<MSSqlMetaDataModel, Providers.MSSQL.LowLevelMetaModel<MSSqlMetaDataModel>>>();
            }
            else if (options.ProviderType == "Oracle")
            {
                container.RegisterType<IDatabaseProvider, Providers.Oracle.DatabaseProvider>();
                container.RegisterType<IMetadataProvider, MetadataProviderBase<OracleMetaDataModel, Providers.Oracle.LowLevelMetaModel<OracleMetaDataModel>>>();
            }
            else
            {
                // The message puts the rejected value first, then the two accepted ones.
                throw new GeneratorException(log, "Неожиданный провайдер данных `{0}`. Допустимые значения: {1}, {2}.", options.ProviderType, "MSSQL", "Oracle");
            }

            return container;
        }

        /// <summary>
        /// Fills a new repository with the checks, each tagged with a category and an identifier
        /// string.
        /// </summary>
        public static ITestRepository CreateTestRepository()
        {
            TestRepository testRepository = new TestRepository();

            testRepository.Register<U001>(TestCategory.MetadataUpdate, "U001");
            testRepository.Register<U002>(TestCategory.MetadataUpdate, "U002");
            testRepository.Register<U003>(TestCategory.MetadataUpdate, "U003");

            testRepository.Register<D001>(TestCategory.DatabaseBasic, "D001");
            testRepository.Register<D002>(TestCategory.DatabaseBasic, "D002");
            testRepository.Register<D003>(TestCategory.DatabaseBasic, "D003");
            testRepository.Register<D004>(TestCategory.DatabaseBasic, "D004");
            testRepository.Register<D005>(TestCategory.DatabaseBasic, "D005");
            testRepository.Register<D006>(TestCategory.DatabaseBasic, "D006");

            // In this group the identifier strings drop the class-name prefix, unlike the other
            // groups, where they equal the class name.
            testRepository.Register<MA010>(TestCategory.MetadataBasic, "010");
            testRepository.Register<MA030>(TestCategory.MetadataBasic, "030");
            testRepository.Register<MA040>(TestCategory.MetadataBasic, "040");
            testRepository.Register<MA050>(TestCategory.MetadataBasic, "050");
            testRepository.Register<MA090>(TestCategory.MetadataBasic, "090");
            testRepository.Register<MA005>(TestCategory.MetadataBasic, "005");
            testRepository.Register<MA120>(TestCategory.MetadataBasic, "120");
            testRepository.Register<M001>(TestCategory.MetadataBasic, "M001");

            testRepository.Register<R001>(TestCategory.RepositoryBasic, "R001");
            testRepository.Register<R002>(TestCategory.RepositoryBasic, "R002");
            testRepository.Register<R003>(TestCategory.RepositoryBasic, "R003");
            testRepository.Register<R004>(TestCategory.RepositoryBasic, "R004");
            testRepository.Register<R005>(TestCategory.RepositoryBasic, "R005");

            return testRepository;
        }
    }
}
