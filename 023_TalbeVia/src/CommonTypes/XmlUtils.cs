using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Класс содержит методы для загрузки/сохранения XML-файлов и чтения атрибутов.
    /// </summary>
    public class XmlUtils
    {
        /// <summary>
        /// Создает новый XML-документ хранилища.
        /// </summary>
        /// <param name="repository">Имя корневого узла документа.</param>
        /// <param name="log">журнал логирования</param>
        /// <returns>готовый документ</returns>
        public static XmlDocument CreateXMLRepositoryDocument(
            string repository, ILog log)
        {
            log.Debug("Метод CreateXMLRepositoryDocument(), вход");

            // создаем новый документ
            XmlDocument doc = new XmlDocument();

            // создаем пустой корневой узел документа
            doc.LoadXml("<" + repository + "></" + repository + ">");

            // создаем объявление xml-документа и добавляем перед корневым узлом
            XmlDeclaration declaration =
                doc.CreateXmlDeclaration("1.0", Encoding.UTF8.BodyName, null);
            // The declaration has to come before the root element, which is why it is inserted
            // rather than appended.
            XmlElement root = doc.DocumentElement;
            doc.InsertBefore(declaration, root);

            log.Debug("Метод CreateXMLRepositoryDocument(), выход");

            return doc;
        }

        /// <summary>
        /// Загрузка из XML-файла
        /// </summary>
        /// <param name="file">Имя файла</param>
        /// <param name="title">Описание файла для сообщений</param>
        /// <param name="log">Журнал регистрации</param>
        /// <returns>Корневой узел загруженного файла</returns>
        public static XmlNode LoadXml(string file, string title, ILog log)
        {
            log.DebugFormat("Метод LoadXml(), вход file=[{0}], title=[{1}]", file, title);

            if (String.IsNullOrEmpty(file))
            {
                throw new XmlLoadingException("Не указан XML-файл " + title + "!", log);
            }

            // если в начале не указано диск, то дополняем путь к файлу
            // директорией запуска приложения
            if (file.IndexOf(':') < 0)
            {
                log.Debug("Путь к файлу приложения: '" +
                          AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "'");
                file = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + file;
            }

            log.Debug("Имя файла  " + title + ": '" + file + "'");

            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs are not fetched while loading.
            doc.XmlResolver = null;
            try
            {
                using (StreamReader streamReader = new StreamReader(file))
                {
                    doc.Load(streamReader);
                    streamReader.Close();
                }
            }
            catch (Exception exception)
            {
                throw new XmlLoadingException("Не удалось прочитать XML-файл  " + title + "!",
                                              exception, log);
            }

            // из всех узлов документа удаляются комментарии
            log.Debug("Удаляются комментарии");

            // Comments are stripped before the root is returned, so callers never see comment
            // nodes among children.
            XmlUtils.RemoveComments(doc);


            log.Debug("Метод LoadXml(), выход");

            return doc.DocumentElement;
        }

        /// <summary>
        /// Сохранение в XML-файле
        /// </summary>
        /// <param name="file">имя файла</param>
        /// <param name="title">Описание файла для сообщений</param>
        /// <param name="log">Журнал регистрации</param>
        /// <param name="xmlFile">Сохраняемый документ</param>
        public static void SaveXml(string file, string title, ILog log, XmlDocument xmlFile)
        {
            log.DebugFormat("SaveXml: file `{0}` title `{1}`", file, title);
            if (String.IsNullOrEmpty(file))
            {
                throw new XmlLoadingException("Не указан XML-файл " + title + "!", log);
            }

            // если в начале не указано диск, то дополняем путь к файлу
            // директорией запуска приложения
            if (file.IndexOf(':') < 0)
            {
                log.DebugFormat("SaveXml, ApplicationBase {0}",
                                AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
                file = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + file;

                log.DebugFormat("Имя файла {0}: {1}", title, file);
            }

            // A read-only file is left as is with only a warning, and no exception reaches the
            // caller.
            if (File.Exists(file) && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                log.WarnFormat("файл {0} не обновлен, т.к. он readonly", file);
                return;
            }

            // The writer is closed only on success; if Save throws, the file handle stays open
            // until finalization.
            XmlTextWriter xtw = new XmlTextWriter(file, Encoding.UTF8);
            xtw.Formatting = Formatting.Indented;
            xmlFile.Save(xtw);
            xtw.Close();
        }

        public static void SaveXml(string xml, string fileName)
        {
            // Empty or null xml means nothing is written and no file is created, even if fileName
            // is missing.
            if (String.IsNullOrEmpty(xml))
            {
                return;
            }

            if (String.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            XmlWriterSettings paramSettings = new XmlWriterSettings();
            paramSettings.Indent = true;
            paramSettings.Encoding = Encoding.UTF8;

            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            // The text is parsed before the writer opens and truncates the file, so invalid XML
            // leaves an existing file unchanged; the saved file is reindented and encoded as UTF-8.
            document.LoadXml(xml);
            using (XmlWriter writer = XmlWriter.Create(fileName, paramSettings))
            {
                document.Save(writer);
            }
        }

        /// <summary>
        /// Добавляет к XML-документу новый дочерний элемент и возвращает
        /// ссылку на него.
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elemParent">Родительский элемент</param>
        /// <param name="childName">Имя нового дочернего элемента</param>
        /// <param name="log">Журнал регистрации</param>
        /// <returns>Ссылка на новый дочерний элемент</returns>
        public static XmlNode AddChild(XmlDocument file, XmlNode elemParent,
            string childName, ILog log)
        {
            // создаем дочерний элемент
            XmlNode elem = file.CreateNode(XmlNodeType.Element, childName, "");

            elemParent.AppendChild(elem);

            return elem;
        }

        /// <summary>
        /// Проверяет, корректен ли Xml-узел для использования. Если узел 
        /// некорректен, то выбрасывает ошибку о плохом Xml-файле.
        /// </summary>
        /// <param name="log">Журнал регистрации</param>
        /// <param name="node">Проверяемый узел</param>
        /// <param name="waitedName">
        /// Ожидаемое имя узла (без приставки)
        /// </param>
        public static void CheckNode(ILog log, XmlNode node, params string[] waitedName)
        {
            // Compares LocalName, so a prefix is ignored; null node or no matching name throws,
            // and an empty waitedName list always throws.
            if (node == null || waitedName.All(n => node.LocalName != n))
            {
                throw new XmlLoadingException("Ожидался элемент [" +
                    string.Join(",", waitedName) + "], получен - [" + (node != null ? node.Name : " NULL ") + "]", log);
            }
        }

        /// <summary>
        /// Unlike the overload above, this compares the full Name including any prefix and returns
        /// false instead of throwing.
        /// </summary>
        public static bool CheckNode(XmlNode node, string waitedName)
        {
            if (node == null || node.Name != waitedName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Получить атрибут
        /// </summary>
        /// <param name="node">Xml узел</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <returns>Значение атрибута</returns>
        public static string GetAttribute(XmlNode node, string attributeName)
        {
            // Name matching here is case-insensitive, unlike the indexer lookups in the other
            // getters.
            XmlAttribute attribute =
                node.Attributes.Cast<XmlAttribute>().FirstOrDefault(x =>
                    x.Name.Equals(attributeName, StringComparison.OrdinalIgnoreCase));

            // A missing or empty attribute yields an empty string, never null.
            return CommonUtils.IsEmptyAttribute(attribute)
                       ? string.Empty
                       : attribute.Value;
        }

        public static string GetAttribute(XmlNode node, string attributeName, ILog log)
        {
            return XmlUtils.GetAttribute(node, attributeName);
        }

        /// <summary>
        /// Получить обязательный атрибут
        /// </summary>
        /// <param name="node">Xml узел</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <param name="log">журнал регистрации</param>
        /// <returns>Значение атрибута</returns>
        public static string GetRequiredAttribute(XmlNode node, string attributeName, ILog log)
        {
            // The indexer match is case-sensitive; throws XmlLoadingException when the attribute
            // is missing or counts as empty.
            XmlAttribute attribute = node.Attributes[attributeName];
            if (CommonUtils.IsEmptyAttribute(attribute))
            {
                throw new XmlLoadingException("Не установлено значение атрибута '" + attributeName + "' узла '" +
                                              node.Name + "'", log);
            }
            return attribute.Value;
        }

        /// <summary>
        /// Получить атрибут со значением по умолчанию
        /// </summary>
        /// <param name="node">Xml узел</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <param name="log">журнал регистрации</param>
        /// <returns>Значение атрибута</returns>
        public static string GetDefaultAttribute(XmlNode node, string attributeName, string defaultValue, ILog log)
        {
            XmlAttribute attribute = node.Attributes[attributeName];
            if (CommonUtils.IsEmptyAttribute(attribute))
            {
                return defaultValue;
            }
            return attribute.Value;
        }

        /// <summary>
        /// Получить булев атрибут
        /// </summary>
        /// <param name="node">Xml узел</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <param name="log">журнал регистрации</param>
        /// <returns>Значение атрибута</returns>
        public static bool GetBoolAttribute(XmlNode node, string attributeName, ILog log)
        {
            XmlAttribute attribute = node.Attributes[attributeName];
            // Only a missing or unspecified attribute gives false; an empty value still goes to
            // ParseBoolean.
            if (attribute == null || !attribute.Specified)
            {
                return false;
            }
            return CommonUtils.ParseBoolean(attribute.Value);
        }

        /// <summary>
        /// Возвращает значечение int-атрибута
        /// </summary>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <param name="log">Журнал регистрации</param>
        /// <returns>Значечение int-атрибута</returns>
        public static int GetIntAttribute(XmlNode node, string attributeName, int defaultValue, ILog log)
        {
            XmlAttribute attribute = node.Attributes[attributeName];
            if (CommonUtils.IsEmptyAttribute(attribute))
            {
                return defaultValue;
            }

            // Parsed as decimal and then truncated, so "3.9" gives 3; the parse uses the current
            // culture and throws on non-numeric text or values outside the int range.
            return (int) Decimal.Parse(attribute.Value);
        }

        /// <summary>
        /// Возвращает значение параметра с типом Enum
        /// </summary>
        /// <typeparam name="TEnum">Тип перечисления</typeparam>
        /// <param name="node">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <param name="log">Журнал регистрации</param>
        /// <returns>значение параметра</returns>
        public static TEnum GetEnumAttribute<TEnum>(XmlNode node, string attributeName,
                                                    TEnum defaultValue, ILog log)
            where TEnum : struct
        {
            XmlAttribute attribute = node.Attributes[attributeName];
            if (CommonUtils.IsEmptyAttribute(attribute))
            {
                return defaultValue;
            }
            try
            {
                // Parsing ignores case; any failure is wrapped in XmlLoadingException naming the
                // value and the enum type.
                return EnumHelper.Parse<TEnum>(attribute.Value, true);
            }
            catch (Exception exc)
            {
                throw new XmlLoadingException(string.Format("Некорректное значение [{0}] для типа {1}", attribute.Value,
                                                            typeof (TEnum)), exc, log);
            }
        }

        /// <summary>
        /// Добавляет атрибут
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="log">Журнал</param>
        public static void AddAttribute(XmlDocument file, XmlNode elem,
                                        string attributeName, string attributeValue, ILog log)
        {
            XmlAttribute attribute;
            // The lookup is on the document's attributes, not on elem; appending an attribute with
            // the same name replaces the existing one on elem.
            if (file.Attributes != null && file.Attributes[attributeName] != null)
            {
                attribute = file.Attributes[attributeName];
            }
            else
            {
                // Создаем атрибут
                attribute = file.CreateAttribute(attributeName);
            }

            // Устанавливаем значение атрибута
            attribute.InnerText = attributeValue;

            // Добавляем атрибут в элемент
            elem.Attributes.Append(attribute);
        }

        /// <summary>
        /// Добавляет булев атрибут
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="log">Журнал</param>
        public static void AddBoolAttribute(XmlDocument file, XmlNode elem,
                                            string attributeName, bool attributeValue, ILog log)
        {
            // Written as lowercase "true"/"false".
            AddAttribute(file, elem, attributeName, attributeValue.ToString().ToLower(), log);
        }

        /// <summary>
        /// Добавляет булев атрибут, если он истинный
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="log">Журнал</param>
        public static void AddBoolAttributeIfTrue(XmlDocument file, XmlNode elem,
                                                  string attributeName, bool attributeValue, ILog log)
        {
            if (!attributeValue)
            {
                return;
            }

            AddBoolAttribute(file, elem, attributeName, attributeValue, log);
        }

        /// <summary>
        /// Добавляет int-атрибут, если его значение не равно значению по умолчанию
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <param name="log">Журнал</param>
        public static void AddIntAttribute(XmlDocument file, XmlNode elem,
            string attributeName, int attributeValue, int defaultValue, ILog log)
        {
            // The default value is omitted, so a reader must supply the same default to get the
            // value back.
            if (attributeValue != defaultValue)
            {
                AddAttribute(file, elem, attributeName, attributeValue.ToString(), log);
            }
        }


        /// <summary>
        /// Добавляет атрибут, если его значение не равно 'null'
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="log">Журнал</param>
        public static void AddAttributeIfNotNull(XmlDocument file, XmlNode elem,
            string attributeName, Object attributeValue, ILog log)
        {
            if (attributeValue != null)
            {
                // A value whose ToString is empty is skipped just like null.
                string value = attributeValue.ToString();

                if (!String.IsNullOrEmpty(value))
                {
                    AddAttribute(file, elem, attributeName, value, log);
                }
            }
        }

        /// <summary>
        /// Добавляет атрибут, если его значение не равно 'null' и не равно значению 
        /// по умолчанию
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="attributeValue">Значение атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <param name="log">Журнал</param>
        public static void AddAttributeIfNotNullOrDefault(XmlDocument file, XmlNode elem,
            string attributeName, Object attributeValue, Object defaultValue, ILog log)
        {
            // Equals on the boxed objects, so the default must be of the same runtime type to be
            // recognised as equal.
            if (attributeValue != null && !attributeValue.Equals(defaultValue))
            {
                string value = attributeValue.ToString();

                if (!String.IsNullOrEmpty(value))
                {
                    AddAttribute(file, elem, attributeName, value, log);
                }
            }
        }

        /// <summary>
        /// Добавляет атрибут, если его значение не равно его значению по умолчанию
        /// </summary>
        /// <typeparam name="TEnum">Тип перечисления</typeparam>
        /// <param name="file">XML-документ</param>
        /// <param name="elem">XML-узел</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <param name="value">Значение атрибута</param>
        /// <param name="log">Журнал</param>
        public static void AddEnumAttribute<TEnum>(XmlDocument file, XmlNode elem,
                                          string attributeName, TEnum defaultValue,
                                          TEnum value, ILog log)
            where TEnum : struct
        {
            if (defaultValue.Equals(value))
            {
                return;
            }

            AddAttribute(file, elem, attributeName, value.ToString(), log);
        }
        /// <summary>
        /// Удаляет все комментарии из узла xml-документа.
        /// </summary>
        /// <param name="node">Обрабатываемый узел</param>
        public static void RemoveComments(XmlNode node)
        {
            // A child cannot be removed while ChildNodes is being enumerated, so after each
            // removal the scan restarts from the first child and the loop breaks. Removing n
            // comments rescans n times.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Comment)
                {
                    node.RemoveChild(childNode);
                    RemoveComments(node);
                    break;
                }
                else
                {
                    RemoveComments(childNode);
                }
            }
        }



        #region XmlReader

        /// <summary>
        /// Получить атрибут
        /// </summary>
        /// <param name="reader">читатель</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <param name="log">Журнал регистрации</param>
        /// <returns>Значение атрибута</returns>
        public static string GetAttribute(XmlReader reader, string attributeName, ILog log)
        {
            //аттрибут возвращает пустую строку в случае отсутствия указанного атрибута
            string attr = reader.GetAttribute(attributeName);
            if (attr == null)
                return "";
            return attr;
        }

        /// <summary>
        /// Получить обязательный атрибут
        /// </summary>
        /// <param name="reader">читатель</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <param name="log">журнал регистрации</param>
        /// <returns>Значение атрибута</returns>
        public static string GetRequiredAttribute(XmlReader reader, string attributeName, ILog log)
        {

            string attr = reader.GetAttribute(attributeName);
            // Only a missing attribute throws; an empty value is returned as it is.
            if (attr == null)
            {
                throw new XmlLoadingException("Не установлено значение атрибута '" + attributeName + "' узла '" +
                                              reader.LocalName + "'", log);
            }
            return attr;
        }

        /// <summary>
        /// Получить атрибут со значением по умолчанию
        /// </summary>
        /// <param name="reader">читатель</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <param name="defaultValue">значение по умолчанию</param>
        /// <param name="log">журнал регистрации</param>
        /// <returns>Значение атрибута</returns>
        public static string GetDefaultAttribute(XmlReader reader, string attributeName, string defaultValue, ILog log)
        {
            string attr = reader.GetAttribute(attributeName);
            // An empty value is returned as it is, not replaced by the default.
            if (attr == null)
                return defaultValue;

            //в LD2 в примитивных атрибутах пустая строка как дефолтное значение не поддерживалась
            //есть исключения для неограниченных по типу данных атрибутов - например CHECKSQL (SQL)
            //в LD3 такого ограничения нет

            return attr;
        }

        /// <summary>
        /// Возвращает значечение булевского атрибута
        /// </summary>
        /// <param name="reader">читатель</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="log">Журнал регистрации</param>
        /// <returns>Значечение булевского атрибута</returns>
        public static bool GetBoolAttribute(XmlReader reader, string attributeName, ILog log)
        {
            return GetBoolAttribute(reader, attributeName, false, log);
        }

        /// <summary>
        /// Возвращает значечение булевского атрибута
        /// </summary>
        /// <param name="reader">читатель</param>
        /// <param name="attributeName">Имя атрибута</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        /// <param name="log">Журнал регистрации</param>
        /// <returns>Значечение булевского атрибута</returns>
        public static bool GetBoolAttribute(XmlReader reader, string attributeName, bool defaultValue, ILog log)
        {
            string attr = reader.GetAttribute(attributeName);

            // A present but empty value still goes to ParseBoolean, not to the default.
            if (attr == null)
                return defaultValue;
            return CommonUtils.ParseBoolean(attr);
        }

        /// <summary>
        /// Получить атрибут без значения по умолчанию
        /// </summary>
        /// <param name="reader">читатель</param>
        /// <param name="attributeName">имя атрибута</param>
        /// <param name="log">журнал регистрации</param>
        /// <returns>Значение атрибута</returns>
        public static string GetWithoutDefAttribute(XmlReader reader, string attributeName, ILog log)
        {
            string attr = reader.GetAttribute(attributeName);

            // Returns null when the attribute is missing, unlike GetAttribute.
            return attr;
        }

        #endregion
    }

}
