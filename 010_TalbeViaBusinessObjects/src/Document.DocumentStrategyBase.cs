/*
 * Defines the base strategy that a Document uses for type-specific behaviour. The strategy is
 * bound to one document and answers title, container, entity, reference-type and rights questions,
 * mostly by handing off to that document's Strategies...Base members. Archive and move operations
 * throw at this level, so a derived strategy must override them to support them. ImportFiles
 * checks view rights on every selected source file before copying any of them, then creates files
 * or versions and finally copies signatures using the ID maps built in its loop. Sign orders the
 * versions by key, signs each one, saves an operation signature through the data source and marks
 * the signature and operation lists for reload. The outer Document also provides a static group
 * export that stages each permitted file version as a temp file, asks for a target folder only
 * once something was staged, and then moves the temp files there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Tools;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;
using System.Linq;
using System.IO;
using Attr = TalbeVia.Common.Interfaces.Attributes;
using TalbeVia.GuiBase;
using System.Collections.Concurrent;
using System.Threading;
using log4net;
using System.Reflection;
using System.Data;
using TalbeVia.CommonTypes.Data;
using TalbeVia.CommonTypes.DbObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.CommonTypes.Extensions;
using TalbeVia.Security.Client.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Класс документа.
	/// </summary>
	public partial class Document : CardDescribed, IRuntimeDocument
	{
		/// <summary>
		/// One logger named after the declaring type; the nested strategy logs through it as
		/// BusinessObjects.Document.log.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Membership checks ignore case, so "sheafs" or "Sheafs" matches the "SHEAFS" entry.
		/// </summary>
		internal static readonly ICollection<string> UnregisteredLists = new HashSet<string>(
			new[]{"SHEAFS", "DOCOPERATIONS", "CHAINSHEAFS", "CHILDDOCUMENTS", "PARENTDOCUMENTS"}, StringComparer.OrdinalIgnoreCase);

		public partial class DocumentStrategyBase
		{
            /// <summary>
            /// Assigned only in the constructor through the private setter, so a strategy stays
            /// bound to the document it was created for, and every member reads its data through
            /// it.
            /// </summary>
            private Document document;
            protected internal Document Document {
                get => document;
                private set => document = value;
            }


			/// <summary>
			/// Read from BusinessObject.DataSource on each access instead of being stored per
			/// strategy; Sign builds its request and saves the signature through it.
			/// </summary>
			protected IDataManager DataSource
			{
                get { return BusinessObject.DataSource; }
			}

			/// <summary>
			/// Конструктор
			/// </summary>
			public DocumentStrategyBase(Document doc)
			{
                // The argument is not validated; a null document surfaces only when a member first
                // dereferences Document.
                this.Document = doc;
			}

			/// <summary>
			/// Имя сущности объекта
			/// </summary>
			public virtual string Title
			{
				get
				{
                    string registrationNumber = Document.RegistrationNumber;
                    DateTime registrationDate = Document.RegistrationDate;
                    string containerName = Document.Attributes.GetString("ContainerName");
                    // The localized format string receives the number as {0}, the registration
                    // date as {1} and the ContainerName attribute as {2}, so a template may use
                    // any subset of them.
                    string s = TalbeViaResourceManager.Instance.GetString("FormsGroup", "textDocumentTitle", registrationNumber);
					return string.Format(s, registrationNumber, registrationDate, containerName);
				}
			}

            /// <summary>
            /// Состоит ли документ в архиве.
            /// </summary>
            public virtual bool IsArchived
            {
                get
                {
                    // A document counts as archived only when its decimal State attribute equals
                    // 5; any other value, including a different state code, gives false.
                    return Document.Attributes.GetDecimal("State") == 5;
                }
            }

            /// <summary>
            /// Является ли документ проектом.
            /// </summary>
            public virtual bool IsProject { get { return false; } }

			/// <summary>
			/// Наименование типа контейнера документа
			/// </summary>
			public virtual string ContainerType
			{
				get
				{
					// The base strategy always reports a journal container; ContainerList and
					// CheckAllowAddFile likewise assume the container is a journal.
					return "JOURNAL";
				}
			}

			/// <summary>
			/// Список документов их папки или журнала
			/// </summary>
			public virtual IModifiableRuntimeObjectList ContainerList
			{
				get
				{
                    // Returns the document's own base container list, which CheckAllowAddFile
                    // casts to Journal.
                    return Document.StrategiesContainerListBase;
				}
			}

			/// <summary>
			/// Наименование сущности объекта
			/// </summary>
			public virtual string EntityName
			{
				get
				{
                    // Falls back to "DOCUMENT" both when the attribute collection is null and when
                    // it lacks the key, so callers never receive null from this check.
                    if (Document.Attributes == null || !Document.Attributes.Contains("EntityName"))
						return "DOCUMENT";
					else
                        return Document.Attributes.GetString("EntityName");
				}
			}

            /// <summary>
            /// Возвращает или задает тип документа.
            /// </summary>
            public virtual DocumentType DocumentType { get; set; }

			/// <summary>
			/// Перемещает документ в архив.
			/// </summary>
			public virtual void MoveToArchive(bool checkActiveInstruction)
			{
				// Archive, restore, folder and journal moves are unsupported here; each throws
				// NotSupportedException unless a derived strategy overrides it.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Восстанавливает документ из архива.
			/// </summary>
			public virtual void RestoreFromArchive()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Перемещает документ в папку проекта.
			/// </summary>
			public virtual void MoveToFolder(DocumentProjectFolder folder)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Перемещает документ в журнал.
			/// <param name="journal">Журнал, в который должен переместиться документ.</param>
			/// <param name="renumber">Следует ли перенумеровывать документ (присваивать новые РН и РД).</param>
			/// </summary>
			public virtual void Move(IJournal journal, bool renumber)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Проверяет наличие прав на действие.
			/// </summary>
			/// <param name="mainAction">Действие.</param>
			/// <param name="subAction">Подействие</param>
			/// <returns>Есть ли права на действие.</returns>
			public virtual bool CheckActionRights(string mainAction, string subAction)
			{
                // Rights checking is delegated unchanged to the document's base implementation, so
                // an override can add conditions and still call this.
                return Document.StrategiesCheckActionRightsBase(mainAction, subAction);
			}

            public virtual string GetReferenceType(string name)
            {
                // JournalID is answered here as a JOURNAL reference; every other attribute name
                // goes to the document's base lookup.
                switch (name)
                {
                    case "JournalID":
                        return "JOURNAL";
                    default:
                        return Document.StrategiesGetReferenceTypeBase(name);
                }
            }

            /// <summary>
			/// Заполняет данными для сохранения.
			/// </summary>
			/// <param name="objectBuilder">Построитель объекта</param>
			/// <param name="action">Действие при сохранении</param>
			/// <param name="excludeAttributes">Атрибуты, которые не нужно включать в список</param>
			public virtual void FillObjectData(IObjectBuilder objectBuilder, string action, params string[] excludeAttributes)
			{
                // Passes excludeAttributes through as the same array, so an override that filters
                // attributes can extend it before delegating.
                Document.StrategiesFillObjectDataBase(objectBuilder, action, excludeAttributes);
            }

			/// <summary>
			/// Копирует файлы из указанного документа в текущий
			/// </summary>
			/// <param name="srcDocument">Документ-источник</param>
			/// <param name="fileImportMode">Режим импорта файлов</param>
			/// <param name="filesToCopy">Файлы, которые нужно копировать</param>
			public virtual void ImportFiles(Document srcDocument, SaveFileMode fileImportMode, List<IFile> filesToCopy)
			{
				// Nothing is imported in this mode, and no rights are checked.
				if (fileImportMode == SaveFileMode.doNoImportFiles)
					return;

				var filesSource = srcDocument.Files;

				// A negative Count makes the method load the list by its name and test again; if
				// it is still negative the import fails with an exception that carries this
				// document's ModelKey.
				if (filesSource.Count < 0)
				{
					srcDocument.LoadListGeneric(filesSource.Name);

					if (filesSource.Count < 0)
                        throw new BusinessLayerException(BusinessObjects.Document.log, "Не загрузились файлы документа {0}", (long)this.Document.ModelKey);
				}
				BusinessObjects.Document.log.InfoFormat("ImportFiles: srcFiles {0}, filesToCopy {1}",
					filesSource.Count, filesToCopy.Count);

				var noViewFiles = new List<string>();

				// Maps a source version ID to the ID of the new version; CopySignatures uses it
				// after the loop to copy signatures onto the new versions.
				var filesForImport = new Dictionary<long, long>();
				// Maps each source file to its new file for the same signature-copy step.
				var filesForImportMap = new Dictionary<DocumentFile, DocumentFile>();
				// Takes a snapshot of the source IDs so that both passes walk the same order, and
				// only IDs that also appear in filesToCopy are processed.
				var idsToCopy = new List<long>(filesSource.Where().Members("ID").Select(e => e.GetLong("ID")));

                //Проверка прав на весь список
                foreach (var id in idsToCopy)
                {
                    if (!filesToCopy.Any(e => e.ID == id))
                        continue;
                    var file = (DocumentFile)filesSource[id];
                    if (!file.CheckViewFileRights())
                        noViewFiles.Add(file.FileName);
                }

                // All refused names are joined with commas into one message, and the list is also
                // kept in Data["FileNames"] so callers can read the names without parsing the
                // text.
                if (noViewFiles.Count > 0)
                {
                    string eMessage = String.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errFileNoViewRights"),
                    String.Join(",", noViewFiles.ToArray()));
                    var exc = new DocumentFileException(eMessage, DocumentFileException.ErrorReason.NoViewRights, BusinessObjects.Document.log);
                    exc.Data["FileNames"] = noViewFiles;
                    throw exc;
                }

                foreach (var id in idsToCopy)
                {
                    if (!filesToCopy.Any(e => e.ID == id))
                        continue;
                    var file = (DocumentFile)filesSource[id];

                    if (!file.CheckViewFileRights())
                    {
                        noViewFiles.Add(file.FileName);
                        continue;
                    }
                    // Loads the file with minimal attributes plus its versions/signatures list
                    // before DefaultVersion is logged and copied.
                    file.LoadGeneric(GroupAttributes.Minimal, file.VersionsSignatures.Name);
                    BusinessObjects.Document.log.InfoFormat("ImportFiles: file id {0} version id {1} version {2} name {3}",
                        file.ID, file.DefaultVersion.ID, file.DefaultVersion.MajorVersion, file.FileName);
                    switch (fileImportMode)
                    {
                        // A new empty file is initialized from the source's default version, so it
                        // receives that version's content under the same name and type.
                        case SaveFileMode.doCreateNewVersions:
                            {
                                var newDefaultVersion = file.DefaultVersion;
                                DocumentFile newFile = (DocumentFile)Document.CreateNewEmptyFile();
                                newFile.InitFile(file.FileName, file.FileType, newDefaultVersion);
                                newFile.SetTempAttributes();
                                newFile.CreateDefaultVersionList();
                                // Dictionary.Add throws if the same source version ID is added
                                // twice.
                                filesForImport.Add(newDefaultVersion.ID, newFile.DefaultVersion.ID);
                                // A new document has no stored file list yet, so the new file is
                                // attached to it explicitly; a saved document skips this step.
                                if (Document.State == ObjectState.New)
                                    newFile.AddToNewDocument(Document);
                                filesForImportMap.Add(file, newFile);
                            }
                            break;
                        case SaveFileMode.doCopyFiles:
                        // Both copy modes share CopyFilesWithVersions, which fills the same two
                        // maps; any other mode value adds nothing for the file.
                        case SaveFileMode.doCreateNewFiles:
                            Document.CopyFilesWithVersions(file, filesForImport, filesForImportMap);
                            break;
                    }
                }
                // Runs once after every file is handled, because it needs the complete version and
                // file maps.
                Document.CopySignatures(filesForImport, filesForImportMap);
            }

		    /// <summary>
		    /// Выполняет подпись объекта с сохранением в БД
		    /// </summary>
		    /// <param name="operTypeName">Тип операции при подписи</param>
		    /// <param name="versions">Версии файлов для подписи</param>
		    /// <param name="notes">Примечание к операции подписи</param>
		    /// <returns>true - если подпись успешно добавлена</returns>
		    public virtual bool Sign(string operTypeName, ICollection<IFileSource> versions, string notes, long instructionID)
			{
				// Without an enabled security context, nothing is signed or saved; the call only
				// logs a warning and returns false.
				if (!SecurityContext.Current.Enabled)
				{
					BusinessObjects.Document.log.Warn("Метод Sign, система безопасности недоступна");
					return false;
				}
				SecurityContext.Current.BeginDocOperation();

				byte[] bSign;

				var filesSorted = new List<IFileSource>(versions.Count);
				// Insertion sort by ModelKey ascending: each version goes before the first entry
				// whose key is greater than or equal to it. For example, keys 3, 1, 2 give [3],
				// then [1,3], then [1,2,3], so signatures are produced in a fixed order whatever
				// order the input had.
				foreach (var file in versions)
				{
					var i = 0;
					foreach (var currFile in filesSorted)
					{
						if (currFile.ModelKey.CompareTo(file.ModelKey) >= 0)
						{
							break;
						}
						i++;
					}
					filesSorted.Insert(i, file);
				}

				var requestBuilder = DataSource.CreateRequestBuilder();
				var actionBuilder = requestBuilder.CreateSignAction("DOCUMENT", Document.UID);
				// The operation type name is resolved to an ID and to a signature format; the ID
				// goes onto the action and into the combined operation signature.
				var operationTypeId = GuidHelper.GetGuid(VocabulariesLists.Instance.GetOperTypeIDByName(operTypeName));
				var signFormat = VocabulariesLists.Instance.GetOperTypeSignFormat(operTypeName);
				var contentDictionary = new Dictionary<long, byte[]>(versions.Count);
				actionBuilder.OperationID = operationTypeId;
				foreach (var file in filesSorted)
				{
					// One failed file signature aborts the whole operation with false, and nothing
					// is sent to the data source.
					if (!file.CreateSign(signFormat, out bSign))
					{
						BusinessObjects.Document.log.Error("Метод Sign, не удалось подписать файл или версию");
						return false;
					}
					// Each file's signature is stored twice: keyed by numeric ID for the operation
					// signature, and by ModelKey GUID on the sign action.
					contentDictionary.Add((long)file.ID, bSign);
					actionBuilder.AddObjectSignature((Guid)file.ModelKey, bSign);
				}

				// The operation signature covers the type ID and all per-file signatures; null
				// aborts the call, otherwise it goes on the action as Base64.
				bSign = DocOperationItem.CreateOperationSignature(operationTypeId, contentDictionary);
				if (bSign == null)
					return false;
				actionBuilder.EDS = Convert.ToBase64String(bSign);

				if (!String.IsNullOrEmpty(notes))
				{
					actionBuilder.Notes = notes;
				}
				var actionAttributes = new Dictionary<OperationAttribute, object>
				                       	{
				                       		{OperationAttribute.InstructionID, instructionID}
				                       	};
				var docOperAttributes = new Dictionary<DocOperationAttribute, object>
				                        	{
				                        		{DocOperationAttribute.InstructionID, instructionID},
				                        		{DocOperationAttribute.Notes, notes}
				                        	};

				// The save receives the operation signature, the per-file signatures and the
				// instruction ID both as action attributes and as operation attributes, and the
				// notes as an operation attribute.
				string result = DataSource.SaveDocumentSign(
						operTypeName, CommonUtils.ConvertTo<int>(Document.ID), bSign, contentDictionary, false, actionAttributes, docOperAttributes);
				// The signature list is flagged stale, and the operations list is loaded into its
				// collection and its change ended with false, so later reads show the new
				// operation.
				Document.Signatures.NeedsReload = true;
				var list = DocOperationItem.FindDocOpersList(Document.ID);
				list.Load("Operations"); //только заполнение коллекции
				list.EndChange(false);
				// Success is a string match against LockResults.Success; any other returned text
				// yields false even after the steps above have run.
				return result == LockingResult.LockResults.Success.ToString();
			}

			#region Document file operations
			public virtual bool CheckAllowAddFile()
			{
				// The cast throws InvalidCastException if the container is not a Journal; the
				// RIGHTS list is loaded first so the check sees current rights.
				var container = ((Journal)ContainerList.Container);
				container["RIGHTS"].Load("RIGHTS");
				return container.CheckCreateFileRight();
			}
			
			/// <summary>
			///  Добавление списка файлов к документу
			/// </summary>
			public virtual IOperationResult AddFiles(IEnumerable<string> fileNames)
			{
				var result = new OperationResult();
				var nonReplacedFiles = new List<string>();
				var exceptionMessages = new StringBuilder();
				// Every exit from the loop, and the end of the method, calls EndUpdate, so
				// BeginUpdate and EndUpdate stay paired even when a file fails.
				Document.BeginUpdate();
				foreach (string fileName in fileNames)
				{
					// Duplicates are found by comparing only the file name part of the path with
					// the FullName of existing files; the user is asked, and answering No skips
					// that file.
					if (Document.Files.Select(x => x.FullName).Contains(Path.GetFileName(fileName)))
					{
						var question = String.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "qstFileAlreadyExists", "qstFileAlreadyExists"),
							Path.GetFileName(fileName));
						OperationResult.UserChoise choise = BusinessLayerContext.AskUserWithResult(null,
							new OperationResult(MessageType.Question, question, 
                                                                                OperationResult.MessageButtonsType.YesNo));
						//нажали Нет
						if (choise == OperationResult.UserChoise.No)
							continue;
					}
					try
					{
						var addFileResult = Document.AddFile(fileName);
						// Any result other than Information ends the whole batch and returns that
						// result; files added earlier in the loop stay added.
						if (addFileResult.InfoType != MessageType.Information)
						{
							Document.EndUpdate();
							return addFileResult;
						}
						// Holds the paths that were added successfully; they become the
						// operation's result.
						nonReplacedFiles.Add(fileName);
					}
					catch (SecurityClientException s)
					{
                        Document.EndUpdate();
                        return SecurityHelper.GetErrorResult(s, null);
                    }
					catch (Exception x)
					{
						// Other failures are logged and the file name collected, and the loop goes
						// on with the next file.
						BusinessObjects.Document.log.Error("Файл не добавлен: " + fileName, x);
						exceptionMessages.AppendLine(fileName);
					}
				}
				// Only a saved document reloads its file list; a new one keeps the in-memory list
				// that AddFile filled.
				if (Document.State != ObjectState.New)
				{
					Document.Files.NeedsReload = true;
				}
				result.SetResult(nonReplacedFiles);
			    // The names of failed files are passed to SetResult after the added paths.
			    if (exceptionMessages.Length > 0)
					result.SetResult(exceptionMessages);
			    Document.EndUpdate();
                return result;
			}

			/// <summary>
			/// Добавление файла к документу
			/// </summary>
			public virtual IOperationResult AddFile(string fullName)
			{
				// Forwards to the three-argument overload with 0 and an empty string.
				return AddFile(fullName, 0, "");
			}
		}
		#endregion

		/// <summary>
		/// Находится ли в списке прав доступа пользователь.
		/// </summary>
		/// <param name="accessList">Список прав доступа к объекту.</param>
		/// <param name="userId">Идентификатор пользователя.</param>
		public static bool AccessUserExist(IList<AccessUserObject> accessList, long userId)
		{
			// A null or empty list means no user has access; otherwise any entry with the same Id
			// gives true.
			if (accessList == null || accessList.Count == 0)
				return false;
			return accessList.Any(item => (item.Id == userId));
		}

        /// <summary>
        ///  Сохраняет выбранные файлы во время групповой выгрузки в локальное хранилище.
        /// </summary>
        /// <param name="files">Выбранные файлы</param>
        /// <param name="getPath">Метод для получения пути сохранения файлов</param>
        /// <param name="performStep">ProgressBar</param>
        /// <param name="token">Для отмены сохранения</param>
        public IOperationResult GroupSaveFilesInOS(
            IEnumerable<IFileSource> files, ShowSelectFolderDialogDelegate getPath, Action performStep, CancellationToken token)
        {
            // Runs the static export with this document.
            return GroupSaveFilesInOS(this, files, getPath, performStep, token);
        }

        /// <summary>
        /// Failures are collected in fileDict as source object to message key, and staged files in
        /// saveFileDict as version to temp path. A cancellation found between steps returns a plain
        /// Warning result without the collected data.
        /// </summary>
        public static IOperationResult GroupSaveFilesInOS(
            IRuntimeDocument document, IEnumerable<IFileSource> files, ShowSelectFolderDialogDelegate getPath, Action performStep, CancellationToken token)
        {
            var result = new OperationResult(MessageType.Information);
            // Without the needed access level no file is processed; the error names the document
            // title.
            if (!document.CheckAccessLevel())
            {
                result.InfoType = MessageType.Error;
                result.Message = "errGroupSaveFileNoAccess";
                result.SetResult(new object[]{document.Title});
                return result;
            }

            if(token.IsCancellationRequested)
                return new OperationResult(MessageType.Warning);
            // The document's file list is loaded once before the loop, with list-item attributes.
            document.Files.Load(GroupAttributes.ListItem.ToString());
            var fileDict = new Dictionary<IFileSource, string>();
            var saveFileDict = new Dictionary<IFileSource, string>();
            foreach (var fileSource in files)
            {
                if (token.IsCancellationRequested)
                    return new OperationResult(MessageType.Warning);
                IFileSource file = fileSource;
                IFileVersion file_ver = null;
                if (file is IDocumentFile)
                {
                    var file_doc = (IDocumentFile) file;
                    file_doc.LoadGeneric(GroupAttributes.ListItem);
                    // A deleted document file is replaced by its current counterpart when one
                    // exists and is not deleted; otherwise the file is reported as deleted and
                    // skipped.
                    if (file_doc.State == ObjectState.Deleted)
                    {
                        var actualFileVer = document.GetActualDocumentFile(file_doc);
                        if (actualFileVer != null && actualFileVer.State != ObjectState.Deleted)
                            file = actualFileVer;
                        else
                        {
                            fileDict.Add(fileSource, "errGroupSaveFileDeleted");
                            continue;
                        }
                    }
                    // The version is taken from the file in use, so for a deleted file it comes
                    // from its current counterpart.
                    file_ver = ((IDocumentFile)file).DefaultVersion;
                }
                if (token.IsCancellationRequested)
                    return new OperationResult(MessageType.Warning);
                // A source that is not a document file is used directly as a version.
                if(file_ver == null)
                {
                    file_ver = fileSource as IFileVersion;
                }
                if (token.IsCancellationRequested)
                    return new OperationResult(MessageType.Warning);
                // The version is loaded with minimal attributes before its state and rights are
                // checked; a deleted version is reported and skipped.
                file_ver.Load(GroupAttributes.Minimal.ToString());
                if (file_ver.State == ObjectState.Deleted)
                {
                    fileDict.Add(fileSource, "errGroupSaveFileVersionDeleted");
                    continue;

                }
                if (token.IsCancellationRequested)
                    return new OperationResult(MessageType.Warning);
                // Two separate checks follow, each with its own message key: the status flag must
                // allow viewing, and the user must have view rights on the file.
                if (!file_ver.CheckFileStatusFlagRights("ViewFlag"))
                {
                    fileDict.Add(fileSource, "errGroupSaveFileStatusProhibeted");
                    continue;
                }
                if (token.IsCancellationRequested)
                    return new OperationResult(MessageType.Warning);
                if (!file_ver.CheckViewFileRights())
                {
                    fileDict.Add(fileSource, "errGroupSaveFileNoRights");
                    continue;
                }
                if (token.IsCancellationRequested)
                    return new OperationResult(MessageType.Warning);
                string tempFile;
                try
                {
                    // The content is first written to a temp file, so a folder is requested only
                    // after at least one file was staged; an error writing it is reported as an IO
                    // failure for that source.
                    tempFile = file_ver.SaveAsTempFile();
                    saveFileDict.Add(file_ver, tempFile);
                }
                catch (Exception ex)
                {
                    fileDict.Add(fileSource, "errGroupSaveFileIO");
                    continue;
                }
                if (token.IsCancellationRequested)
                    return new OperationResult(MessageType.Warning);
                // The progress callback is optional and runs once per staged file, not for skipped
                // ones.
                if (performStep != null)
                    performStep();
            }
            // Records the number of requested files; when nothing could be staged, the failure map
            // is returned as an error.
            result.SetResult(files.Count());
            if (saveFileDict.Count == 0)
            {
                result.InfoType = MessageType.Error;
                result.SetResult(fileDict);
                return result;
            }
            if(token.IsCancellationRequested)
                return new OperationResult(MessageType.Warning);
            // A null path means the user cancelled the folder choice: staged temp files are
            // deleted, errors on deletion are ignored, and a Warning is returned.
            var path = getPath();
            if (path == null)
            {
                foreach (var tempFile in saveFileDict.Values)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return new OperationResult(MessageType.Warning);
            }
            if(token.IsCancellationRequested)
                return new OperationResult(MessageType.Warning);
            foreach (var fs in saveFileDict)
            {
                // The target name comes from the version's own OS file name, so two versions with
                // the same name overwrite each other in the chosen folder.
                var filePath = Path.Combine(path, fs.Key.GetFileNameInOS());
                try
                {
                    // File.Move throws when the target exists, so an existing file is deleted
                    // first; any failure marks that version with the IO message key.
                    if(File.Exists(filePath))
                        File.Delete(filePath);
                    File.Move(fs.Value, filePath);
                }
                catch (Exception ex)
                {
                    fileDict.Add(fs.Key, "errGroupSaveFileIO");
                }
            }
            // Files that were saved keep the Information result; any recorded failure turns the
            // whole result into an Error that carries the failure map.
            if (fileDict.Count > 0)
            {
                result.InfoType = MessageType.Error;
                result.SetResult(fileDict);
            }
            return result;
        }
	}
}
