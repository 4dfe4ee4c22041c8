/*
 * Keeps the file side of the local store. Incoming files are written chunk by chunk into a flat
 * temp folder under their hex hash. Once verified, they are moved into a main folder split by the
 * last two hex characters and recorded in the LocalFile table of an SQLite database.
 * FileInStoragePath reads the stored OriginalName to rebuild the extension, so most main-storage
 * file access first runs a database lookup. CheckFile joins the two areas by handing a
 * hash-verified file to MoveFileToStorage, which moves it and inserts the LocalFile row. Check
 * applies numbered SQL upgrade scripts and is called before the size queries, and the
 * request-queue methods wrap their table edits in scopes on which Complete is the last call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Data.DataQueue;
using TalbeVia.Client.Offline.Data.RepositorySynchronization;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Client.Offline.Productions;
using Talbevia.Client.CommonTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Common.Helpers;
using log4net;
using log4net.Core;
using TalbeVia.Client.Offline.Data.Scheduler;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.Common.Interfaces.Exceptions;

using TalbeVia.CommonTypes.Utils;
using CommonTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.CommonTools;
using FileInfo = TalbeVia.Offline.Common.FileInfo;

namespace TalbeVia.Client.Offline.Data
{
	public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable
	{
		#region Локальное хранилище.
		/// <summary>
		/// Сохраняет кусок файла в указанном месте файла.
		/// </summary>
		/// <param name="fileInfo">Информация о файле</param>
		/// <param name="offset">Смещение для записи</param>
		/// <param name="chunk">Записываемый кусок файла</param>
		public void StoreFileChunk(FileInfo fileInfo, long offset, byte[] chunk)
		{
			Log.DebugFormat("LocalStorage.StoreFileChunk: вход в метод");

			// The temp path comes from the hash alone, so every chunk of one file lands in the
			// same temp file whatever order the chunks arrive in.
			string filePath = FileInTempPath(fileInfo.Hash);

			// The temp directory must exist before the FileStream opens, or the constructor
			// throws.
			CheckDirectory(filePath);

			// OpenOrCreate keeps bytes already written by earlier calls, and writing after a seek
			// past the current end makes the file longer.
			using (FileStream fileStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
			{
				fileStream.Seek(offset, SeekOrigin.Begin);
				fileStream.Write(chunk, 0, chunk.Length);
			}

			Log.DebugFormat("LocalStorage.StoreFileChunk:выход из метода");
		}

		/// <summary>
		/// Кусок файла из указанного места
		/// </summary>
		/// <param name="fileInfo">Информация о файле</param>
		/// <param name="offset">Смещение в файле</param>
		/// <param name="size">Размер куска для чтения</param>
		/// <returns>Возвращаемый кусок файла</returns>
		public byte[] GetFileChunk(FileInfo fileInfo, long offset, int size)
		{
			Log.DebugFormat("LocalStorage.GetFileChunk: вход в метод");

			// Negative arguments are rejected before any database lookup or file access.
			if (offset < 0)                                    
			{
				throw new ArgumentOutOfRangeException("offset", "Параметр не может быть отрицательным");
			}

			if (size < 0)
			{
				throw new ArgumentOutOfRangeException("size", "Параметр не может быть отрицательным");
			}

			// Chunks are served from main storage, not from temp, and building this path queries
			// LocalFile for the file's extension.
			string filePath = FileInStoragePath(fileInfo.Hash);

			// The remaining length is clamped to size before the cast, so large files do not overflow.
			// Example: Size=1000, offset=900, size=4096 gives 100 bytes; offset=1200 gives a
			// negative value, clamped to an empty buffer.
			int bufferLength = (int)Math.Min(fileInfo.Size - offset, (long)size);
			// After the cast a negative remainder becomes 0, so a read starting at or beyond
			// fileInfo.Size returns an empty array.
			bufferLength = bufferLength < 0 ? 0 : Math.Min(bufferLength, size);
			byte[] buffer = new byte[bufferLength];
			// For an empty result the file is never opened, so such a request succeeds even when
			// nothing is on disk.
			if (bufferLength > 0)
			{
				using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					fileStream.Seek(offset, SeekOrigin.Begin);
					// The buffer length comes from fileInfo.Size as the caller passed it, not from
					// the length of the file on disk.
					fileStream.Read(buffer, 0, bufferLength);
				}
			}
			
			Log.DebugFormat("LocalStorage.GetFileChunk: выход из метода");
			return buffer;
		}    


		/// <summary>
		/// Возвращает информацию о временном локальном файле
		/// </summary>
		public FileInfo GetTempFileInfo(FileInfo fileInfo)
		{
			// The temp file is looked up by its bare hex name, with no extension.
			string filePath = FileInTempPath(fileInfo.Hash);
			return GetFileInfo(filePath);
		}


		/// <summary>
		/// Возвращает информацию о кусках временного файла с рассчитанными хешкодами.
		/// </summary>
		/// <param name="fileInfo">Информация о файле</param>
		/// <param name="originalChunks">Фрагменты файла.</param>
		public FileChunkInfo[] GetFileChunkInfo(FileInfo fileInfo, FileChunkInfo[] originalChunks)
		{
			Log.DebugFormat("LocalStorage.GetFileChunkInfo: вход в метод");

			// The result lets the caller compare the hash of each received range with the hash of
			// the original range.
			List<FileChunkInfo> resultChunks = new List<FileChunkInfo>();
			// FileMode.Open makes a missing temp file throw instead of producing an empty list.
			using (FileStream fileStream = new FileStream(FileInTempPath(fileInfo.Hash), FileMode.Open, FileAccess.Read))
			{
				foreach (FileChunkInfo originalChunk in originalChunks)
				{
					// Chunks that start at or beyond the known size are dropped, so the result can
					// be shorter than originalChunks. For example, with Size=1000 a chunk at
					// Offset=768 with Size=512 is trimmed to 232 bytes, and a chunk at Offset=1024
					// is skipped.
					if (fileInfo.Size > originalChunk.Offset)					   
					{
						var newChunk = new FileChunkInfo
						{
							Offset = originalChunk.Offset,
							Size = Math.Min(originalChunk.Size, fileInfo.Size - originalChunk.Offset)
						};
						byte[] chunk = new byte[newChunk.Size];

						fileStream.Seek(newChunk.Offset, SeekOrigin.Begin);
						fileStream.Read(chunk, 0, chunk.Length);
						// Only the bytes inside the trimmed range are hashed, so a last chunk is
						// compared by its real length.
						byte[] chunkHash = CryptographyHelper.GetHash(chunk);

						newChunk.Hash = chunkHash;

						resultChunks.Add(newChunk);
					}
				}
			}

			Log.DebugFormat("LocalStorage.GetFileChunkInfo: выход");

			return resultChunks.ToArray();
		}

		/// <summary>
		/// Проверяет, что файл заданного хеша присутствует локально. Во временном хранилище или в основном.
		/// </summary>
		/// <param name="fileInfo">Информация о файле</param>
		/// <param name="flags">Флаги проверки (см CheckFileFlags)</param>
		/// <returns>Есть ли файл</returns>
		public bool CheckFile(FileInfo fileInfo, CheckFileFlags flags)
		{
			Log.DebugFormat("LocalStorage.CheckFile: вход fileInfo: hash={0} size={1},  Flags: {2} ",
				fileInfo.Hash.ToHex(), fileInfo.Size, flags);
			FileInfo newFileInfo;
			string fileName = fileInfo.Hash.ToHex();
			string filePath;

			// If neither location flag is set, both temp and main are searched.
			if ((flags & CheckFileFlags.IncludeTemp) == 0 && (flags & CheckFileFlags.IncludeMain) == 0)
			{
				flags |= CheckFileFlags.IncludeMain | CheckFileFlags.IncludeTemp;
			}

			// Temp is tried first. Because of short-circuiting, filePath holds the first existing
			// location, and main is checked only when temp is not requested or has no file.
			if (((flags & CheckFileFlags.IncludeTemp) > 0 && File.Exists(filePath = FileInTempPath(fileInfo.Hash))) ||
				((flags & CheckFileFlags.IncludeMain) > 0 && File.Exists(filePath = FileInStoragePath(fileInfo.Hash))))
			{
				newFileInfo = GetFileInfo(filePath);
				Log.DebugFormat("LocalStorage.CheckFile: файл {0} присутствует в хранилище", fileName);
			}
			else
			{
				Log.WarnFormat("LocalStorage.CheckFile: файл {0} отсутствует.", fileName);

				// A missing file returns false unless ThrowOnMissingFile asks for an exception.
				if ((flags & CheckFileFlags.ThrowOnMissingFile) > 0)
				{
					throw new LocalFileNotFoundException(Log, "Файл {0} отсутствует в локальном хранилище", fileName);
				}

				return false;
			}

			// The hash read from the found file must match the requested one byte for byte; a null
			// result from GetFileInfo counts as a mismatch.
			if (newFileInfo != null && fileInfo.Hash.SequenceEqual(newFileInfo.Hash))
			{
				Log.DebugFormat("LocalStorage.CheckFile: файл {0} соответствует запрошенному хэшу {1}.", fileName,
					Delayed.ToString(new Delayed.Function(() => newFileInfo.Hash.ToHex())));


				// With IncludeTemp set, the matching file at filePath goes to MoveFileToStorage.
				// That call leaves things as they are when storage already holds a file with this
				// hash.
				if ((flags & CheckFileFlags.IncludeTemp) > 0)
				{
					MoveFileToStorage(filePath, newFileInfo);
				}
				return true;
			}
			else
			{
				Log.WarnFormat("LocalStorage.CheckFile: файл {0} не соответствует запрошенному хэшу {1}.", fileName,
					Delayed.ToString(new Delayed.Function(() => newFileInfo != null ? newFileInfo.Hash.ToHex() : string.Empty)));

				// The throw check comes before the delete check, so with both flags set a
				// mismatching file is reported but not deleted.
				if ((flags & CheckFileFlags.ThrowOnHashMismatch) > 0)
				{
					throw new LocalDataException(Log, "Неверный хэш файла <{0}>", fileName);
				}
				if ((flags & CheckFileFlags.DeleteOnHashMismatch) > 0)
				{
					// DeleteFile removes the LocalFile row and both the main and the temp copy for
					// this hash.
					DeleteFile(fileInfo.Hash);
				}

				return false;
			}
		}

		/// <summary>
		/// Проверяет, что указанная директория существует
		/// </summary>    
		/// <param name="path">Путь к директории</param>
		private static void CheckDirectory(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentNullException("path");
			}

			// Only the parent directory of the file path is created; a path with no directory part
			// needs nothing.
			string dir = Path.GetDirectoryName(path);

			if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
			{
				try
				{
					Directory.CreateDirectory(dir);
				}
				catch (IOException ex)
				{
					throw new LocalStorageException(Log, ex, "Ошибка создания директории <{0}> локального хранилища", dir);
				}
			}
		}

		private string FileInStoragePath(byte[] hash)
		{
			string fileToken;
			using (var connectionScope = OpenConnectionScope())
			{
				using (var cmd = connectionScope.Connection.CreateCommand())
				{
					// The stored original name supplies the extension under which the file sits in
					// main storage.
					cmd.CommandText = "SELECT OriginalName FROM LocalFile WHERE HashCode=@hash;";
					cmd.AddParameter("@hash", hash.ToHex());
					fileToken = (string)cmd.ExecuteScalar();
					if (!string.IsNullOrEmpty(fileToken))
					{
						// GetExtension keeps the dot, so "report.pdf" gives ".pdf". When no row
						// exists, fileToken stays null and the path has no extension.
						fileToken = Path.GetExtension(fileToken);
					}
				}
			}

			return FileInStoragePath(hash, fileToken);
		}
		/// <summary>
		///  Путь к локальному файлу в основном хранилище
		/// </summary>  
		/// <param name="hash">Хэш файла</param>
		private string FileInStoragePath(byte[] hash, string extension)
		{
			// A null hash is refused here because ToHex would otherwise be called on it.
			if (hash == null)
			{
				throw new ArgumentNullException("hash");
			}
			
			var s = hash.ToHex();

			return FileInStoragePath(s, extension);
		}
        
		private string FileInStoragePath(string fileName)
		{
			return FileInStoragePath(fileName, null);
		}


		private string FileInStoragePath(string fileName, string extension)
		{
			if (string.IsNullOrEmpty(fileName))
				throw new ArgumentNullException("fileName");

			if(extension == null)
				extension = string.Empty;

			// The extension is stripped first, so "ABCD.pdf" still splits on "CD" rather than on
			// "df".
			string name = Path.GetFileNameWithoutExtension(fileName);
			
			
			if (string.IsNullOrEmpty(name))
				throw new LoggedArgumentException(Log, "LocalStorage.FileInStoragePath: некорректное имя файла {0}", fileName);

			// Files are spread over subfolders named by the last two characters of the name. For
			// example, a hash ending in "A1F3" lands in FilesPath\F3\…A1F3.
			string subPath = name.Substring(name.Length - 2);
			string directory = Path.Combine(FilesPath, subPath);
			fileName = Path.Combine(directory, fileName);

			if (extension.Length > 0)
			{
				// ChangeExtension replaces any extension already in fileName, so the given one
				// wins.
				fileName = Path.ChangeExtension(fileName, extension);
			}


			return fileName;
		}
		/// <summary>
		/// Путь к локальному файлу во временном хранилище
		/// </summary>  
		/// <param name="hash">Хэш файла</param>
		private string FileInTempPath(byte[] hash)
		{
			// Temp files are normally addressed without an extension.
			return FileInTempPath(hash, null);
		}

		private string FileInTempPath(byte[] hash, string extension)
		{
			if (hash == null)
			{
				throw new ArgumentNullException("hash");
			}
			var s = hash.ToHex();

			return FileInTempPath(s, extension);
		}


		private string FileInTempPath(string fileName, string extension)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				throw new ArgumentNullException("fileName");
			}
			if(extension == null)
				extension = string.Empty;

			// Temp files sit directly in TempPath, with no two-character subfolders.
			fileName = Path.Combine(TempPath, fileName);

			if (extension.Length > 0)
			{
				fileName = Path.ChangeExtension(fileName, extension);
			}

			return fileName;
		}
		#endregion

		#region Реализация ILocalFileStorage
		/// <summary>
		/// Проверяет, что файл с указанным кодом хэширования есть в локальном хранилище
		/// </summary>          
		/// <param name="hash">Код хэширования файла</param>
		/// <returns>Есть ли файл</returns>
		public bool ExistsFile(byte[] hash)
		{
			Log.DebugFormat("LocalStorage.ExistsFile: вход в метод");

			if (hash == null)
			{
				throw new LoggedArgumentNullException("LocalStorage.ExistsFile: не задан хэш файла", "hash", Log);
			}
			if (hash.Length == 0)
			{
				throw new LoggedArgumentException("LocalStorage.ExistsFile: передан пустой массив", "hash", Log);
			}

			// Building the path already runs one LocalFile query before the existence query below.
			string filePath = FileInStoragePath(hash);
			bool inDb;

			using (var connectionScope = OpenConnectionScope())
			{
				using (var cmd = connectionScope.Connection.CreateCommand())
				{
					cmd.CommandText = "SELECT 1 FROM LocalFile WHERE HashCode = @hash;";
					cmd.AddParameter("@hash", hash.ToHex());
					inDb = (cmd.ExecuteScalar() != null);
				}
			}
			Log.DebugFormat("LocalStorage.ExistsFile: выход из метода");

			// The result is true only when both a LocalFile row and the file on disk exist; either
			// one alone counts as absent.
			return inDb && File.Exists(filePath);
		}

		/// <summary>
		/// Добавляет п/о к файлу
		/// </summary>        
		public void AddFile(long id, FileInfo fileInfo)
		{
			Log.DebugFormat("LocalStorage.AddFile: вход в метод");

			if (fileInfo == null)
			{
				throw new LoggedArgumentNullException("LocalStorage.AddFile: параметр fileInfo не определен", "fileInfo", Log);
			}

			bool recordExists;
			// The existence check and the write share one scope, so the choice between UPDATE and
			// INSERT is made inside it.
			using (var transactionScope = OpenTransactionScope())
			{
				using (var command = transactionScope.Connection.CreateCommand())
				{
					command.CommandText = "SELECT 1 FROM File WHERE FileID = @objectId;";
					command.AddParameter("@objectId", id);
					recordExists = command.ExecuteScalar() != null;
				}

				// An existing File row is repointed to the LocalFile row with this hash. If no
				// LocalFile row has the hash, the scalar subquery yields NULL and LocalFileID
				// becomes NULL.
				if (recordExists)
				{
					using (var command = transactionScope.Connection.CreateCommand())
					{
						command.CommandText = 
							"UPDATE File SET LocalFileID = (SELECT LocalFileID FROM LocalFile Where HashCode=@hash) WHERE FileID=@objectId;";
						command.AddParameter("@objectId", id);
						command.AddParameter("@hash", fileInfo.Hash.ToHex());
						command.ExecuteNonQuery();
					}
				}
				else
				{
					using(var command = transactionScope.Connection.CreateCommand())
					{
					    command.CommandText =
					        string.Format("INSERT INTO File SELECT {0},0,LocalFileID FROM LocalFile Where HashCode=@hash;", id);
					    command.AddParameter("@hash", fileInfo.Hash.ToHex());
					    command.ExecuteNonQuery();
					}
				}

				transactionScope.Complete();
			}

			Log.DebugFormat("LocalStorage.AddFile: выход из метода");
		}

		public LocalFileInfo[] GetOldFileList(int count)
		{
			var resultList = new List<LocalFileInfo>();

			using(var connectionScope = OpenConnectionScope())
			{
				using(var command = connectionScope.Connection.CreateCommand())
				{
					// First up to count stored files are read, oldest access first, each flagged
					// true as living in main storage.
					command.CommandText = string.Format("SELECT HashCode, Length, LastAccessTime FROM LocalFile ORDER BY LastAccessTime ASC LIMIT {0}", count);
					using(var reader = command.ExecuteReader())
					{
						while(reader.Read())
						{
							var fileInfo = new LocalFileInfo(CommonUtils.HexToBytes(reader.GetString(0)), reader.GetInt64(1), reader.GetDateTime(2), true);
							resultList.Add(fileInfo);
						}
					}
				}
			}



			// Every temp file is added flagged false. Its name is parsed as the hex hash, and its
			// last write time stands in for the access time.
			string[] fileList = Directory.GetFiles(TempPath);
			foreach(string item in fileList)
			{
				System.IO.FileInfo file = new System.IO.FileInfo(item); 
				var fileInfo = new LocalFileInfo(CommonUtils.HexToBytes(file.Name), file.Length, file.LastWriteTime, false);
				resultList.Add(fileInfo);
			}
			// Both sources are merged by time and cut to count. For example, with count=10, ten
			// database rows and three temp files older than all of them give the three temp files
			// plus the seven oldest rows.
			resultList.Sort((x, y) => DateTime.Compare(x.LastAccessTime, y.LastAccessTime));
			var result = resultList.Take(count).ToArray();



			return result;
		}
		#endregion

		#region Реализация ILocalStorage

		/// <summary>
		/// Проверяет целостность локального хранилища
		/// </summary>        
		[SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
		public void Check()
		{
			Log.Info("Проверка целостности локального хранилища.");
			// Storage folders are checked before the database is opened or upgraded.
			CheckStorageFoldersInitialized();

			string scriptFileName = null;
			try
			{
				using (ITransactionScope scope = OpenTransactionScope())
				{
					using (DbCommand cmd = scope.Connection.CreateCommand())
					{
						// A number of -1 means the Version table is absent, so every script
						// numbered 0 or higher runs.
						long number = -1;

						cmd.CommandText = "SELECT Count(*) FROM sqlite_master WHERE type='table' AND name='Version'";

						if ((long) cmd.ExecuteScalar() == 1)
						{
							cmd.CommandText = "SELECT MAX(LastScriptNumber) FROM Version;";
							object value = cmd.ExecuteScalar();
							// MAX over an empty Version table returns NULL, which maps to 0, so
							// script 0 is then treated as already applied.
							number = value != DBNull.Value ? (long)value : 0;
						}

						string defaultAccountingScriptsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts");
		
						// The scripts folder comes from an app setting and defaults to Scripts
						// under the application base directory.
						string scriptsPath = AppSettingsHelper.GetAppSettingsString(LocalStoreScriptsPath, defaultAccountingScriptsPath, true);
           
						DirectoryInfo di = new DirectoryInfo(scriptsPath);
						long currentNumber = number;
						// Scripts run in numeric order of their names, e.g. "9" before "10".
						foreach(var file in di.GetFiles().OrderBy(f => { long n; return long.TryParse(f.Name.Replace(f.Extension, ""), out n) ? n : long.MinValue; }).ThenBy(f => f.Name))
						{
							long tmp;
							// Names that are not numbers are skipped, and only scripts above the
							// recorded number run. For example, with 12 recorded and files 11.sql,
							// 13.sql and 14.sql, scripts 13 and 14 run and currentNumber ends at
							// 14.
							if (long.TryParse(file.Name.Replace(file.Extension, ""), out tmp) && tmp > number)
							{
								using (StreamReader streamReader = new StreamReader(file.FullName))
								{
									cmd.CommandText = streamReader.ReadToEnd();
								}
								// The name is recorded before execution so the catch block can
								// report which script failed.
								scriptFileName = file.FullName;
								Log.Info(scriptFileName);
								cmd.ExecuteNonQuery();
								currentNumber = tmp;
							}
						}
          
						// Each upgrade adds one Version row holding the highest applied number,
						// and MAX reads it back on the next call.
						if (currentNumber > number)
						{
							cmd.CommandText = string.Format("INSERT INTO Version(LastScriptNumber) VALUES({0});", Convert.ToString(currentNumber));
							cmd.ExecuteNonQuery();
						}
					}
					scope.Complete();
				}
			}
			catch (Exception ex)
			{
				// No script name means the failure came before any script started, so it is
				// reported as a creation error rather than an upgrade error.
				if (string.IsNullOrEmpty(scriptFileName))
				{
					throw new LocalStorageException("Ошибка создания БД локального хранилища", ex, Log);	
				}
				throw new LocalStorageException(Log, ex, "Ошибка обновления БД локального хранилища скриптом {0}", scriptFileName);
			}
		}

		/// <summary>
		/// Размер БД локального хранилища  
		/// </summary>
		/// <returns>Размер в байтах</returns>
		public long DatabaseSize()
		{
			// Check runs first, so pending scripts are applied before the size is measured.
			Check();
			// Only the database file at DbFilePath is counted, not the stored files.
			System.IO.FileInfo dbFile = new System.IO.FileInfo(DbFilePath);
			return dbFile.Length;
		}



		/// <summary>
		/// Возвращает размер основного хранилища (без учета временного)
		/// </summary>
		public long FileStorageSize()
		{
			Check();

			using (IConnectionScope connectionScope = OpenConnectionScope())
			using (DbCommand cmd = connectionScope.Connection.CreateCommand())
			{
				// The sum comes from the Length column recorded per file, not from the files on
				// disk, and temp files have no rows here.
				cmd.CommandText = "SELECT SUM(Length) FROM LocalFile";
				object sum = cmd.ExecuteScalar();

				// SUM over an empty table returns NULL, which arrives as DBNull and maps to 0.
				if (sum != DBNull.Value)
				{
					return (long)sum;
				}

				return 0;
			}
		}
		#endregion
		#region Реализация IOperativeDataStorage
		/// <summary>
		/// Синхронизация репозитория
		/// </summary>		
		public void SynchronizeRepository(IClientRepositoryManager repositoryManager)
		{
			Log.Debug("LocalStorage.SynchronizeRepository: вход в метод");
			// The synchronizer works against this storage instance.
			var synchronizer = new RepositorySynchronization.RepositorySynchronizer(this);
			synchronizer.Synchronize();
			Log.Debug("LocalStorage.SynchronizeRepository: выход из метода");
		}

		public void ExecuteRequest(CreateRequestData request)
		{
			using (ITransactionScope transactionScope = OpenTransactionScope())
			{
				// InsertRequest writes inside the scope, and Complete is called only after it
				// returns.
				InsertRequest(request);
				transactionScope.Complete();
			}
		}

		/// <summary>
		/// Удаляет запрос
		/// </summary>
		/// <param name="id">Идентификатор запроса</param>
		public void DeleteRequest(Guid id)
		{
			Log.DebugFormat("LocalStorage.DeleteRequest: вход. id={0}", id);

			using (ITransactionScope transactionScope = OpenTransactionScope())
			{
				RemoveRequest(id);
				transactionScope.Complete();
			}

			Log.Debug("LocalStorage.DeleteRequest: выход из метода");
		}

		public void ReplaceRequest(Guid id, byte[] request, BusinessObjectKey[] contains, BusinessObjectKey[] depends, BusinessObjectKey mainObjectId)
		{
			Log.DebugFormat("LocalStorage.ReplaceRequest: вход. id={0}", id);

			using(ITransactionScope transactionScope = OpenTransactionScope())
			{
				// Old object links are removed before the content is updated and the new depends
				// and contains lists are inserted, all in one scope completed at the end.
				RemoveRequestObjects(id);
				var createRequestData = new CreateRequestData
					{
						Contains = contains, Depends = depends, Content = request, MainObjectId = mainObjectId
					};
				UpdateRequestData(id, createRequestData);
				InsertRequestDepends(id, createRequestData);
				InsertRequestContains(id, createRequestData);

				transactionScope.Complete();
			}

			Log.Debug("LocalStorage.ReplaceRequest: выход из метода");
		}

		public RequestData[] GetRequests(LocalRequestState[] states, int skip, int count, bool includeData)
		{
			if(states == null)
				throw new ArgumentNullException("states");

			Log.DebugFormat("LocalStorage.GetRequests: Получение списка запросов в состоянии {0}", states.LogStructArray());
			var requestsId = new List<Guid>();
			// An empty states array returns an empty result without a query; a null array throws
			// above.
			if(states.Length == 0)
				return new RequestData[0];
			// The states are turned into their integer values joined by commas, so states with
			// values 1 and 3 give "1,3" for the IN list.
			string stateValues = String.Join(",", states.ToList().ConvertAll(state => ((int)state).ToString()).ToArray());

			using(IConnectionScope connectionScope = OpenConnectionScope())
			{
				using(DbCommand cmd = connectionScope.Connection.CreateCommand())
				{
					// SQLite reads LIMIT a,b as offset a and count b, and a negative skip is
					// clamped to 0. Rows are ordered by the Order column.
					cmd.CommandText = String.Format("SELECT RequestID FROM Request WHERE State IN ({0}) ORDER BY [Order] LIMIT {1},{2};",
						stateValues, Math.Max(0, skip), count);
					using(DbDataReader reader = cmd.ExecuteReader())
					{
						while(reader.Read())
						{
							requestsId.Add(reader.GetGuid(0));
						}
						reader.Close();
					}
				}
			}
			// A second step loads the full records for the collected ids, with includeData passed
			// through.
			return GetRequestsById(requestsId.ToArray(), includeData);
		}

		public void SetRequestState(Guid id, LocalRequestState state)
		{
			Log.DebugFormat("LocalStorage.SetRequestState: Изменяется состояние запроса {0} на {1}", id, state);
			using(ITransactionScope transactionScope = OpenTransactionScope())
			{
				using(var cmd = transactionScope.Connection.CreateCommand())
				{
					cmd.CommandText = "UPDATE Request SET State=@state WHERE RequestID=@requestId;";
					cmd.AddParameter("@state", state);
					cmd.AddParameter("@requestId", id.ToString());
					cmd.Prepare();
					int result = cmd.ExecuteNonQuery();
					// When no row matches the id, only a warning is logged; no exception is thrown
					// and the scope is still completed.
					if(result == 0)
						Log.WarnFormat("LocalStorage.SetRequestState: Статус запроса {0} не установлен в {1}", id, state);
				}
				transactionScope.Complete();
			}
		}
		#endregion

		/// <summary>
		/// Закачивает файл целиком в хранилище и удаляет его из временной папки. Рассчитывает для файла хеш
		/// </summary>
		/// <param name="filePath">Путь к выкаченному из временного хранилища файлу</param>
		/// <returns>Информация о файле</returns>
		public FileInfo MoveFileToStorage(string filePath)
		{
			// The file info describing filePath is taken before the move and is also returned to
			// the caller.
			FileInfo fileInfo = GetFileInfo(filePath);
			MoveFileToStorage(filePath, fileInfo);
			return fileInfo;
		}

		/// <summary>
		/// Закачивает файл целиком в хранилище и удаляет его из временной папки.
		/// </summary>
		/// <param name="filePath">Путь к выкаченному из временного хранилища файлу</param>
		/// <param name="fileInfo">Информация о файле</param>
		public void MoveFileToStorage(string filePath, FileInfo fileInfo)
		{
			Log.DebugFormat("Перенос файла {0} целиком в локальное хранилище", filePath);
			// The target name is the hex hash plus the source extension. For example, a temp file
			// "x.pdf" becomes "<hex>.pdf", and a file with no extension keeps the bare hex name.
			string newName = Path.HasExtension(filePath) ? Path.ChangeExtension(fileInfo.Hash.ToHex(), Path.GetExtension(filePath)) : fileInfo.Hash.ToHex();

			string dest = FileInStoragePath(newName);
		    var destinationFileInfo = GetFileInfo(dest);
			// When storage already holds a file with the same hash, neither the move nor the
			// insert happens and the source file stays where it is.
			if (destinationFileInfo == null || !fileInfo.Hash.SequenceEqual(destinationFileInfo.Hash))
			{
				CheckDirectory(dest);
				File.Move(filePath, dest);

				// The row is inserted after the move, under the name that carries the extension
				// later used by FileInStoragePath.
				InsertFileDb(newName, fileInfo);
			}
		}

		/// <summary>
		/// Меняет имя файла в локальном хранилище. Таким образом, оригинальное имя файла сохраняется. 
		/// </summary>
		/// <param name="fileInfo">Информация о файле</param>
		/// <param name="fileName">Новое имя файла</param>
		/// <returns>True, если файл был переименован.</returns>
		public bool SetLocalFileName(FileInfo fileInfo, string fileName)
		{
			// Only the name part is kept, so any directory in fileName is dropped.
			fileName = Path.GetFileName(fileName);

			bool result;

			using (var transactionScope = OpenTransactionScope())
			{
				using (var command = transactionScope.Connection.CreateCommand())
				{
					// The source path is built before the update, because FileInStoragePath reads
					// OriginalName, whose extension the update changes.
					string srcFilePath = FileInStoragePath(fileInfo.Hash);

					string newHash = CommonTools.ToHex(fileInfo.Hash);
					string newExtension = Path.GetExtension(fileName);

				    command.CommandText = "UPDATE LocalFile SET OriginalName=@fileName WHERE HashCode=@hash;";
					command.AddParameter("@hash", newHash);
					command.AddParameter("@fileName", fileName);

					// When no LocalFile row has this hash, nothing is renamed and false is
					// returned.
					if (command.ExecuteNonQuery() == 0)
					{
						result = false;
					}
					else
					{
						string destFilePath = FileInStoragePath(CommonTools.ToHex(fileInfo.Hash), newExtension);
						// The file is moved only when the extension changes, for example from
						// ".txt" to ".pdf"; a name that differs only before the extension leaves
						// the file in place.
						if (srcFilePath != destFilePath)
						{
							File.Move(srcFilePath, destFilePath);
						}

						result = true;
					}
				}

				// The move runs inside the scope before Complete, so a failed move throws before
				// the scope is completed.
				transactionScope.Complete();
			}

			return result;
		}

		/// <summary>
		/// Открывает поток для чтения данных. При завершении работы с потоком, необходимо вызывать Close().
		/// </summary>
		/// <param name="hash">Хэш файла</param>
		/// <returns>Поток</returns>
		public Stream OpenFile(byte[] hash)
		{
			Log.DebugFormat("LocalStorage.OpenFile: вход в метод");

			// The path lookup reads the extension from LocalFile, so only files recorded there are
			// found under their stored name.
			string filePath = FileInStoragePath(hash);

			if (!File.Exists(filePath))
			{
				throw new LocalFileNotFoundException(Log, "Отсутствует файл {0}", Path.GetFileName(filePath));
			}

			Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			try
			{
				using (var transactionScope = OpenTransactionScope())
				{
					using (var command = transactionScope.Connection.CreateCommand())
					{
						// Stamping LastAccessTime on each open is what GetOldFileList sorts by to
						// pick the oldest files.
						command.CommandText = "UPDATE LocalFile SET LastAccessTime = datetime(@dateTime) WHERE HashCode = @hash";

						command.AddParameter("@hash", hash.ToHex());
						// Local time is formatted with DB_DATETIME_FORMAT and passed through
						// SQLite datetime().
						command.AddParameter("@dateTime", DateTime.Now.ToString(DB_DATETIME_FORMAT));

						command.ExecuteNonQuery();
					}

					transactionScope.Complete();
				}

				// The whole content is hashed on every open and compared with the requested hash.
				byte[] checksum = CryptographyHelper.GetHash(stream);

				
				if (!checksum.SequenceEqual(hash))
				{
					throw new LocalDataException(Log, "Неверный хэш файла <{0}>", CommonTools.ToHex(hash));
				}

				// Hashing read the stream to its end, so it is rewound for the caller.
				stream.Position = 0;
			}
			catch
			{
				// On any failure the stream is closed before rethrowing, so only a verified, open
				// stream ever reaches the caller.
				stream.Close();
				throw;
			}

			Log.DebugFormat("LocalStorage.OpenFile: выход из метода");
		    
			return stream;
		}

		/// <summary>
		/// Удаляет файл из локального хранилища
		/// </summary>
		/// <param name="hash">Хэш файла</param>
		public void DeleteFile(byte[] hash)
		{
			Log.Debug("LocalStorage.DeleteFile: вход в метод");
			
			string hashString = CommonTools.ToHex(hash);

			try
			{
				// Both paths are built before the row is deleted, because the storage path needs
				// the OriginalName held in that row.
				string filePath = FileInStoragePath(hash);
				string tempFilePath = FileInTempPath(hash);
				using (ITransactionScope scope = OpenTransactionScope())
				{
					using (DbCommand cmd = scope.Connection.CreateCommand())
					{
						cmd.CommandText = "DELETE FROM LocalFile WHERE HashCode=@hash";
						cmd.AddParameter("@hash", hash.ToHex());
						int result = cmd.ExecuteNonQuery();
						// A missing row is only logged, and the files on disk are still deleted.
						if (result == 0)
						{
							Log.WarnFormat("файл {0} отсутствовал в ЛХД", hashString); 
						}
					}

					scope.Complete();
				}

				// Existence checks let a file that is absent from either folder count as already
				// deleted.
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}			 
				
				if (File.Exists(tempFilePath))
				{
					File.Delete(tempFilePath);
				}

			}
			catch (SQLiteException ex)
			{
				throw new LocalDataException(string.Format("Ошибка удаления файла {0}", hashString), ex, Log);
			}
			catch (IOException ex)
			{
				throw new LocalDataException(string.Format("Ошибка удаления файла {0}", hashString), ex, Log);
			}

			Log.Debug("LocalStorage.DeleteFile: выход из метода");
		}
	}
}
