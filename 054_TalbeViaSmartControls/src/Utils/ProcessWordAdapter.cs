namespace TalbeVia.SmartControls.Utils
{
    using System;
    using TalbeVia.BusinessObjects.Utils;

    /// <summary>
    /// Describes the adapter for WorkerProcess object. Implements <see cref="IProcessAdapter"/> interface.
    /// </summary>
    public sealed class ProcessWordAdapter : IProcessAdapter
    {
        /// <summary>
        /// Wraps the Microsoft Word document.
        /// </summary>
        private WordDocumentWrapper _wordWrapper;

        /// <summary>
        /// Gets a value indicating whether this instance was closed.
        /// <para>True if this instanse was closed; false otherwige.</para>
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// Occurs when this instanse was closed.
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessWordAdapter"/> class.
        /// </summary>
        /// <param name="file">The file adapter object.</param>
        public ProcessWordAdapter(IFileAdapter file)
        {
            this.File = file;
        }

        /// <summary>
        /// Gets the file adapter.
        /// </summary>
        /// <value>The file adapter.</value>
        public IFileAdapter File
        {
            get;
            private set; 
        }

        /// <summary>
        /// Gets a value indicating whether this process has exited.
        /// <para>True, if process has exited; otherwise, false.</para>
        /// </summary>
        public bool HasExited
        {
            get
            {
                return _isClosed;
            }
        }

        /// <summary>
        /// Gets the ID of current process.
        /// </summary>
        /// <value>The process ID.</value>
        public int ProcessID
        {
            // Always -1 because the document is not tied to a process of its own; callers must not
            // use this value to find or kill a process.
            get { return -1; }
        }

        /// <summary>
        /// Gets the name of process.
        /// </summary>
        /// <value>The name of the process.</value>
        public string ProcessName
        {
            get { return "WINWORD.exe"; }
        }

        /// <summary>
        /// Starts this document file. 
        /// <para>This document is opend by Microsoft Word.</para>
        /// </summary>
        public void Start()
        {
            // The wrapper is created only here, so BringToFront and Dispose called before Start
            // throw on a null wrapper.
            this._wordWrapper = new WordDocumentWrapper(this.File.FilePath, false);
            this._wordWrapper.SubscribeCloseDocEvent(delegate
            {
                // The flag is set before Finished is raised, so handlers already see HasExited as
                // true and IsValidProcess as false.
                this._isClosed = true;
                // Finished is raised only once Word reports the document closed; with no
                // subscribers the flag alone records the close.
                if (this.Finished != null)
                {
                    this.Finished(this, new EventArgs());
                }
            });
        }

        /// <summary>
        /// Brings this instance to front.
        /// </summary>
        public void BringToFront()
        {
            this._wordWrapper.ShowDoc();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        /// True if this instance is valid; otherwise, false.
        /// </value>
        public bool IsValidProcess
        {
            get { return !this._isClosed; }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Releases the Word wrapper; called before Start it throws, because no wrapper exists
            // yet.
            this._wordWrapper.Dispose();
        }
    }
}
