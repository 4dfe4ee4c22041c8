/*
 * Coordinates chunked file uploads. SplitSize plans chunk lengths, and the upload and completion
 * methods forward to one shared file cache manager held in a Value wrapper built with
 * ThreadSafety.Lock. CreateCleanupTask runs that manager's Cleanup on a timer. The cache folder is
 * created during type initialization, so a failure there surfaces as a
 * TypeInitializationException. Timings come from app settings: by default a three-minute first
 * check, a four-hour interval and one day of retention.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using static TalbeVia.CommonTypes.Utils.Delayed;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

using log4net;

using TalbeVia.WebServices.Server.Interfaces;

namespace TalbeVia.Web.BusinessLogic.Utils
{
	public static class FileHelper
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		public const int MIN_CHUNK_SIZE = 16384;
		public const int MAX_CHUNK_SIZE = 1024 * 1024;
		private const int CHUNK_STEP = 4;

		private static readonly string cacheFolder = CreateCacheFolder();

		/// <summary>
		/// The manager comes from a factory delegate. CreateFileManager reads keepUploadedFile,
		/// whose initializer comes later in the class and would still be zero if the factory ran
		/// during static initialization.
		/// </summary>
		private static readonly Value<IFileCacheManager> fileCacheManager = new Value<IFileCacheManager>(ThreadSafety.Lock, () => CreateFileManager());

		/// <summary>
		/// Files of at most 16384 bytes get an empty list. Larger files are cut into chunks of the
		/// size DefineChunkSize picks, with a shorter last chunk and no zero-length tail; 100000
		/// bytes give six chunks of 16384 and a final 1696.
		/// </summary>
		public static IList<int> SplitSize(long fileSize)
		{
			List<int> list = new List<int>();
			if (fileSize <= MIN_CHUNK_SIZE)
			{
				return list.AsReadOnly();
			}

			int chunkSize = DefineChunkSize(fileSize);

			while (fileSize > 0)
			{
				if (fileSize < chunkSize)
				{
					list.Add((int)fileSize);
					break;
				}

				list.Add(chunkSize);
				fileSize -= chunkSize;
			}

			return list.AsReadOnly();
		}

		public static string StartUpload(ITalbeViaConnection connection, byte[] firstChunk)
		{
			return fileCacheManager.Object.StartUpload(firstChunk);
		}

		public static void Upload(ITalbeViaConnection connection, string uploadId, byte[] content, long offset)
		{
			fileCacheManager.Object.Upload(uploadId, content, offset);
		}

		public static long CompleteNewVersion(ITalbeViaConnection connection, string uploadId, long fileId, long length, TalbeVia.WebServices.Server.Interfaces.HashAlgorithm hashAlgorithm, byte[] hash)
		{
			return fileCacheManager.Object.CompleteNewVersion(connection, uploadId, fileId, length, hashAlgorithm, hash);
		}

		public static long CompleteNewFile(ITalbeViaConnection connection, string uploadId, long documentId, long fileTypeId, string fileName, long length, TalbeVia.WebServices.Server.Interfaces.HashAlgorithm hashAlgorithm, byte[] hash)
		{
			return fileCacheManager.Object.CompleteNewFile(connection, uploadId, documentId, fileTypeId, fileName, length, hashAlgorithm, hash);
		}

		public static IPeriodicTimerTask CreateCleanupTask()
		{
			// An interval of zero or less turns cleanup off and returns null. A first delay of
			// zero or less falls back to the interval, and that value is written back to the
			// static field.
			if (_cleanupTime > TimeSpan.Zero)
			{
				if (_cleanupTimeDelay <= TimeSpan.Zero)
					_cleanupTimeDelay = _cleanupTime;
				log.InfoFormat("CreateCleanupTask. Интервал проверки устаревших незавершенных загрузок: {0}. Первый запуск через {1}", _cleanupTime, _cleanupTimeDelay);
				return TimerUtils.StartPeriodicTask(_cleanupTimeDelay, _cleanupTime, () => fileCacheManager.Object.Cleanup());
			}

			log.WarnFormat("CreateCleanupTask. Проверка устаревших незавершенных загрузок отключена");
			return null;
		}

		private static TimeSpan _cleanupTimeDelay = AppSettingsHelper.GetAppSettingsTimeSpan("UploadCacheFirstCheckTime", TimeSpan.FromMinutes(3));
		private static TimeSpan _cleanupTime = AppSettingsHelper.GetAppSettingsTimeSpan("UploadCacheCheckTime", TimeSpan.FromHours(4));

		private static TimeSpan keepUploadedFile = AppSettingsHelper.GetAppSettingsTimeSpan("KeepUploadingFileTime", TimeSpan.FromDays(1));

		/// <summary>
		/// None maps to null, so callers must allow for no hashing. SHA1 and MD5 return a new
		/// instance that the caller must dispose, and unknown values throw.
		/// </summary>
		public static System.Security.Cryptography.HashAlgorithm GetHashAlgorithm(TalbeVia.WebServices.Server.Interfaces.HashAlgorithm hash)
		{
			switch (hash)
			{
				case WebServices.Server.Interfaces.HashAlgorithm.None:
					return null;
				case WebServices.Server.Interfaces.HashAlgorithm.SHA1:
					return new SHA1Managed();
				case WebServices.Server.Interfaces.HashAlgorithm.MD5:
					return new System.Security.Cryptography.MD5CryptoServiceProvider();

				default:
					throw new ArgumentOutOfRangeException("hash");
			}
		}

		/// <summary>
		/// Starting at 16384, the size is multiplied by four until the file is smaller than sixteen
		/// chunks or the 1 MiB cap is reached. Under 256 KiB gives 16384, under 1 MiB gives 65536,
		/// under 4 MiB gives 262144, and larger files get 1 MiB.
		/// </summary>
		private static int DefineChunkSize(long fileSize)
		{
			int size = MIN_CHUNK_SIZE;
			for (; size < MAX_CHUNK_SIZE; size = size * CHUNK_STEP)
			{
				if (fileSize < size * CHUNK_STEP * CHUNK_STEP)
				{
					break;
				}
			}

			return size;
		}

		private static IFileCacheManager CreateFileManager()
		{
			return new FileCacheManager(cacheFolder, keepUploadedFile);
		}

		private static string CreateCacheFolder()
		{
			string folder = Path.Combine(FileUtils.TempPath, "WebServiceCache");
			log.DebugFormat("CreateCacheFolder. Selected [{0}]", folder);

			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}

			return folder;
		}
	}
}
