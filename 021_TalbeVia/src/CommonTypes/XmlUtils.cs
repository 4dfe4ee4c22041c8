using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.CommonTypes {
    /// <summary>
    /// Служебный класс для работы с XML-документами
    /// </summary>
    internal class XmlUtils {
        /// <summary>
        /// Добавляет атрибут к XML-элементу
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-элемент</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="log">Экземпдяр класса для протоколирования</param>
        public static void AddAttribute(XmlDocument file, XmlNode elem, string attributeName, string attributeValue,
            ILog log) {
            XmlAttribute attr;
            // Looks the name up on the document, not on elem. XmlDocument has no attributes, so in
            // practice a new attribute is always created.
            if (file.Attributes != null && file.Attributes[attributeName] != null) {
                attr = file.Attributes[attributeName];
            }
            else {
                attr = file.CreateAttribute(attributeName);
            }
            attr.InnerText = attributeValue;
            // Append replaces an existing attribute of the same name on elem.
            elem.Attributes.Append(attr);
        }

        /// <summary>
        /// Добавляет к XML-элементу булевский атрибут
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-элемент</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="log">Экземпдяр класса для протоколирования</param>
        public static void AddBoolAttribute(XmlDocument file, XmlNode elem, string attributeName, bool attributeValue,
            ILog log) {
            // Writes "true" or "false" in lower case, the form the XML boolean type uses.
            AddAttribute(file, elem, attributeName, attributeValue.ToString().ToLower(), log);
        }

        /// <summary>
        /// Добавляет дочерний элемент к XML-элементу
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elemParent">XML-элемент</param>
        /// <param name="childName">Имя дочернего элемента</param>
        /// <param name="log"> Экземпдяр класса для протоколирования</param>
        /// <returns>Новый созданный элемент</returns>
        public static XmlNode AddChild(XmlDocument file, XmlNode elemParent, string childName, ILog log) {
            // The element is created in the empty namespace, even when the parent has a default
            // namespace.
            XmlNode newChild = file.CreateNode(XmlNodeType.Element, childName, "");
            elemParent.AppendChild(newChild);
            return newChild;
        }

		/// <summary>
        /// Создает пустой документ для записи значений поля folder таблицы repository
        /// </summary>
        /// <param name="repository">Имя репозитория, для которого создается XML-описание</param>
        /// <param name="log"> Экземпдяр класса для протоколирования</param>
        /// <returns>XML-документ с корневой нодой, равной имени репозитория</returns>
        public static XmlDocument CreateXMLRepositoryDocument(string repository, ILog log) {
            log.Debug("Метод CreateXMLRepositoryDocument(), вход");

            var rootDoc = new XmlDocument();
            // The repository name becomes the element name, so it must be a valid XML name or
            // LoadXml throws.
            rootDoc.LoadXml("<" + repository + "></" + repository + ">");
            // The declaration is inserted before the root so that it is the first node of the
            // document.
            var declaration = rootDoc.CreateXmlDeclaration("1.0", Encoding.UTF8.BodyName, null);
            var root = rootDoc.DocumentElement;

            rootDoc.InsertBefore(declaration, root);

            log.Debug("Метод CreateXMLRepositoryDocument(), выход");
            return rootDoc;
        }

        /// <summary>
        /// Загружает и обрабатывает XML-файл с заданным именем
        /// </summary>
        /// <param name="file">Имя XML-файла</param>
        /// <param name="title">Содержит назначении настроек, имеющихся в файле</param>
        /// <param name="log"> Экземпдяр класса для протоколирования</param>
        /// <returns>Корневой элемент XML-файла</returns>
        public static XmlNode LoadXml(string file, string title, ILog log) {
            log.DebugFormat("Метод LoadXml(), вход file=[{0}], title=[{1}]", file, title);

            if (string.IsNullOrEmpty(file)) {
                throw new XmlLoadingException("Не указан XML-файл " + title + "!", log);
            }

            // A path with no colon (no drive letter) is taken as relative and is joined to
            // ApplicationBase, which ends with a separator.
            if (file.IndexOf(':') < 0) {
                log.Debug("Путь к файлу приложения: '" + AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "'");
                file = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + file;
            }

            log.Debug("Имя файла  " + title + ": '" + file + "'");

            var xmlFile = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities while it
            // loads.
            xmlFile.XmlResolver = null;
            try {
                using (var reader = new StreamReader(file)) {
                    xmlFile.Load(reader);
                    reader.Close();
                }
            }
            catch (Exception e) {
                // Every read or parse failure, including a missing file, is wrapped so that
                // callers only need to handle XmlLoadingException.
                throw new XmlLoadingException("Не удалось прочитать XML-файл  " + title + "!", e, log);
            }

            log.Debug("Удаляются комментарии");
            // Comments are removed so that code walking ChildNodes sees only the configuration
            // content.
            RemoveComments(xmlFile);

            log.Debug("Метод LoadXml(), выход");
            return xmlFile.DocumentElement;
        }

        /// <summary>
        /// Загружает и обрабатывает созданный в памяти поток с конфигурацией
        /// </summary>
        /// <param name="stream"> Поток, созданный в памяти </param>
        /// <param name="title">Содержит назначении настроек, имеющихся в файле</param>
        /// <param name="log"> Экземпдяр класса для протоколирования</param>
        /// <returns> Корневой элемент XML-файла, хранящегося в потоке</returns>
        public static XmlNode LoadXml(Stream stream, string title, ILog log) {
            log.Debug(@"Метод LoadXml() from Stream");

            if (stream == null) {
                throw new XmlLoadingException(log, "LoadXml. Stream [{0}] is null", title);
            }

            var xmlFile = new XmlDocument();
            xmlFile.XmlResolver = null;
            try {
                // The stream is read from its current position and is left open for the caller.
                xmlFile.Load(stream);
            }
            catch (Exception ex) {
                throw new XmlLoadingException("Не удалось прочитать XML-поток", ex, log);
            }

            log.Debug("Удаляются комментарии");
            RemoveComments(xmlFile);

            log.Debug("Метод LoadXml(), выход");
            return xmlFile.DocumentElement;
        }

        /// <summary>
        /// Сохраняет переданный XML-документ в файл с заданным именем
        /// </summary>
        /// <param name="file">Имя XML-файла</param>
        /// <param name="title">Содержит назначении настроек, имеющихся в файле</param>
        /// <param name="log"> Экземпдяр класса для протоколирования</param>
        /// <param name="xmlFile"> XML-документ</param>
        public static void SaveXml(string file, string title, ILog log, XmlDocument xmlFile) {
            log.Debug("Метод SaveXml(), вход file='" + file + "' title='" + title + "'");

            if (string.IsNullOrEmpty(file)) {
                throw new XmlLoadingException("Не указан XML-файл " + title + "!", log);
            }

            if (file.IndexOf(':') < 0) {
                log.Debug("Метод SaveXml, путь к файлу приложения: '" + AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "'");
                file = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + file;
            }

            log.Debug("Имя файла  " + title + ": '" + file + "'");

            // A read-only file is left unchanged and only logged, so the save quietly does
            // nothing.
            if (File.Exists(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                log.Warn("файл : " + file + " не обновлен, т.к. он readonly");
                return;
            }

            // The writer is not in a using block, so an exception from Save leaves the file handle
            // open until it is finalized.
            XmlTextWriter textWriter = new XmlTextWriter(file, Encoding.UTF8);
            textWriter.Formatting = Formatting.Indented;

            xmlFile.Save(textWriter);
            textWriter.Close();
        }

        /// <summary>
        /// Сохраняет переданный XML-документ в поток 
        /// </summary>
        /// <param name="stream">Поток</param>
        /// <param name="title">Содержит назначении настроек, имеющихся в файле</param>
        /// <param name="log"> Экземпдяр класса для протоколирования</param>
        /// <param name="xmlFile"> XML-документ</param>
        public static void SaveXml(Stream stream, string title, ILog log, XmlDocument xmlFile) {
            log.DebugFormat("Метод SaveXml( stream ), вход title=[{0}]", title);

            if (stream == null) {
                throw new XmlLoadingException("Не указан XML-файл " + title + "!", log);
            }

            // Closing the writer also closes the stream passed in.
            using (XmlTextWriter textWriter = new XmlTextWriter(stream, Encoding.UTF8)) {
                textWriter.Formatting = Formatting.Indented;

                xmlFile.Save(textWriter);
                textWriter.Close();
            }
        }

        /// <summary>
        /// Сохраняет переданный XML-документ в файл с заданным именем
        /// </summary>
        /// <param name="xml"> XML содержимое</param>
        /// <param name="fileName"> XML имя файла</param>
        public static void SaveXml(string xml, string fileName) {
            // Empty content writes nothing and leaves any existing file unchanged.
            if (string.IsNullOrEmpty(xml))
                return;

            if (string.IsNullOrEmpty(fileName)) {
                throw new ArgumentNullException("fileName");
            }

            var writerSettings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
            // The XML is parsed before the writer opens and truncates the file, so content that
            // cannot be parsed leaves an existing file unchanged.
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);
            using (var writer = XmlWriter.Create(fileName, writerSettings)) {
                xmlDoc.Save(writer);
            }
        }

        /// <summary>
        /// Проверяет корректность загруженного XML-файла:
        /// имя корневого узла документа = waitedName
        /// </summary>
        /// <param name="node">Тестируемый XML-элемент</param>
        /// <param name="waitedName">Ожидаемое имя корневого элемента</param>
        /// <param name="log">Протоколировщик</param>
        public static void CheckNode(XmlNode node, string waitedName, ILog log) {
            // The name is compared with node.Name, including any prefix, and the comparison is
            // case sensitive.
            if ((null == node) || (node.Name != waitedName)) {
                throw new XmlLoadingException("Ожидался элемент '" + waitedName + "', получен - '" +
                                              (null == node ? " NULL " : node.Name) + "'", log);
            }
        }

        /// <summary>
        /// Проверяет, что имя узла (без приставки) - одно из ожидаемых; иначе XmlLoadingException
        /// (перенесено из 023_TalbeVia/src/CommonTypes/XmlUtils.cs, второй копии класса)
        /// </summary>
        /// <param name="log">Журнал регистрации</param>
        /// <param name="node">Проверяемый узел</param>
        /// <param name="waitedName">Ожидаемое имя узла (без приставки)</param>
        public static void CheckNode(ILog log, XmlNode node, params string[] waitedName) {
            if (node == null || waitedName.All(n => node.LocalName != n)) {
                throw new XmlLoadingException("Ожидался элемент [" +
                    string.Join(",", waitedName) + "], получен - [" + (node != null ? node.Name : " NULL ") + "]", log);
            }
        }

        /// <summary>
        /// Проверяет корректность загруженного XML-файла:
        /// имя корневого узла документа = waitedName
        /// </summary>
        /// <param name="node">Тестируемый XML-элемент</param>
        /// <param name="waitedName">Ожидаемое имя корневого элемента</param>
        /// <returns>Признак корректности XML-файла</returns>
        public static bool CheckNode(XmlNode node, string waitedName) {
            if ((null == node) || (node.Name != waitedName)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <returns>Значение атрибута</returns>
        public static string GetAttribute(XmlNode node, string attributeName) {
            // Unlike the other getters, this one matches the attribute name without regard to
            // case. Its return is empty, never null, when the attribute is missing.
            XmlAttribute attribute = node.Attributes.Cast<XmlAttribute>().FirstOrDefault(
                    x => x.Name.Equals(attributeName, StringComparison.OrdinalIgnoreCase));
            if(!CommonTools.IsEmptyAttribute(attribute))
                return attribute.Value;

            return string.Empty;
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение атрибута</returns>
        public static string GetAttribute(XmlNode node, string attributeName, ILog log) {
            return GetAttribute(node, attributeName);
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - выбрасывает исключение
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение атрибута</returns>
        public static string GetRequiredAttribute(XmlNode node, string attributeName, ILog log) {
            // The name is matched exactly, with case. An empty value counts as missing, depending
            // on IsEmptyAttribute.
            var attribute = node.Attributes[attributeName];
            if (CommonTools.IsEmptyAttribute(attribute))
                throw new XmlLoadingException("Не установлено значение атрибута '" + attributeName + "' узла '" + node.Name + "'", log);

            return attribute.Value;
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - возвращает выбранное значение по умолчанию
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию, если атрибут пуст</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение атрибута или переданное значение по умолчанию</returns>
        public static string GetDefaultAttribute(XmlNode node, string attributeName, string defaultValue, ILog log) {
            var attribute = node.Attributes[attributeName];
            if (CommonTools.IsEmptyAttribute(attribute))
                return defaultValue;

            return attribute.Value;
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - значение false
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение булевского атрибута</returns>
        public static bool GetBoolAttribute(XmlNode node, string attributeName, ILog log) {
            XmlAttribute attribute = node.Attributes[attributeName];

            // An attribute filled in from a DTD default has Specified set to false, so it counts
            // as missing.
            if ((null == attribute) || (!attribute.Specified)) {
                return false;
            }

            return CommonTools.ParseBoolean(attribute.Value);
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - defaultValue
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="defaultValue">Возвращаемое значение, если атрибут не указан</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение целочисленного атрибута</returns>
        public static int GetIntAttribute(XmlNode node, string attributeName, int defaultValue, ILog log) {
            var attribute = node.Attributes[attributeName];

            if (CommonTools.IsEmptyAttribute(attribute))
                return defaultValue;

            // Parsing through decimal accepts values such as "12.7", which the cast truncates to
            // 12. Text that is not a number throws FormatException, not XmlLoadingException.
            return (int)decimal.Parse(attribute.Value);
        }

        public static TEnum GetEnumAttribute<TEnum>(XmlNode node, string attributeName, TEnum defaultValue, ILog log)
            where TEnum : struct {
            var attribute = node.Attributes[attributeName];

            if (CommonTools.IsEmptyAttribute(attribute))
                return defaultValue;

            try {
                // The enum name is matched without regard to case, and the error message shows the
                // bad value.
                return EnumHelper.Parse<TEnum>(attribute.Value, true);
            }
            catch (Exception ex) {
                throw new XmlLoadingException(String.Format("Некорректное значение [{0}] для типа {1}",
                    attribute.Value, typeof(TEnum)),
                    ex, log);
            }
        }

        /// <summary>
        /// Добавляет к XML-элементу булевский атрибут, если значение атрибута true
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-элемент</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="log">Экземпдяр класса для протоколирования</param>
        public static void AddBoolAttributeIfTrue(XmlDocument file, XmlNode elem, string attributeName,
            bool attributeValue, ILog log) {
            if (attributeValue) {
                AddBoolAttribute(file, elem, attributeName, attributeValue, log);
            }
        }

        /// <summary>
        /// Добавляет к XML-элементу целочисленный атрибут, если значение отлично от значения по умолчанию
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-элемент</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <param name="log">Экземпдяр класса для протоколирования</param>
        public static void AddIntAttribute(XmlDocument file, XmlNode elem, string attributeName, int attributeValue,
            int defaultValue, ILog log) {
            // A value equal to the default is left out, so readers must fall back to the same
            // default.
            if (attributeValue != defaultValue) {
                AddAttribute(file, elem, attributeName, attributeValue.ToString(), log);
            }
        }

        public static void AddAttributeIfNotNull(XmlDocument file, XmlNode elem, string attributeName,
            object attributeValue, ILog log) {
            if (attributeValue != null) {
                string value = attributeValue.ToString();
                if (!string.IsNullOrEmpty(value)) {
                    AddAttribute(file, elem, attributeName, value, log);
                }
            }
        }

        public static void AddAttributeIfNotNullOrDefault(XmlDocument file, XmlNode elem, string attributeName,
            object attributeValue, object defaultValue, ILog log) {
            // Equals is used because of boxing; == would compare references, so equal values would
            // never match.
            if (attributeValue != null && !Equals(attributeValue, defaultValue)) {
                string value = attributeValue.ToString();
                if (!string.IsNullOrEmpty(value)) {
                    AddAttribute(file, elem, attributeName, value, log);
                }
            }
        }

        public static void AddEnumAttribute<TEnum>(XmlDocument file, XmlNode elem, string attributeName,
            TEnum defaultValue, TEnum value, ILog log)
            where TEnum : struct {
            // The default is left out, matching GetEnumAttribute, which returns it when the
            // attribute is absent.
            if (defaultValue.Equals(value))
                return;

            AddAttribute(file, elem, attributeName, value.ToString(), log);
        }

        /// <summary>
        /// Удаление комментариев из xml-документа
        /// </summary>
        /// <param name="node">Загруженный xml-документ</param>
        public static void RemoveComments(XmlNode node) {
            // Removing a child changes ChildNodes while the loop runs, so after each removal the
            // method calls itself on the same node again and leaves the loop.
            foreach (XmlNode child in node.ChildNodes) {
                if (child.NodeType == XmlNodeType.Comment) {
                    node.RemoveChild(child);
                    RemoveComments(node);
                    break;
                }

                RemoveComments(child);
            }
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла
        /// </summary>
        /// <param name="reader">объект для работы</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение атрибута</returns>
        public static string GetAttribute(XmlReader reader, string attributeName, ILog log) {
            // The reader must be positioned on an element. A missing attribute gives an empty
            // string, but an attribute written empty also gives an empty string.
            string attributeValue = reader.GetAttribute(attributeName);
            if (null == attributeValue)
                return "";

            return attributeValue;
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - выбрасывает исключение
        /// </summary>
        /// <param name="reader">объект для работы</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение атрибута</returns>
        public static string GetRequiredAttribute(XmlReader reader, string attributeName, ILog log) {
            string attributeValue = reader.GetAttribute(attributeName);

            // Only a missing attribute throws; one written as an empty string is returned.
            if (null == attributeValue) {
                throw new XmlLoadingException(
                    "Не установлено значение атрибута '" + attributeName + "' узла '" +
                    reader.LocalName + "'", log);
            }

            return attributeValue;
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - возвращает выбранное значение по умолчанию
        /// </summary>
        /// <param name="reader">объект для работы</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию, если атрибут пуст</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение атрибута или переданное значение по умолчанию</returns>
        public static string GetDefaultAttribute(XmlReader reader, string attributeName, string defaultValue,
            ILog log) {
            string attributeValue = reader.GetAttribute(attributeName);

            if (null == attributeValue) {
                return defaultValue;
            }

            return attributeValue;
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - значение false
        /// </summary>
        /// <param name="reader">объект для работы</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение булевского атрибута</returns>
        public static bool GetBoolAttribute(XmlReader reader, string attributeName, ILog log) {
            return GetBoolAttribute(reader, attributeName, false, log);
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла, при отсутствии - defaultValue
        /// </summary>
        /// <param name="reader">объект для работы</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <param name="defaultValue">Значение, если атрибут отсутствует</param>
        /// <returns>Значение булевского атрибута</returns>
        public static bool GetBoolAttribute(XmlReader reader, string attributeName, bool defaultValue, ILog log) {
            string attributeValue = reader.GetAttribute(attributeName);

            if (null == attributeValue) {
                return defaultValue;
            }

            return CommonTools.ParseBoolean(attributeValue);
        }

        /// <summary>
        /// Возвращает значение атрибута XML-узла
        /// </summary>
        /// <param name="reader">объект для работы</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Протоколировщик</param>
        /// <returns>Значение атрибута</returns>
        public static string GetWithoutDefAttribute(XmlReader reader, string attributeName, ILog log) {
            // Returns null when the attribute is missing, unlike GetAttribute.
            string attributeValue = reader.GetAttribute(attributeName);

            return attributeValue;
        }
    }
}
