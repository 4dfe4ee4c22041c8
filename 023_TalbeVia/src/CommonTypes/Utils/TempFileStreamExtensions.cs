using System.IO;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Потоки временных файлов, удаляемых при закрытии потока.
	/// </summary>
	public static class TempFileStreamExtensions
	{
		/// <summary> Копирует поток от текущей позиции во временный файл; возвращает поток файла, стоящий в начале </summary>
		public static Stream GetTempFileStream(this Stream source)
		{
			var result = FileUtils.GetTempFileStream();
			source.CopyTo(result);
			result.Position = 0;
			return result;
		}

		/// <summary> Открывает временный файл для чтения; файл удаляется при закрытии потока </summary>
		public static Stream GetTempFileStream(this string tempFileName)
		{
			return new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.None, 16384, FileOptions.DeleteOnClose);
		}
	}
}
