using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace TalbeVia.BusinessObjects.Exchange
{
    /// <summary>
    /// Инкапсулирует в себе системную логику импорта документа из Xml.
    /// </summary>
    public sealed class XmlDocumentImportSource : IDocumentImportSource
    {
        #region Внутренние классы и перечисления

        /// <summary>
        /// Содержит методы-преобразователи, выполняющие частные случаи преобразования значений типов из Xml в необходимые типы.
        /// </summary>
        public static class Converter
        {
            /// <summary>
            /// A 32-character hex string is read with its first three groups byte-reversed. For
            /// example, "33221100554477668899AABBCCDDEEFF" yields the Guid
            /// 00112233-4455-6677-8899-aabbccddeeff. Any other length, or empty input, returns
            /// false without logging. Non-hex input is logged as a warning and also returns false.
            /// </summary>
            public static bool TryConvertToGuid(string value, out Guid id)
            {
                id = Guid.Empty;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (value.Length == 32)
                    {
                        try
                        {
                            id = new Guid(string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                                value.Substring(6, 2), value.Substring(4, 2), value.Substring(2, 2), value.Substring(0, 2),
                                value.Substring(10, 2), value.Substring(8, 2), value.Substring(14, 2), value.Substring(12, 2),
                                value.Substring(16, value.Length - 16)));
                            return true;
                        }
                        catch (Exception ex)
                        {
                            _log.WarnFormat("При попытке конвертировать '{0}' в Guid произошла ошибка: {1}.", value, ex.Message);
                        }
                    }
                }
                
                return false;
            }
        }
        #endregion

        #region Константы и поля

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly string ROOT = "Root";
        private static readonly string DOCUMENT_UID = "UID";
        private static readonly string JOURNAL_UID = "JournalUID";
        private static readonly string CARD_TYPE = "CardType";
        private static readonly string FILES = "Files";
        private static readonly string FILE = "File";
        private static readonly string FILE_FULL_NAME = "File";

        private readonly string _xFilePath;
        private readonly XDocument _xdFile;

        private readonly XElement _xeDocument;
        private readonly string _cardType;
        private readonly Guid _documentID;
        private readonly IEnumerable<string> _files;

        #endregion

        #region Свойства

        public string CardType
        {
            get { return _cardType; }
        }

        public Guid DocumentUID
        {
            get { return _documentID; }
        }

        public IEnumerable<string> Files
        {
            get { return _files; }
        }
        #endregion

        #region Методы

        private XmlDocumentImportSource(string xmlFilePath, XDocument xdFile)
        {
            _xFilePath = xmlFilePath;
            _xdFile = xdFile;
            // Only a top-level element named Root is accepted. Inside it, the document is the
            // first child carrying both UID and CardType attributes.
            var xeRoot = _xdFile.Elements().FirstOrDefault(xe => xe.Name == ROOT);

            if (xeRoot != null)
                _xeDocument = xeRoot.Elements().FirstOrDefault(xe => xe.Attributes(DOCUMENT_UID).Any()
                                                                     && xe.Attributes(CARD_TYPE).Any());

            if (_xeDocument == null)
            {
                throw new ImportSourceException(_log, "File has wrong format.");
            }

            // A present but unconvertible UID is rejected here rather than defaulting to an empty
            // Guid.
            if (!Converter.TryConvertToGuid(_xeDocument.Attribute(DOCUMENT_UID).Value, out _documentID))
            {
                throw new ImportSourceException(_log,
                                                string.Format("Document node has incompatible UID value. Value: {0}",
                                                              _xeDocument.Attribute(DOCUMENT_UID).Value));
            }

            _cardType = _xeDocument.Attribute(CARD_TYPE).Value;

            // An empty attribute is treated the same as a missing one, even though the element
            // search already required the attribute to exist.
            if (string.IsNullOrEmpty(_cardType))
            {
                throw new ImportSourceException(_log, "Document node does not have CardType attribute.");
            }

            // Each File element must contain a nested File child; if one lacks it, Element returns
            // null and the constructor throws. ToArray fixes the list at construction, so it is
            // not re-evaluated against the XML later.
            _files =
                _xeDocument.Elements(FILES)
                    .Elements(FILE)
                    .Select(xe => xe.Element(FILE_FULL_NAME).Value)
                    .ToArray();
        }

        #region Фабричные методы

        /// <summary>
        /// Создает объект, реализующий интерфейс <see cref="IDocumentImportSource"/> на основании входного XML-файла, содержащего карточку документа.
        /// </summary>
        /// <remarks>
        /// Основные проверки формата файла (файл должен содержать узел DOCUMENT, который должен содержать атрибуты UID и CARD_TYPE) выполняются в конструкторе.
        /// </remarks>
        /// <param name="xmlFilePath">Путь к файлу.</param>
        /// <param name="xdFile">Содержимое файла.</param>
        /// <returns>Созданный и проинициализированный экземпляр <see cref="XmlDocumentImportSource"/></returns>
        public static XmlDocumentImportSource Create(string xmlFilePath, XDocument xdFile)
        {
            return new XmlDocumentImportSource(xmlFilePath, xdFile);
        }

        /// <summary>
        /// Создает объект, реализующий интерфейс <see cref="IDocumentImportSource"/> на основании входного XML-файла, содержащего карточку документа.
        /// </summary>
        /// <remarks>
        /// Основные проверки формата файла (файл должен содержать узел DOCUMENT, который должен содержать атрибуты UID и CARD_TYPE) выполняются в конструкторе.
        /// </remarks>
        /// <param name="xmlFilePath">Путь к файлу.</param>
        /// <returns>Созданный и проинициализированный экземпляр <see cref="XmlDocumentImportSource"/></returns>
        public static XmlDocumentImportSource Create(string xmlFilePath)
        {
            var xdFile = XDocument.Load(xmlFilePath);
            return Create(xmlFilePath, xdFile);
        }
        #endregion

        /// <summary>
        /// Проверяет существование файлов в указанной в файле документа директории.
        /// </summary>
        /// <returns>true, если все файлы существуют, иначе false.</returns>
        public bool CheckFilesExistance()
        {
            // Listed names are taken as relative to the folder of the XML file. A name escaping
            // that folder counts as missing. An empty list returns true.
            var console = Path.GetDirectoryName(_xFilePath);
            foreach (string file in Files)
            {
                string fileFullName = Path.Combine(console, file);
                if (!IsInsideDirectory(console, fileFullName) || !File.Exists(fileFullName))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsInsideDirectory(string directory, string path)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        public string GetContent()
        {
            return _xdFile.ToString();
        }

        /// <summary>
        /// Пытается получить UID журнала.
        /// </summary>
        public bool TryGetJournalUID(out Guid journalID)
        {
            journalID = Guid.Empty;
            var attribute = _xeDocument.Attribute(JOURNAL_UID);
            if (attribute == null || !Converter.TryConvertToGuid(attribute.Value, out journalID))
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
