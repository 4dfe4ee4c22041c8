/*
 * Detects whether a file has changed or is locked. OnBeforeOpen takes a snapshot of the file's
 * last write time, length and SHA-1 hash; IsModified takes a fresh snapshot and compares it with
 * the stored one, so OnBeforeOpen must run first or every check reports a change.
 * IsOpenedByAnotherProcess probes the file with an exclusive open. The nested snapshot class owns
 * the hashing and the equality rules.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace TalbeVia.BusinessObjects.Utils
{
    public sealed class FileAdapter : IFileAdapter
    {
        #region ShortFileInfo class
        /// <summary>
        /// Snapshot of one file taken at construction; _hashed records whether reading succeeded,
        /// so a failed read never counts as equal to anything.
        /// </summary>
        private class ShortFileInfo
        {
            private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            #region Private fields definition
            private DateTime _time;
            private readonly long _size;
            private readonly HashAlgorithm _crc32;
            private readonly bool _hashed;
            #endregion  Private fields definition
            #region Private methods

            public ShortFileInfo(string fileName)
            {
                log.Debug("Конструктор ShortFileInfo, вход");
                _time = File.GetLastWriteTime(fileName);
                _crc32 = new SHA1Managed();
                // Opening with FileShare.ReadWrite lets the hash be computed even while another
                // process holds the file open for writing; any read error is logged and leaves
                // _hashed false and _size zero.
                try
                {
                    using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        _size = stream.Length;
                        _crc32.ComputeHash(stream);
                        _hashed = true;
                    }
                    log.Debug("Конструктор ShortFileInfo, выход");
                }
                catch (Exception ex)
                {
                    log.ErrorFormat(
                        "Конструктор ShortFileInfo, ошибка при чтении файла: {0} Error:{1}",
                        fileName,
                        ex);
                }
            }

            public override bool Equals(object obj)
            {
                var fileObj = obj as ShortFileInfo;
                if (obj == null)
                {
                    return false;
                }
                return Equals(fileObj);
            }

            public bool Equals(ShortFileInfo other)
            {
                log.Debug("Метод Equals(ShortFileInfo other), вход");
                if (ReferenceEquals(null, other))
                {
                    log.DebugFormat("Метод Equals(ShortFileInfo other), выход. Результат:{0}", false);
                    return false;
                }
                if (ReferenceEquals(this, other))
                {
                    log.DebugFormat("Метод Equals(ShortFileInfo other), выход. Результат:{0}", true);
                    return true;
                }
                // Unreadable snapshots are treated as different, so IsModified reports true
                // whenever the file cannot be read.
                if (!_hashed || !other._hashed)
                {
                    log.DebugFormat("Метод Equals(ShortFileInfo other), выход. Результат:{0}", false);
                    return false;
                }
                // Only the first four bytes of each SHA-1 hash are compared, then write time and
                // length must also match; for example, matching hash bytes but lengths 100 and 120
                // give false.
                for (int i = 0; i < 4; i++)
                {
                    if (this._crc32.Hash[i] != other._crc32.Hash[i])
                    {
                        log.DebugFormat("Метод Equals(ShortFileInfo other), выход. Результат:{0}", false);
                        return false;
                    }
                }
                bool result = (other._time.Equals(_time) && other._size == _size);
                log.DebugFormat("Метод Equals(ShortFileInfo other), выход. Результат:{0}", result);
                return result;
            }

            public override int GetHashCode()
            {
                var result = _time.GetHashCode();
                result = (result * 397) ^ _size.GetHashCode();
                result = (result * 397) ^ _crc32.GetHashCode();
                return result;
            }
            #endregion Private methods
        }
        #endregion ShortFileInfo class
        #region Public properties
        public String FilePath { get; private set; }

        #endregion  Public properties

        #region Constructors

        public FileAdapter(string filePath)
        {
            FilePath = filePath;
        }

        #endregion Constructors

        #region IFileAdapter Members

        public void OnBeforeOpen()
        {
            _fileInfo = new ShortFileInfo(FilePath);
        }
        private ShortFileInfo _fileInfo;

        /// <summary>
        /// Each read re-opens and hashes the whole file; if OnBeforeOpen has not run, _fileInfo is
        /// null, Equals returns false and the result is true.
        /// </summary>
        public bool IsModified
        {
            get
            {
                var newFileInfo = new ShortFileInfo(FilePath);
                return !newFileInfo.Equals(_fileInfo);
            }
        }

        public bool IsOpenedByAnotherProcess
        {
            get
            {
                try
                {
                    // Requesting FileShare.None fails with IOException while any handle, including
                    // one in this process, is open; FileNotFoundException also derives from
                    // IOException, so a missing file reports true, while other exceptions such as
                    // UnauthorizedAccessException propagate.
                    using (File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        return false;
                    }
                }
                catch (IOException)
                {
                    return true;
                }
            }
        }

        #endregion IFileAdapter Members

        public override string ToString()
        {
            return FilePath;
        }
    }
}
