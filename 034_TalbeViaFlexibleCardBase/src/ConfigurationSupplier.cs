/*
 * Builds two registries of view and controller types, keyed by name. The types are found by
 * reflection in the assemblies listed in an XML description file, and the work happens once, on
 * the first use of the single instance. Reading ControllerEntries or ViewEntries creates that
 * instance. Its constructor takes the file path from application settings and reads the version
 * attributes from the first element. It then loads the assembly named by each later element and
 * passes every type in it to ReadTypeInfo. A missing file ends the application through
 * ApplicationExitException, while read or parse errors are logged and keep whatever entries were
 * already added.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.Interfaces;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;


namespace TalbeVia.FlexibleCard.Base
{
    internal class ConfigurationSupplier
    {
        private const string DescriptionFileKey = "VisualLibraryDescription";

        private const string CurrentVersionAttr = "currentVersion";
        private const string MinVersionAttr = "minVersion";
        private const string PathAttr = "path";

        private static ConfigurationSupplier instanceRef;
        
        private System.Version currentVersionVal;
        private System.Version minVersionVal;

        /// <summary>
        /// The instance is created lazily on the first read, so the description file is parsed only
        /// when entries are first requested, not when the type loads.
        /// </summary>
        private static ConfigurationSupplier Instance
        {
            get
            {
                if (instanceRef == null)
                {
                    instanceRef = new ConfigurationSupplier();
                }
                return instanceRef;
            }
        }

        public static System.Collections.Generic.Dictionary<string, TalbeVia.FlexibleCard.Base.ControllerEntry> ControllerEntries {get { return Instance._controllerEntries; }}

        public static System.Collections.Generic.Dictionary<string, TalbeVia.FlexibleCard.Base.ViewEntry> ViewEntries {get { return Instance._viewEntries; }}

        private static System.Version CurrentVersion
        {
            get { return Instance.currentVersionVal; }
        }

        private static System.Version MinVersion
        {
            get { return Instance.minVersionVal; }
        }

        /// <summary>
        /// Keyed by the TypeName from the controller attribute and filled only by ReadTypeInfo
        /// while the constructor runs.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, TalbeVia.FlexibleCard.Base.ControllerEntry> _controllerEntries = new System.Collections.Generic.Dictionary<string, ControllerEntry>();
        private readonly System.Collections.Generic.Dictionary<string, TalbeVia.FlexibleCard.Base.ViewEntry> _viewEntries = new System.Collections.Generic.Dictionary<string, ViewEntry>();

        private ConfigurationSupplier()
        {
            LoadConfiguration();
        }

        private void LoadConfiguration()
        {
            var libraryDescriptionPath =
                AppSettingsHelper.GetAppSettingsString(DescriptionFileKey, string.Empty);

            // A value with no colon is treated as relative and resolved against the application
            // base directory. An empty setting therefore becomes the base directory itself, which
            // File.Exists rejects, so it still reaches the exit below.
            if (!libraryDescriptionPath.Contains(":")) //если полный путь не задан - то берём базовый относительный
                libraryDescriptionPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, libraryDescriptionPath);

            if (libraryDescriptionPath == string.Empty || !File.Exists(libraryDescriptionPath))
            {
                log.Error("Метод LoadConfiguration, файл с описанием библиотеки не найден");
                string message = TalbeViaResourceManager.Instance.GetString(
                    "MessagesGroup", "errVisualLibraryNotFound");
                throw new ApplicationExitException(message, log);
            }

            System.Xml.XmlReader m_reader = null;
            try
            {
                var textReader = new System.Xml.XmlTextReader(libraryDescriptionPath);
                // With a null resolver the reader does not fetch external DTDs or entities
                // referenced by the description file.
                textReader.XmlResolver = null;
                m_reader = textReader;

                // The first element carries the version attributes. If either attribute is
                // missing, new Version throws, the outer catch logs it, and no assemblies are
                // loaded.
                CommonUtils.MoveToNextElement(m_reader);
                string currentVersionStr = m_reader.GetAttribute(CurrentVersionAttr);
                currentVersionVal = new System.Version(currentVersionStr);
                string minVersionStr = m_reader.GetAttribute(MinVersionAttr);
                minVersionVal = new System.Version(minVersionStr);
                
                //читаем пути к сборкам и ищем в них подходящие стандартные типы
                //(view и controllers)
                //заполняем полученными данными словари
                while (CommonUtils.MoveToNextElement(m_reader))
                {
                    string assemplyPath = m_reader.GetAttribute(PathAttr);
                    // Assembly paths are relative to the folder of the description file, not the
                    // base directory. For example, a description at lib\desc.xml with path
                    // Views.dll gives lib\Views.dll.
                    assemplyPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(libraryDescriptionPath), assemplyPath);

                    try
                    {
                        System.Reflection.Assembly ass = System.Reflection.Assembly.LoadFrom(assemplyPath);
                        System.Type[] types = ass.GetTypes();
                        foreach (var type in types)
                        {
                            ReadTypeInfo(type);
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Any failure inside one assembly skips the rest of that assembly's types,
                        // and the loop goes on with the next element. This includes GetTypes
                        // throwing or ReadTypeInfo rejecting a type.
                        log.Warn("Метод LoadConfiguration, не удалось загрузить сборку: " + e.Message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Метод LoadConfiguration, ошибка при чтении библиотеки элементов: " + ex.Message);
            }
            finally
            {
                // Closing in finally releases the file even when parsing throws partway.
                if (m_reader != null)
                    m_reader.Close();
            }
        }

        private void ReadTypeInfo(System.Type type)
        {
            TalbeViaVisualControlAttribute viewAttribute =
                System.Attribute.GetCustomAttribute(type, typeof (TalbeViaVisualControlAttribute)) as
                    TalbeViaVisualControlAttribute; // грузим атрибуты о типе

            // The view attribute is checked first, so a type marked as both view and controller is
            // registered only as a view.
            if (viewAttribute != null)
            {
                if(!_viewEntries.ContainsKey(viewAttribute.TypeName)) //при наличии нескольких одинаковых вьюх в разных сборках будет загружен только первый экземпляр
                    _viewEntries.Add(viewAttribute.TypeName, new ViewEntry(type)); //и им же инстанс-создавательный класс
            }
            else
            {
                TalbeViaControllerAttribute controller = System.Attribute.GetCustomAttribute(type,
                                                                                            typeof (
                                                                                                TalbeViaControllerAttribute
                                                                                                )) as
                                                        TalbeViaControllerAttribute; // грузим атритуды о типе

                if (controller != null)
                {
                    // Unlike views, a duplicate controller name makes Add throw. ControllerEntry
                    // also throws when the type lacks the required constructor or check method.
                    // Either case ends the remaining types of this assembly through the caller's
                    // catch.
                    _controllerEntries.Add(controller.TypeName, new ControllerEntry(type));
                    //через конструкцию типа мы конструируем контроллеры
                    //и проверяем конструкцию методом, указанным для контроллера
                }
            }
        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
