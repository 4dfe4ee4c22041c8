/*
 * Converts a file that Word can open into a PDF by driving a new Word instance through COM
 * interop. ConvertFile opens and exports the file, and its finally block always calls
 * CloseAplication. The two fields hold the COM objects for one conversion at a time, so a single
 * instance should not run two conversions at once.
 */
using System;

using Microsoft.Office.Interop.Word;
using Microsoft.Win32;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Utils
{
	internal class ConvertText2PDFA : IFileConverter
	{
		private _Document _mydoc;

		private Application _myWinWord;

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
		private static extern uint GetWindowThreadProcessId(int hWnd, ref int lpdwProcessId);

		public ConvertionState ConvertFile(String sourceName, String destinationName) {
			ConvertionState state;
			// Documents.Open takes ref object parameters, so the path is boxed into an Object, and
			// Missing.Value leaves every optional argument at Word's default.
			Object fileName = sourceName;
			Object missingValue = System.Reflection.Missing.Value;

			_myWinWord = new Application();

			try {
				_mydoc = _myWinWord.Documents.Open(
								ref fileName,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue,
								ref missingValue);

				_mydoc.ExportAsFixedFormat(
					destinationName,
					WdExportFormat.wdExportFormatPDF,
					false,
					WdExportOptimizeFor.wdExportOptimizeForPrint,
					WdExportRange.wdExportAllDocument,
					0,
					0,
					WdExportItem.wdExportDocumentContent,
					true,
					true,
					WdExportCreateBookmarks.wdExportCreateWordBookmarks,
					true,
					true,
					true,
					ref missingValue);

				state = ConvertionState.SuccesfullProcessed;
			} catch (Exception) {
				state = ConvertionState.ErrorProcessed;
			} finally {
				CloseAplication();
			}

			return state;
		}

		/// <summary>
		/// Closes the document without saving, quits Word and releases both COM references. If any
		/// of these calls throws, the fields are still cleared and the error is swallowed, so the
		/// next ConvertFile starts from a fresh state.
		/// </summary>
		private void CloseAplication() {
			if (_myWinWord != null) {
				try {
                    if(_mydoc != null)
                    {
                    	_mydoc.Close(false);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(_mydoc);
                        _mydoc = null;
                    }

                    _myWinWord.Quit(false);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_myWinWord);
                    _myWinWord = null;
                } catch (Exception) {
                    _mydoc = null;
                    _myWinWord = null;
                }
			}
		}

		public Boolean IsSuportedFormat(String extention)
		{
			// The match ignores case and expects no leading dot, so "docx" gives true but ".docx"
			// gives false.
			switch (extention.ToUpper())
			{
				case "XML":
				case "HTML":
				case "DOC":
				case "DOCX":
				case "TXT":
				case "RTF":
					return true;
			}

			return false;
		}

		public static Boolean IsInstalled() {
			RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;

			RegistryKey key12 = rootKey.OpenSubKey("Word.Application.12");
			RegistryKey key14 = rootKey.OpenSubKey("Word.Application.14");
			RegistryKey key15 = rootKey.OpenSubKey("Word.Application.15");

			// Returns true only when at least one of the versioned keys 12, 14 or 15 exists and
			// the unversioned Word.Application key also exists.
			if (key12 == null && key14 == null && key15 == null) {
				return false;
			}

			RegistryKey key = rootKey.OpenSubKey("Word.Application");

			if (key != null) {
				key.Close();
				return true;
			}

			return false;
		}
	}
}
