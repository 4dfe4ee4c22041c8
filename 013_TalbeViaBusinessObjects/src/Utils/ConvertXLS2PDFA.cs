/*
 * Converts an Excel workbook to PDF through COM interop, in the same way as the Word converter.
 * Excel is started hidden with alerts off, and then the workbook is opened and exported. Cleanup
 * happens in two steps: ConvertFile closes the workbook in its finally block, then CloseAplication
 * quits Excel, releases the COM object and kills the Excel process found from its window handle.
 */
using System;

using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Utils
{
	internal partial class ConvertXLS2PDFA : IFileConverter
	{
		private Application _myWinExcel;

		private Workbook _mydoc;

		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", SetLastError = true)]
		private static extern uint GetWindowThreadProcessId(int hWnd, ref int lpdwProcessId);

		public ConvertionState ConvertFile(String sourceName, String destinationName) {
		    ConvertionState state;

			object missingValue = System.Reflection.Missing.Value;

			XlFixedFormatType exportType = XlFixedFormatType.xlTypePDF; // Formato que queremos exportar
			XlFixedFormatQuality exportQuality = XlFixedFormatQuality.xlQualityStandard;
			bool openAfterExport = true;
			bool ignorePrintAreas = true; // Ignorar el area de impresión ya que queremos que se exporte todo el documento
			object fromPage = missingValue; // Desde primera página
			object toPage = missingValue; // Hasta la última página
			bool hacerBookMarks = false;
			object milisecondsDelay = missingValue;

			_myWinExcel = new Application();

			// Hiding Excel and turning off its alerts keeps dialogs from blocking the automated
			// open and export.
			_myWinExcel.Visible = false;
			_myWinExcel.DisplayAlerts = false;

			try {
				_mydoc = _myWinExcel.Workbooks.Open(sourceName, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue, missingValue);

				// An empty workbook gives ErrorProcessed. The early return still runs the finally
				// block, so Excel is shut down on this path as well.
				if (IsWorkbookEmpty(_mydoc)) {
					return ConvertionState.ErrorProcessed;
				}

				_mydoc.ExportAsFixedFormat(exportType, destinationName, exportQuality, openAfterExport, ignorePrintAreas, fromPage, toPage, hacerBookMarks, milisecondsDelay);

				state = ConvertionState.SuccesfullProcessed;
			} catch (Exception) {
				state = ConvertionState.ErrorProcessed;
			}
            finally
			{
                // The workbook is closed here, then CloseAplication quits and releases the Excel
                // instance.
                if (_mydoc != null)
                {
                    // This close sets _mydoc to null, so the document branch inside
                    // CloseAplication is skipped on the normal path.
                    _mydoc.Close();
                    _mydoc = null;
                }
                CloseAplication();
			}

			return state;
		}

		private void CloseAplication() {
			if (_myWinExcel != null) {
            	// The process id stays at -1 unless GetWindowThreadProcessId runs. It is read from
            	// Hwnd before Quit, while the Excel window still exists.
            	int processID = -1;

                try {
                	GetWindowThreadProcessId(_myWinExcel.Hwnd, ref processID);

                    if(_mydoc != null)
                    {
                    	_mydoc.Close(false);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(_mydoc);
                        _mydoc = null;
                    }

                    _myWinExcel.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_myWinExcel);
                    _myWinExcel = null;
                } catch (Exception) {
                    _mydoc = null;
                    _myWinExcel = null;
                }

				// Killing the process by its id ends Excel even if it is still running after Quit
				// and the COM release. If the id is -1 or the process has already exited,
				// GetProcessById throws and the exception is ignored.
				try {
                    System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(processID);

                    if (p != null) {
                        p.Kill();
                    }
                } catch (Exception) {
                }
            }
		}


		public Boolean IsSuportedFormat(String extention)
		{
			// The match ignores case and expects no leading dot, so "xlsx" gives true but ".xlsx"
			// gives false.
			switch (extention.ToUpper()) {
				case "XLS":
				case "XLSX":
					return true;
			}

			return false;
		}

		public static Boolean IsInstalled() {
			RegistryKey rootKey = Microsoft.Win32.Registry.ClassesRoot;

			RegistryKey key12 = rootKey.OpenSubKey("Excel.Application.12");
			RegistryKey key14 = rootKey.OpenSubKey("Excel.Application.14");
			RegistryKey key15 = rootKey.OpenSubKey("Excel.Application.15");

			// Returns true only when at least one of the versioned keys 12, 14 or 15 exists and
			// the unversioned Excel.Application key also exists.
			if (key12 == null && key14 == null && key15 == null) {
				return false;
			}

			RegistryKey key = rootKey.OpenSubKey("Excel.Application");

			if (key != null) {
				key.Close();
				return true;
			}

			return false;
		}
	}
}
