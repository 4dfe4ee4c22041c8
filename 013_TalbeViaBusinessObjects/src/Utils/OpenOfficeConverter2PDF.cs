/*
 * Converts a file to PDF by running soffice, found through PATH, in headless mode with its output
 * sent to a fresh temporary folder, then copying the produced PDF to the requested path. A missing
 * executable, a timeout, absent output and any exception all yield ErrorProcessed rather than
 * throwing. The temporary folder is removed afterwards in every case.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Преобразует документы и таблицы в PDF установленным пакетом OpenOffice (soffice без окна).
	/// </summary>
	internal class OpenOfficeConverter2PDF : IFileConverter
	{
		/// <summary>
		/// Время ожидания преобразования одного файла, мс.
		/// </summary>
		private const int ConvertTimeout = 120000;

		/// <summary>
		/// Установлен ли OpenOffice: найден ли soffice в каталогах PATH.
		/// </summary>
		public static bool IsInstalled()
		{
			return FindExecutable() != null;
		}

		public bool IsSuportedFormat(string extention)
		{
			switch (extention.ToUpper())
			{
				case "TXT":
				case "DOC":
				case "DOCX":
				case "RTF":
				case "HTML":
				case "XML":
				case "XLS":
				case "XLSX":
					return true;
			}
			return false;
		}

		public ConvertionState ConvertFile(string sourceName, string destinationName)
		{
			string executable = FindExecutable();
			if (executable == null)
				return ConvertionState.ErrorProcessed;

			// soffice записывает <имя исходного файла>.pdf в указанный каталог.
			string outDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			// A per-call GUID folder keeps conversions of files with the same name from
			// overwriting each other's output.
			Directory.CreateDirectory(outDir);
			try
			{
				var info = new ProcessStartInfo(executable,
					"--headless --convert-to pdf --outdir \"" + outDir + "\" \"" + sourceName + "\"")
				{
					UseShellExecute = false,
					CreateNoWindow = true
				};
				using (Process process = Process.Start(info))
				{
					// After 120000 ms, which is two minutes, the process is killed and the
					// conversion counts as failed.
					if (!process.WaitForExit(ConvertTimeout))
					{
						process.Kill();
						return ConvertionState.ErrorProcessed;
					}
				}
				// For a source in/report.xlsx, the expected output is <outDir>/report.pdf.
				string produced = Path.Combine(outDir, Path.GetFileNameWithoutExtension(sourceName) + ".pdf");
				if (!File.Exists(produced))
					return ConvertionState.ErrorProcessed;
				File.Copy(produced, destinationName, true);
				return ConvertionState.SuccesfullProcessed;
			}
			catch (Exception)
			{
				return ConvertionState.ErrorProcessed;
			}
			finally
			{
				try
				{
					Directory.Delete(outDir, true);
				}
				catch (Exception)
				{
				}
			}
		}

		private static string FindExecutable()
		{
			string pathVariable = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
			foreach (string directory in pathVariable.Split(Path.PathSeparator))
			{
				foreach (string name in new[] { "soffice", "soffice.exe" })
				{
					try
					{
						// Quotes and spaces are trimmed because PATH entries may be quoted. An
						// entry with invalid path characters makes Path.Combine throw
						// ArgumentException, and that entry is skipped.
						string path = Path.Combine(directory.Trim('"', ' '), name);
						if (File.Exists(path))
							return path;
					}
					catch (ArgumentException)
					{
					}
				}
			}
			return null;
		}
	}
}
