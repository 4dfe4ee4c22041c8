/*
 * Document-strategy operations for attached files, logical deletion to the archive, attribute
 * copying and sheaf import. File adds and deletes branch on state. A new, unsaved document only
 * gets in-memory changes. A persisted one is stored, or deleted on the server, at once, with
 * locks, rights and file-status checks first. Most failures come back as an OperationResult
 * carrying a message key or text for the caller to show. DeleteLogical instead talks to the user
 * through BusinessLayerContext and returns a bool.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.DocumentStrategy;
using TalbeVia.BusinessObjects.Import;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Properties;
using TalbeVia.BusinessObjects.TableAdapters;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Interfaces.Connection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.Security.Client;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.CommonGui;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using ResolutionCompletedEventArgs = TalbeVia.BusinessObjects.Utils.ResolutionCompletedEventArgs;
using Sign = TalbeVia.CommonTypes.ServerTypes.Sign;
using ParseDataOptions = TalbeVia.BusinessObjects.Interfaces.ParseDataOptions;
using Task = System.Threading.Tasks.Task;
using ClientCore = TalbeVia.Client.Core;
using PublicInterfaceAttribute = TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.PublicInterfaceAttribute;
using TalbeVia.Common.Client.Plugins;
using System.Threading.Tasks;
using ConnectionManager = TalbeVia.Security.Client.ConnectionManager;
using EntityNameAttribute = TalbeVia.BusinessObjects.Utils.EntityNameAttribute;
using CompoundKey = TalbeVia.CommonTypes.CompoundKey;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Документ в реестре
	/// </summary>
	public partial class Document : CardDescribed, IRuntimeDocument
	{
        public partial class DocumentStrategyBase
		{
			/// <summary>
			/// Checks run in a fixed order: extension, create-file right, size, file lock. Only
			/// then is a DocumentFile created, so a rejected file leaves the document untouched.
			/// </summary>
			public virtual IOperationResult AddFile(string fullName, long fileStatusID, string fileName)
			{
				log.InfoFormat("AddFile: {0}", fullName);

				var returnResult = new OperationResult(MessageType.None);

				IList<string> allExtensions = FileHelper.GetAllExtensions();

				string ext = Path.GetExtension(fullName);

				if (!string.IsNullOrEmpty(ext))
				{
					// Strips the leading dot so "report.PDF" becomes "PDF", which then matches a
					// known extension case-insensitively. A name with no extension fails the next
					// check with an empty ext in the message.
					ext = ext.Substring(1, (ext.Length - 1));
				}

				if ((string.IsNullOrEmpty(ext)) || (allExtensions.Where(x => string.Compare(x, ext, true) == 0).Count() == 0))
				{
					return new OperationResult(MessageType.Error, "errAddFileWrongExt") { AdditionalText = new[] { ext, string.Join(",", allExtensions) } };
				}

				var journal = (Journal)ContainerList.Container;
				// Rights are reloaded just before checking, so the journal's rights group is
				// current.
				journal["RIGHTS"].Load("RIGHTS");
				bool allow = journal.CheckCreateFileRight();
				if (!allow)
				{
					return new OperationResult(MessageType.Error, "errFileAttachDenied");
				}

				// A MaxFileSize of zero or less disables the limit. Otherwise the file length in
				// bytes is divided by 1024 and compared as kilobytes: 3,145,728 bytes is 3072 KB,
				// which exceeds a limit of 2048 and returns a warning.
				int maxFileSizeValue = Options.GetValueInt("MaxFileSize");
				if (maxFileSizeValue > 0)
				{
					double actFileSize = (new FileInfo(fullName)).Length;

					if ((actFileSize / 1024) > maxFileSizeValue)
					{
						string messageFormat = TalbeViaResourceManager.Instance.GetString("MessagesGroup",
																					 "wrnMaxFileSize");
						return new OperationResult(MessageType.Warning, string.Format(messageFormat, Path.GetFileName(fullName), maxFileSizeValue));
					}
				}

				var file = new FileAdapter(fullName);

				if (file.IsOpenedByAnotherProcess)
				{
					string errMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup",
																				 "usedByAnotherProcessErrMessage",
																				 Path.GetFileName(fullName));
					return new OperationResult(MessageType.Error, errMessage);
				}

				var newFile = Document.CreateNewFile(fullName);

				if (fileStatusID > 0)
				{
					// An unknown status ID is silently ignored and the file keeps its default
					// status.
					var fileStatus =
						BusinessObject.VocabulariesList["FILESTATUSES"][(CompoundKey)fileStatusID] as
						IIdentifiableBusinessObject;
					if (fileStatus != null)
						newFile.SetReference("StatusFile", fileStatus);
				}

				if (!string.IsNullOrEmpty(fileName))
				{
					newFile.FileName = fileName;
				}


				// The key is captured before Store so the finally block can always remove the
				// tracked saved object, whether the store succeeds, fails or throws.
				CompoundKey key = newFile.ModelKey;

				// In a new document the file is only attached in memory between BeginUpdate and
				// EndUpdate. Nothing is stored, and the operation list is not reset.
				if (Document.State == ObjectState.New)
				{
					Document.BeginUpdate();

					newFile.LocalPath = fullName;
					newFile.SetTempAttributes();
					newFile.CreateDefaultVersionList();
					returnResult.SetResult(newFile);
					newFile.AddToNewDocument(Document);
					Document.EndUpdate();

					return returnResult;
				}
				else
				{
					try
					{
						StoreResult storeResult;
						try
						{
							storeResult = newFile.Store();
							if (storeResult != StoreResult.Succeed)
							{
								log.WarnFormat("AddFile: {0}", fullName);
								return new OperationResult(MessageType.Error, "Не удалось сохранить файл.");
							}
						}
						catch (Exception ex)
						{
							log.ErrorFormat("AddFile: {0}; {1}", fullName, ex);

							// Closes the change and update scopes before rethrowing, so the
							// document and file are not left mid-edit.
							Document.EndChangeInternal();
							newFile.EndUpdate();

							throw;
						}
					}
					finally
					{
						Document.RemoveSavedObject(key);
					}
				}

				// Reached only after a successful store. The document's cached operation list is
				// cleared so it reflects the new file.
				DocOperationItem.ResetOperationList(Document.ID);
				returnResult.SetResult(newFile);

				return returnResult;
			}

			/// <summary>
			/// The handling depends on the file's state. A new file is only removed from the
			/// document's FILES list. A saved, modified file is swapped for its actual counterpart
			/// before removal. Any other state is deleted on the server after edit, rights and
			/// status checks and a lock.
			/// </summary>
			public virtual OperationResult DeleteFile(Guid fileID)
			{
				var file = Document[fileID] as DocumentFile;
				if (file == null)
				{
					throw new BusinessLayerException("Файл в документе не найден", log);
				}

				// Если документ в режиме записи
				// У файла нужно сразу загрузить версии и файл данных, чтобы не было проблем с актуальными файлами (которые меняются после сохранения документа)
				if (file.State != ObjectState.New) 
					file.LoadGeneric(GroupAttributes.VERSIONS | GroupAttributes.FILEDATA);

				// Если файл был изменен - нужно удалять актуальный файл 
				if (file.State == ObjectState.Saved)
				{
					// When an actual counterpart exists, fileID is updated together with file so
					// later steps refer to the same object.
					var actualDocumentFile = Document.GetActualDocumentFile(file);
					if (actualDocumentFile != null && actualDocumentFile is DocumentFile)
					{
						file = (DocumentFile)actualDocumentFile;
						fileID = file.UID;
					}
				}
				// Если документ в режиме чтения то нужно обязательно проверить доступность редактирования.
				if (file.State != ObjectState.New && file.State != ObjectState.Saved)
				{
					// The document is loaded before CanEdit and the rights checks are read.
					Document.LoadGeneric();

					if (!file.CanEdit)
					{
						string message = TalbeViaResourceManager.Instance.GetString("MessagesGroup",
																				 "wrnDelFileDocLocked");
						// Returns OKCancel so the caller can show who is editing the file. Nothing
						// has been changed at this point.
						return new OperationResult(MessageType.Warning, String.Format(message, file.CurrentEditorName), OperationResult.MessageButtonsType.OKCancel);
					}
					if (!file.CheckDeleteFileRights())
						return new OperationResult(MessageType.Error, "errFileDeleteRights");

					if (!file.CheckFileStatusFlagRights("DeleteFlag"))
						return new OperationResult(MessageType.Warning, "wrnFileStatusDelete");

					// The server delete runs only if this session actually holds the lock. The
					// finally releases the lock even when DataSource.DeleteFile throws.
					file.LockObject();
					if (file.IsMyLock)
					{
						file.FireDeleting();
						try
						{
							DataSource.DeleteFile(fileID, Document.UID);
						}
						finally
						{
							if (file.IsMyLock) file.UnlockObject();
						}
					}
					else
					{
						string errMessage = TalbeViaResourceManager.Instance.GetString("MessagesGroup",
																				 "UnableToDeleteUnlockedFile");
						throw new DocumentFileException(errMessage, log);
					}
				}

				Document.RemoveObject("FILES", file);
				if (Document.State == ObjectState.New)
				{
					file.State = ObjectState.Saved;
					Document.RemoveObject("FILES", file);
				}

				// Listeners are notified only after the file is out of the list, so they see the
				// updated file set.
				Document.OnFileListChanged();
				file.FireDeleted();
				file.State = ObjectState.Saved;
				return new OperationResult(MessageType.None);
			}

			public virtual OperationResult DeleteFileVersion(Guid versionID, Guid fileID)
			{
				// A deleted document is reported as an error result, while a logically deleted one
				// is left to CheckDeletedLogical.
				if (Document.IsDeleted())
					return new OperationResult(MessageType.Error, "errVersionDeleteDocumentDeleted");

				Document.CheckDeletedLogical();
				var file = (DocumentFile)Document[fileID];

				if (file == null)
					throw new BusinessLayerException(log, "Файл не найден verID={0} fileID={1}", versionID, fileID);


				OperationResult removeResult = file.DeleteVersion(versionID);
				// Follow-up happens only when the version deletion produced no message. When the
				// version ID equals the file ID and the file is persisted, the document is flagged
				// for reload inside a change scope.
				if (removeResult.InfoType == MessageType.None)
				{
					Document.OnFileListChanged();
					if ((fileID == versionID) && (file.State != ObjectState.New))
					{
						Document.BeginChange();
						Document.NeedsReload = true;
						Document.EndChange();
					}
				}

				return removeResult;
			}

			/// <summary>
			/// Identity, registration, container and USERS fields are skipped, as is anything the
			/// target document lacks. Linked attributes are set as temp attributes rather than
			/// assigned, because they may be only partly filled and need separate loading. Children
			/// are copied the same way, except USERS. The source is finally recorded as
			/// BaseDocument.
			/// </summary>
			public virtual void CopyAttributesFrom(IDocument sourceDocument)
			{
				var sourceDocument1 = sourceDocument.Cast<Document>();

				// The source is loaded in ALL mode so every attribute and child is available
				// before copying.
				sourceDocument1.EnsureMode(GroupAttributes.ALL);

				foreach (IAttribute att in sourceDocument1.Entity.AllAttributes)
				{
					switch (att.Name)
					{
						case "ObjID":
						case "CardID":
						case "RegistrationNumber":
						case "RegistrationDate":
						case "ContainerName":
						case "ContainerID":
						case "ID":
						case "JournalID":
						case "USERS":
							continue;
						default:

							if (!Document.Attributes.Contains(att.Name)) continue;

							// Атрибут ссылка может быть заполнен не полностью, его нужно подгружать отдельно
							if (att is ILinkedAttribute)
							{
								Document.SetTempAttribute(att.Name, sourceDocument.Attributes[att.Name]);
								continue;
							}
							break;
					}
					// Only plain attributes reach this line; the continue statements above bypass
					// the skipped and linked ones.
					Document.Attributes[att.Name] = sourceDocument.Attributes[att.Name];
				}

				foreach (IChild childObject in sourceDocument1.Entity.AllChilds)
				{
					switch (childObject.Name)
					{
						case "USERS":
							continue;
					}

					if (!Document.Attributes.Contains(childObject.Name)) continue;

					Document.Attributes[childObject.Name] = sourceDocument.Attributes[childObject.Name];
				}

				Document.BaseDocument = sourceDocument;
			}

			/// <summary>
			/// Операция перемещение в архив.
			/// </summary>
			/// <returns> вернет true если документ перемещен в архив, иначе false </returns>
			public virtual bool DeleteLogical()
			{
				Document.CheckDeletedLogical();
				//права на удаление в архив
				bool canMoveToArchive = Document.Journal.CheckRight(2146L);
				if (!canMoveToArchive)
				{
					BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Warning, "deleteDocumentNoRights",
																			 OperationResult.MessageButtonsType.OKCancel,
																			 Document.DocumentName));
					return false;
				}

				//Последнее подтверждение удаления в архив у пользователя.
				bool deleteResult = BusinessLayerContext.AskUser(null,
					new OperationResult(MessageType.Question, "textDeleteDocument",
						OperationResult.MessageButtonsType.YesNo,
						Document.DocumentName));
				if (!deleteResult)
					return false;

				//есть активные поручения
				if (Document.HasActiveInstructions)
				{
					deleteResult = BusinessLayerContext.AskUser(null,
						new OperationResult(MessageType.Question, "deleteDocumentHasActiveInstructions",
							OperationResult.MessageButtonsType.YesNo,
							Document.DocumentName));
					if (!deleteResult)
						return false;
				}

				//Блокировка документа
				Document.LockObject();
				if (!Document.IsMyLock)
				{
					BusinessLayerContext.ShowUserMessage(null,
						new OperationResult(
							MessageType.Warning,
							"deleteDocumentLocked",
							OperationResult.MessageButtonsType.OKCancel,
							Document.DocumentName,
							Document.CurrentEditorName));
					return false;
				}

				//Если у документа есть отчеты, то каждый раз напоминать, что у него есть отчеты и будут ли они тоже удалены.
				if (Document.HasReports)
				{
					deleteResult = BusinessLayerContext.AskUser(null,
						new OperationResult(MessageType.Question, "deleteDocumentHasReports",
							OperationResult.MessageButtonsType.YesNo,
							Document.DocumentName));
					if (!deleteResult)
					{
						Document.UnlockObject();
						return false;
					}
				}

				//Операция внутренего удаления документа в архив.
				try
				{
					Document.StrategiesDeleteObjectLogicalBase();
					Document.Refresh();
				}
				catch (LockException ex)
				{
					// The lock holder's name comes from the USERS vocabulary, with a placeholder
					// text if the user is not found.
					IBusinessObject loguser = VocabulariesLists.Instance["USERS"][ex.EditorID];
					string uName = (loguser != null) ? loguser.Attributes.GetString("Name") : "<Пользователь не найден>";
					BusinessLayerContext.ShowUserMessage(null,
						new OperationResult(
							MessageType.Warning,
							"deleteDocumentLocked",
							OperationResult.MessageButtonsType.OKCancel,
							Document.DocumentName,
							uName));
					return false;
				}
				catch (AccessDeniedException)
				{
					BusinessLayerContext.ShowUserMessage(null,
						new OperationResult(
							MessageType.Warning,
							"errNoRightDeleteDocument",
							OperationResult.MessageButtonsType.OKCancel,
							Document.DocumentName));
					return false;
				}
				catch (Exception ex)
				{
					BusinessLayerContext.ShowUserMessage(null,
						new OperationResult(
							MessageType.Error,
							ex.Message,
							OperationResult.MessageButtonsType.OKCancel));
					return false;
				}
				finally
				{
					// Runs on success and on every handled exception, so the lock from LockObject
					// is released. Document.Refresh runs before it, while the lock is still held.
					Document.UnlockObject();
				}
				return true;
			}

			public virtual bool Undelete()
			{
				// At this level every call throws, stating that the document is not logically
				// deleted.
				throw new BusinessLayerException("Документ не является логически удаленным", log);
			}

			public virtual void ImportSheafs(IObjectList newSheafs)
			{
				// Import is only allowed into a document with no sheafs, so duplicates cannot be
				// created. Each new sheaf copies the child document, comment and type and is
				// stored immediately.
				if (Document.Sheafs.Count > 0) throw new NotSupportedException(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errDocumentImportSheafs"));
				foreach (IBusinessObject sheaf in newSheafs)
				{
					IDocumentSheaf oneSheaf = Document.Sheafs.CreateNewObject();
					var sheaf1 = sheaf as IDocumentSheaf;

					oneSheaf.ParentDocument = Document;
					oneSheaf.ChildDocument = sheaf1.ChildDocument;
					oneSheaf.Comment = sheaf1.Comment;
					oneSheaf.Type = sheaf1.Type;

					oneSheaf.Store();
				}
			}
	    }
    }
}
