/*
 * Console entry point that picks one of two card-conversion paths from the GenerationRepository
 * app setting and reports the result through the log, the console and the process exit code. The
 * setting is upper-cased before the comparisons, so "View" and "Metadata" match whatever their
 * case. VIEW runs ConvertCards on the business-logic Processor. METADATA builds options from the
 * command line, then a test repository and a Unity container from which a Processor is resolved
 * and executed. Any exception ends the process with code 1; otherwise it exits with 0.
 */
using System;
using System.Configuration;
using TalbeVia.CommonTypes.Utils;
using log4net;
using Microsoft.Practices.Unity;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Generator;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;

namespace TalbeVia.CardConverter
{
    internal static class Runner
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Exit codes passed to Environment.Exit: 0 after a full run, 1 after any caught exception.
        /// </summary>
        private const int SuccessCode = 0;
        private const int GeneralErrorCode = 1;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                log.InfoFormat("Версия {0}, GenerationRepository `{1}`, время {2:o}",
                        CommonUtils.GetAssemblyBuildVersion(typeof(Runner).Assembly),
                        ConfigurationManager.AppSettings["GenerationRepository"],
                        DateTime.Now
                    );
                // If the setting is absent, ToUpper throws a NullReferenceException, which the
                // catch below turns into exit code 1.
                string generationRepository = ConfigurationManager.AppSettings["GenerationRepository"].ToUpper();
                bool isDatabaseGeneration = generationRepository == "VIEW";
                bool isMetaDataGeneration = generationRepository == "METADATA";

                if (isDatabaseGeneration)
                {
                    TalbeVia.MetaData.CardConverter.BusinessLogic.Processor converter = new TalbeVia.MetaData.CardConverter.BusinessLogic.Processor();
                    converter.ConvertCards();
                }
                else if (isMetaDataGeneration)
                {
                    RunGenerator(args);
                }
                else
                {
                    // Any value other than VIEW or METADATA lands here, and the catch below
                    // handles it like any other failure.
                    throw new GeneratorException(
                        log,
                        "Неверно задано значение параметра GenerationRepository в конфигурационном файле. Возможные значения: View, Metadata"
                    );
                }
            }
            catch (Exception exc)
            {
                log.Error("Возникло необработанное исключение: ", exc);
                Console.WriteLine("При выполнении программы возникли ошибки");
                // Exit ends the process here, so the success message below is never printed after
                // an error.
                Environment.Exit(GeneralErrorCode);
            }
            
            Console.WriteLine("Выполнение программы успешно завершено");
            Environment.Exit(SuccessCode);
        }

        private static void RunGenerator(string[] args)
        {
            Options options = new Options(args, new TalbeVia.MetaData.CardConverter.Generator.StandardConsole());
            var testRepository = GeneratorHelper.CreateTestRepository();
            // The container is built from the parsed options and the test repository, so the
            // Processor resolved next gets its dependencies from them.
            var container = GeneratorHelper.CreateProvidersContainer(options, testRepository);
            Processor processor = container.Resolve<Processor>();
            processor.Execute();
        }
    }
}
