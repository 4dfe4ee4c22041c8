/*
 * Wraps a System.Diagnostics.Process started from a file path, records its id and name after
 * start, and raises Finished when the process exits. The public constructor enables Exited events
 * and subscribes ProcessOnExited, which sets HasExited before notifying listeners.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using log4net;

namespace TalbeVia.BusinessObjects.Utils
{
    public sealed class ProcessAdapter : IProcessAdapter
    {
        [DllImport( "user32.dll" )]
        private static extern bool FlashWindow( IntPtr hWnd, bool bInvert );

        private readonly Process _process; 

        public event EventHandler Finished;

        public IFileAdapter File { get; private set; }

        public bool HasExited { get; private set; }

        public int ProcessID { get; private set; }

        public string ProcessName { get; private set; }


        #region internals

        private static readonly ILog log = LogManager.GetLogger( System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType );

        #endregion         

        public ProcessAdapter( IFileAdapter file )
        {
            File = file;
            // EnableRaisingEvents must be true for Process to raise Exited at all.
            _process = new Process() { StartInfo = { FileName = file.FilePath }, EnableRaisingEvents = true };
            _process.Exited += ProcessOnExited; 
        }

        private ProcessAdapter( IFileAdapter file, Process proc )
        {
            File = file;
            _process = proc;
           
        }

        private void SetProcessData()
        {
            // IsValidProcess stays true unless reading the id throws; a failure to read the name
            // is only logged.
            IsValidProcess = true;
            try
            {
                ProcessID = _process.Id;
            }
            catch (Exception ex)
            {
                IsValidProcess = false;
                log.Warn("Start, ProcessID", ex);
            }
            try
            {
                // A process that has already exited gets the name <exited>, since ProcessName
                // cannot be read after exit.
                ProcessName = _process.HasExited ? "<exited>" : _process.ProcessName;
            }
            catch (Exception ex)
            {
                log.Warn("Start, ProcessName", ex);
            }
        }


        public void Start()
        {
            // The id and name exist only once the process has started, so they are read right
            // after Start.
            _process.Start();
            SetProcessData();
        }
        

        public void BringToFront()
        {
            // Calls the user32 FlashWindow with bInvert true, which flashes the window's caption
            // once.
            FlashWindow( _process.MainWindowHandle, true );
        }

        public bool IsValidProcess { get; private set; } 

        private void ProcessOnExited( Object sender, EventArgs args )
        {
            HasExited = true;
            if( Finished != null )
                Finished( this, EventArgs.Empty );
        }

        public void Dispose()
        {
            _process.Dispose();
        }
    }
}
