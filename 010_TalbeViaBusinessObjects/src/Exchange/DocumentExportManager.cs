using TalbeVia.BusinessObjects.Base;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using log4net;
using System.Reflection;
using System;
using System.IO;

namespace TalbeVia.BusinessObjects.Exchange
{
	/// <summary>
    /// Инкапсулирует в себе логику взаимодействия с карточкой документа в формате Xml.
    /// Экспортирует содержимое карточки и вложенные в нее файлы в "сыром" ("raw") формате.
	/// </summary>
    public sealed class DocumentExportManager : IDocumentExportManager
	{
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly IDocumentExportInteractionService _interactionService;

        public DocumentExportManager(IDocumentExportInteractionService interactionService)
		{
            _interactionService = interactionService;
		}

        /// <summary>
        /// Пытается выполнить экспорт карточки документа в указанный файл Xml.
        /// Если экспорт документа успешно выполнен, то и карточка документа, и вложенные в нее файлы сохраняются в указанный файл.
        /// При сборе информации для документа учитывается текущий ContextObject, в котором должна быть запущена операция,
        /// должен быть указан текущий журнал и залогинен текущий пользователь.
        /// </summary>
        /// <param name="filePath">Путь к файлу, в который будет сохранена карточка документа.</param>
        /// <param name="document">Документ, который требуется экспортировать.</param>
        /// <param name="options">Параметры экспорта карточки документа.</param>
        /// <return>
        /// true, если карточка документа и ее файлы успешно сохранены, в противном случае false.
        /// </return>
        public bool TryExportToXml(string filePath, Document document, XmlExportOptions options)
		{
            string documentContent;
			try
			{
				documentContent = Document.ExportToXml(document.UID, options);
			}
            catch (Exception ex)
			{
				_log.ErrorFormat("При попытке получения экспортированного содержимого документа с регистрационным номером {0} произошла ошибка: {1}", document.RegistrationNumber, ex.Message);
                _interactionService.OnDocumentContentExportFailed();
				return false;
			}

			// Whitespace-only content counts as empty, so no XML file is written for it.
			if (string.IsNullOrWhiteSpace(documentContent))
			{
                _interactionService.OnDocumentContentEmpty();
				return false;
			}

			try
			{
                XmlUtils.SaveXml(documentContent, filePath);
			}
			catch (Exception ex)
			{
				_log.ErrorFormat("При попытке сохранения содержимого документа в файл {0} произошла ошибка: {1}", filePath, ex.Message);
                _interactionService.OnDocumentContentSaveFailed();
				return false;
			}

			// The file list is loaded only after the XML is saved, so a failure here can leave the
			// XML file on disk without its attachments.
			var attachedFiles = document.Files;
			document.LoadListGeneric(attachedFiles.Name);
            if (attachedFiles.Count > 0)
			{
				var directoryPath = Path.GetDirectoryName(filePath);
				foreach (var el in attachedFiles)
				{
                    var df = (DocumentFile)el;
					try
					{
                        var name = df.Attributes["Name"];
                        var fileNumber = df.Attributes["FileNumber"];
                        var ver = df.Attributes["VerN"];
                        var extension = df.Attributes["Extension"];
                        // The name is built as "Name FileNumber VerN.Extension", e.g. "Order 3
                        // 2.pdf". The attributes come from stored data and may contain path parts,
                        // hence the directory check below.
                        var outFile = Path.Combine(directoryPath, string.Format("{0} {1} {2}.{3}", name, fileNumber, ver, extension));
                        if (!IsInsideDirectory(directoryPath, outFile))
                        {
                            throw new InvalidOperationException(string.Format("Имя файла '{0}' указывает за пределы каталога экспорта.", outFile));
                        }
                        df.Save(outFile);
					}
					catch (Exception ex)
					{
						_log.ErrorFormat("При сохранении файла {0} документа {1} произошла ошибка: {2}", df.FullName, filePath, ex.Message);
                        _interactionService.OnDocumentFileSaveFailed(df.FullName);
						// The first failing file stops the loop, so files saved before it stay on
						// disk while the result is false.
						return false;
					}
				}
			}
			return true;
		}

        /// <summary>
        /// Appending a separator to the base keeps a sibling such as "C:\out2" from matching
        /// "C:\out". An empty directory means the current one. Case is ignored, as on Windows
        /// paths.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(path);
            return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
	}
}
