/*
 * Downloads repository files from the server into the local update folder. GetRequest returns one
 * Repository request with no content. ProcessData writes each returned FileName and FileContent
 * pair as a text file under LocalStorage.RepositoryUpdatePath, skipping names that resolve outside
 * it, and schedules the next run from Policy.NextRepositoryTime.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.Client.Offline.Sync.Processor
{
	/// <summary>
	///  Реализует логику для обработки данных получаемых при синхронизации именованных списков.
	/// </summary>
	public class RepositoryProcessor : AbstractProcessor, IActionProcessor
	{
		#region private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region public RepositoryProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository) : base(policy, localDataStorage, eventSink, repository)

		public RepositoryProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository)
			: base(policy, localDataStorage, eventSink, repository)
		{

		}

		#endregion


		#region public ProcessResult GetRequest(SchedulerItem item)

		/// <summary>
		/// Создает запросы необходимые для получения данных синхронизации для одного элемента расписания с типом репозиторий.
		/// </summary>
		/// <param name="item">Элемент распсиания для которого необходимо создать запрос.</param>
		/// <returns>Массив запросов необходимо, выполнить для успешного создания строк таблицы очереди на отправку данных синхронизации.</returns>
		public ProcessResult GetRequest(SchedulerItem item)
		{

			// Nothing from the scheduler item is used, so every repository request is the same.
			CreateRequestData request = new CreateRequestData
			{
				SubType = RequestSubType.Repository,
				Source = RequestSource.Scheduler,
				Priority = 1
			};

			return ProcessResult.Continue(1, new CreateRequestData[] { request });
		}

		#endregion

		#region public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data)

		/// <summary>
		/// Обрабатывает данные полученные элементом расписания.
		/// </summary>
		/// <param name="item">Элемент расписания по которому получения данные.</param>
		/// <param name="data">Данные полученные для элемента расписания.</param>
		public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			// An error fails the item with a retry time.
			if (data.Error != null)
			{
				log.ErrorFormat("RepositoryProcessor.ProcessData Fail error={0}", data.Error);
				return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
			}
			// Files are written only for Status 1 with a non-empty Repository table holding both
			// columns; when any check fails, nothing is written, yet the item still returns
			// Complete.
			if ((item.Status == 1) && (data.Data != null) && data.Data.Tables.Contains("Repository") &&
				data.Data.Tables["Repository"].Columns.Contains("FileName") && data.Data.Tables["Repository"].Columns.Contains("FileContent") &&
				(data.Data.Tables["Repository"].Rows.Count > 0))
			{
				var table = data.Data.Tables["Repository"];
				foreach (DataRow row in table.Rows)
				{
					// Rows whose name or content is not a string, such as DBNull, are skipped.
					if ((row["FileName"] is string) && (row["FileContent"] is string))
					{
						string updatePath = LocalStorage.RepositoryUpdatePath;
						string filePath = Path.Combine(updatePath, (string) row["FileName"]);
						// A name such as ..\x.txt combines to a path outside the update folder, so
						// it is skipped with a warning instead of written.
						if (!IsInsideFolder(updatePath, filePath))
						{
							log.WarnFormat("RepositoryProcessor.ProcessData файл пропущен, путь вне папки репозитория FileName={0}", row["FileName"]);
							continue;
						}
						// The second argument is false, so an existing file is overwritten, not
						// appended to.
						using (StreamWriter sw = new StreamWriter(filePath, false))
						{
							sw.Write((string)row["FileContent"]);
							sw.Close();
						}
					}
				}
			}
			return ProcessResult.Complete(PostProcessAction.Complete, GetNextTimeComplete(DateTime.Now));
		}

		#endregion

		private static bool IsInsideFolder(string baseFolder, string filePath)
		{
			// A null or empty base folder counts as the current directory, and both paths are made
			// absolute so relative segments are resolved before comparing.
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(filePath);
			// The prefix test ignores case.
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		private DateTime GetNextTimeComplete(DateTime lastRun)
		{
			// The policy's next repository time after the last run is passed to Randomize with the
			// factors 0.7 and 1.3.
			DateTime newDate = Policy.NextRepositoryTime(lastRun);
			return SchedulerStorage.Randomize(newDate, 0.7, 1.3D);
		}
	}
}
