/*
 * Shows a prepared FastReport file in a report window inside the current application, behind the
 * same adapter interface used for external processes. Start loads the report and shows the window;
 * closing the window marks the adapter as exited and raises Finished. The process ID and name
 * describe the host application itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using FastReport;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.SmartForms;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Utils
{
    public class ProcessFRAdapter : IProcessAdapter, IDisposable
    {

        private ReportForm _reportWindow;
        private readonly IWin32Window _owner;

        public ProcessFRAdapter(IWin32Window owner, IFileAdapter file)
        {
            File = file;
            _owner = owner;
        }

        public IFileAdapter File { get; private set; }

        private bool _finished;
        public event EventHandler Finished;

        public bool HasExited
        {
            get { return _finished; }
        }

        public int ProcessID
        {
            get { return Process.GetCurrentProcess().Id; }
        }

        public string ProcessName
        {
            get { return Process.GetCurrentProcess().ProcessName; }
        }

        public void Start()
        {

            Report report = new Report();
            // FileMode.Open requires the file to exist already; the stream is closed as soon as
            // the prepared report has loaded.
            using (FileStream stream = System.IO.File.Open(File.FilePath, FileMode.Open))
            {
                report.LoadPrepared(stream);
            }
            _reportWindow = new ReportForm(report);
            _reportWindow.Closed += reportWindow_Closed;
            _reportWindow.Show(_owner);
        }

        void reportWindow_Closed(object sender, EventArgs e)
        {
            // This is set before Finished is raised, so handlers already see HasExited as true;
            // the window, not the adapter, is passed as sender.
            _finished = true;

            if (Finished != null)
            {
                Finished(sender, e);
            }
        }

        public void BringToFront()
        {
            if (_reportWindow != null)
                _reportWindow.BringToFront();
        }

        public bool IsValidProcess
        {
            get { return true; }
        }

        /// <summary>
        /// Does nothing if Start was never called.
        /// </summary>
        public void Dispose()
        {
            if (_reportWindow != null)
            {
                _reportWindow.Dispose();
            }
        }
    }
}
