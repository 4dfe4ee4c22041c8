/*
 * Pairs a Job with the exception it ended in, if any, and renders the pair as text; FileJobResult
 * additionally records whether the job was loaded from a file.
 */
using System;
using System.Linq;
using System.Text;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// описывает результат выполнения Job из файла. результат для старых механизмов предаставляется потребителю без изменений
    /// </summary>
    public class JobResult
    {
        private Job _job;
        private Exception _error;

        public JobResult(Job job, Exception error)
        {
            _job = job;
            _error = error;
        }
        
        public Job Job
        {
            get { return _job; }
        }

        public Exception Error
        {
            get { return _error; }
        }

        /// <summary>
        /// Job writes its own description into the builder and a non-null Error appends " Failed",
        /// so with both null the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder(128);
            if (Job != null)
                Job.ToString(result);
            if (Error != null)
                result.Append(" Failed");
            return result.ToString();
        }
    }

    public class FileJobResult : JobResult
    {
        /// <summary>
        /// set only by the constructor and exposed read-only.
        /// </summary>
        private bool _loadedFromFile;

        public FileJobResult(Job job, Exception error, bool loadedFromFile)
            : base(job, error)
        {
            _loadedFromFile = loadedFromFile;
        }

        public bool LoadedFromFile
        {
            get { return _loadedFromFile; }
        }
    }
}
