/*
 * Exposes a COM automation entry point through which an external program opens the scanning window
 * and blocks until it closes. StartScanFile starts the application with a close callback that sets
 * a ManualResetEvent, configures MainForm on the form's thread through Invoke, and then waits. A
 * save copies the form's OleFileName into the result and closes the form.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GarroTor
{
    /// <summary>
    /// COM-объект "GarroTor.LIEngine": открывает окно сканирования для внешней программы и
    /// возвращает имя сохраненного файла (или переданное имя, если документ не сохранили).
    /// </summary>
    [ComVisible(true)]
    [ProgId("GarroTor.LIEngine")]
    [Guid("5B0E3C2A-7F41-4C8E-9D7A-2E6F1B3C4D59")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class LIEngine
    {
        public string StartScanFile(string defaultFileName)
        {
            string result = defaultFileName;
            var closed = new ManualResetEvent(false);
            Program.Start((s, e) => closed.Set());
            MainForm form = Program.MainFormInstance;
            // Without a main form instance the passed name is returned at once, without waiting.
            if (form == null)
                return result;
            form.Invoke((Action)(() =>
            {
                form.ScanFlag = true;
                form.OleFileName = defaultFileName;
                form.OnSave += () =>
                {
                    result = form.OleFileName;
                    form.Close();
                };
                form.Init();
            }));
            closed.WaitOne();
            return result;
        }
    }
}
