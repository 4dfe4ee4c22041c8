/*
 * Keeps one file body in a temporary file, either downloaded through IServerDataSource on first
 * use or supplied locally by SetBytes, ImportFile or Import. A non-null _tempFileName means
 * content was set or a load has started, and an open stream in _tempFileGuard means the content is
 * ready. Each load is tagged with _requestID, so OnFileLoaded ignores completions of loads that
 * ResetLoad has abandoned. Synchronous readers block in EnsureContext or JoinToLoad, while
 * asynchronous ones queue a VoidCallback that receives null or the load error. Dispose fails every
 * pending callback with ObjectDisposedException and deletes the temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

using log4net;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Files
{
    public sealed class ContentStorage : IDisposable
    {
        /// <summary>
        /// Uses the shared IOHelper instance and wraps onChange so that a null action is tolerated.
        /// </summary>
        public ContentStorage(IServerDataSource dataSource, Action onChange)
            : this(dataSource, IOHelper.Instance, new ChangeCbk(onChange))
        {
        }

        /// <summary>
        /// Reading this property may start a synchronous load, or wait up to a minute for one that
        /// is already running.
        /// </summary>
        public bool HasContent
        {
            get
            {
                EnsureContext();
                return _tempFileGuard.Exists();
            }
        }


        /// <summary>
        /// Returns -1 when no handle is open after EnsureContext, for example when a reentrant call
        /// made during a synchronous load returned without waiting.
        /// </summary>
        public long Length
        {
            get
            {
                EnsureContext();
                return _tempFileGuard.Length();
            }
        }


        /// <summary>
        /// Becomes true only through SetBytes, ImportFile or Import; Discard and the start of a
        /// server load reset it.
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
        }

        /// <summary>
        /// True when no content is held and no load has started, because both of those set
        /// _tempFileName.
        /// </summary>
        public bool Idle
        {
            get { return _tempFileName == null; }
        }

        public bool IsDisposed { get { return _disposed; } }

        /// <summary>
        /// Ensures the content first, then reads the whole temporary file through a second
        /// read-only stream; with IOHelper both opens share read access, so the guard stream does
        /// not block it.
        /// </summary>
        public byte[] GetBytes()
        {
            EnsureContext();
            using (var stream = _fileHelper.OpenFileReadOnly(_tempFileName))
            {
                using (var ms = new MemoryStream((int)stream.Length))
                {
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Copies the temporary file to fileName, overwriting it with IOHelper; the caller owns the
        /// copy.
        /// </summary>
        public bool SaveTo(string fileName)
        {
            EnsureContext();
            if (_tempFileGuard == null) return false;
            _fileHelper.CopyFile(_tempFileName, fileName);
            return true;
        }

        /// <summary>
        /// The caller must dispose the returned stream, which is separate from the guard handle.
        /// </summary>
        public Stream OpenReadOnlyStream()
        {
            EnsureContext();
            return _fileHelper.OpenFileReadOnly(_tempFileName);
        }
        /// <summary>
        /// The callback receives null once the content is ready or the load exception otherwise;
        /// when content already exists it runs before this method returns.
        /// </summary>
        public void LoadContentAsync(VoidCallback callback)
        {
            EnsureContextAsync(callback);
        }

        /// <summary>
        /// Replaces any current content with value, where null becomes an empty file, and marks the
        /// storage modified. Callbacks detached from an abandoned load are invoked with null in the
        /// finally block whether or not the write succeeded.
        /// </summary>
        public void SetBytes(byte[] value)
        {
            Discard(); //закрывает хэндл. Нельзя звать тач. У нас еще не было коллбеков
            List<VoidCallback> result = null;
            try
            {
                // Abandons any running load: with load #3 in flight the id becomes 4, so
                // OnFileLoaded for #3 exits without touching the new content.
                result = ResetLoad();
                _tempFileName = _fileHelper.GetTempFileName();
                _fileHelper.WriteFileContent(_tempFileName, value ?? new byte[0]);
                _tempFileGuard.Set(_fileHelper.OpenFileReadOnly(_tempFileName));
                _isModified = true;
                InvokeChange();
            }
            catch (Exception e)
            {
                log.Warn("SetBytes", e);
                // After a failed write the storage is left idle with no temporary file.
                Discard();
                throw;
            }
            finally
            {
                InvokeCallbacks(null, result);
            }
        }

        /// <summary>
        /// Copies into a fresh temporary file so that Discard later deletes only the copy and never
        /// fileName itself.
        /// </summary>
        public void ImportFile(string fileName)
        {
            var tempFileName = _fileHelper.GetTempFileName();
            _fileHelper.CopyFile(fileName, tempFileName);
            SetTempFile(tempFileName, true);
        }

        /// <summary>
        /// storage.SaveTo may load the other storage's content synchronously first; the resulting
        /// copy is then owned by this instance.
        /// </summary>
        public void Import(ContentStorage storage)
        {
            var tempFileName = _fileHelper.GetTempFileName();
            storage.SaveTo(tempFileName);
            SetTempFile(tempFileName, true);
        }

        /// <summary>
        /// Returns at once when a handle is open. With no temporary file it loads synchronously,
        /// and with a load in progress it blocks in JoinToLoad until that load ends.
        /// </summary>
        public void EnsureContext()
        {
            if (_tempFileGuard.Exists()) return;
            if (_tempFileName == null)
            {
                StartFileLoad(true);
            }
            else
            {
                // A reentrant call made while a synchronous LoadFile is still running must not
                // wait for that same load, so it only logs and returns without content.
                if (_insideSyncCall)
                {
                    log.Warn("EnsureContext. Sync call detected");
                }
                else if (_insideLoad) JoinToLoad();
            }
        }
        /// <summary>
        /// The callback is queued before the checks, so SendCallback here or OnFileLoaded later
        /// delivers to it; when a load is already running nothing more is done.
        /// </summary>
        public void EnsureContextAsync(VoidCallback callback)
        {
            AddCallback(callback);
            if (_tempFileGuard.Exists()) SendCallback(null);
            else if (_tempFileName == null) StartFileLoad(false);
        }

        /// <summary>
        /// Resets the modified flag even when there is nothing to delete. The guard is disposed
        /// first so that no open handle remains on the file being deleted.
        /// </summary>
        public void Discard()
        {
            _isModified = false;
            if (_tempFileName == null) return;
            try { _tempFileGuard.Dispose(); }
            catch (Exception e)
            {
                log.Warn("Discard", e);
            }
            // With IOHelper an IOException during deletion is logged and swallowed, so
            // _tempFileName is still cleared.
            _fileHelper.DeleteFile(_tempFileName);
            _tempFileName = null;
        }
        /// <summary>
        /// Swaps in a DisposedStrategy atomically and closes the old handle; the later Discard
        /// disposes that strategy, which clears its path. Pending callbacks receive
        /// ObjectDisposedException in the finally block even if Discard throws.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            var fileGuard = Interlocked.Exchange(ref _tempFileGuard, new DisposedStrategy(_fileHelper, _tempFileName));
            fileGuard.Dispose();
            List<VoidCallback> callbacks = null;
            try
            {
                callbacks = ResetLoad();
                Discard();
            }
            finally
            {
                InvokeCallbacks(new ObjectDisposedException("Content Storage Disposed"), callbacks);
            }
        }

        /// <summary>
        /// Blocks up to one minute until the current load completes, and returns at once when no
        /// load is running.
        /// </summary>
        public void WaitForPendingLoads()
        {
            if (!_insideLoad) return;
            log.InfoFormat("Метод WaitForPendingLoads, requestId = #{0}", _requestID);
            using (var resetEvent = new ManualResetEvent(false))
            {
                VoidCallback handler = e =>
                {
                    bool error;
                    if (!resetEvent.TrySetSafely(out error)) return;
                    if (e != null) Rethrow(e);
                };
                // Checked again after the event is created, in case the load finished in the
                // meantime.
                if (!_insideLoad) return;
                AddCallback(handler);
                // A false result from WaitHandle is reported as a timeout or other error.
                var result = _dataSource.WaitHandle(resetEvent, TimeSpan.FromMinutes(1));
                if (!result)
                    throw new BusinessLayerException("Timeout or other error", log);
            }
        }

        #region Private

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Abstraction over how the content handle is held: OnlineStrategy keeps an open stream,
        /// while DisposedStrategy keeps only a path.
        /// </summary>
        internal interface IStreamHandle : IDisposable
        {
            // устанавливает хэндл, Set(null) - освобождает хэндл
            void Set(Stream stream);
            long Length(); // -1 - нет хэндла
            bool Exists();
        }

        /// <summary>
        /// Holds the open read-only stream on the temporary file. Set disposes the previous stream
        /// first so that only one handle is open at a time, and Dispose leaves the instance
        /// reusable.
        /// </summary>
        internal class OnlineStrategy : IStreamHandle
        {
            private Stream _tempFileGuard;

            public void Set(Stream stream)
            {
                Dispose();
                _tempFileGuard = stream;
            }
            public long Length() { return _tempFileGuard == null ? -1 : _tempFileGuard.Length; }
            public bool Exists() { return _tempFileGuard != null; }
            public void Dispose()
            {
                if (_tempFileGuard != null)
                {
                    _tempFileGuard.Dispose();
                    _tempFileGuard = null;
                }
            }
        }

        /// <summary>
        /// Installed by Dispose; it keeps only the file path and opens the file afresh for each
        /// Length call, so no handle stays open.
        /// </summary>
        internal class DisposedStrategy : IStreamHandle
        {
            private IIOHelper _file;
            private string _path;
            public DisposedStrategy(IIOHelper file, string path)
            {
                _file = file;
                _path = path;
            }
            public void Dispose()
            {
                _path = null;
            }

            /// <summary>
            /// Closes the given stream at once and remembers its file name; for a stream that is
            /// not a FileStream the path is empty rather than null, so Exists still returns true.
            /// </summary>
            public void Set(Stream stream)
            {
                _path = null;
                if (stream != null)
                {
                    var fs = stream as FileStream;
                    if (fs != null) _path = fs.Name;
                    else _path = string.Empty;
                    stream.Dispose();
                }
            }
            /// <summary>
            /// Returns -1 when no path is recorded or, with IOHelper, when the file no longer
            /// exists, since OpenFileReadOnly then returns null.
            /// </summary>
            public long Length()
            {
                if (_path == null) return -1;
                Stream fs = _file.OpenFileReadOnly(_path);
                try
                {
                    if (fs == null) return -1;
                    return fs.Length;
                }
                finally
                {
                    if (fs != null) fs.Dispose();
                }
            }
            public bool Exists() { return _path != null; }
        }

        /// <summary>
        /// Adapts an Action to IModifyCallback; a null action makes OnChange do nothing.
        /// </summary>
        private class ChangeCbk : IModifyCallback
        {
            private Action _onChange;
            public ChangeCbk(Action onChange)
            {
                _onChange = onChange;
            }
            public void OnChange()
            {
                if (_onChange != null) _onChange();
            }
        }

        /// <summary>
        /// Lets the file helper and the change callback be supplied directly.
        /// </summary>
        internal ContentStorage(IServerDataSource dataSource, IIOHelper fileHelper, IModifyCallback onChange)
        {
            _dataSource = dataSource;
            _fileHelper = fileHelper;
            _onChange = onChange;
        }

        private IServerDataSource _dataSource;

        private IIOHelper _fileHelper;

        /// <summary>
        /// Null means idle. It is set before a load begins, so a non-null name without an open
        /// guard means the load is still running.
        /// </summary>
        private string _tempFileName;

        /// <summary>
        /// Replaced by Dispose through Interlocked.Exchange.
        /// </summary>
        private IStreamHandle _tempFileGuard = new OnlineStrategy();

        private volatile bool _disposed;

        /// <summary>
        /// True from StartFileLoad until OnFileLoaded handles the current request or ResetLoad
        /// abandons it.
        /// </summary>
        private bool _insideLoad;
        /// <summary>
        /// True while a synchronous LoadFile call is on the stack.
        /// </summary>
        private bool _insideSyncCall;

        /// <summary>
        /// Incremented for each new load and by ResetLoad; a completion is accepted only while its
        /// id still matches.
        /// </summary>
        private int _requestID;

        private DateTime _requestStart;

        /// <summary>
        /// Null when nobody is waiting; each delivery detaches the whole list before invoking it.
        /// </summary>
        private List<VoidCallback> _callbacks;

        private IModifyCallback _onChange;
        private bool _isModified;

        /// <summary>
        /// Registers a callback before checking the handle again, so a load that finishes between
        /// EnsureContext's check and AddCallback is not missed; if it has already finished, the
        /// callback is removed and nothing is awaited.
        /// </summary>
        private void JoinToLoad()
        {
            log.InfoFormat("Метод JoinToLoad, filename = {0}, requestId = #{1}", _tempFileName, _requestID);
            using (var me = new ManualResetEvent(false))
            {
                Exception loadError = null;
                VoidCallback cbk = e =>
                {
                    bool error;
                    loadError = e;
                    if (!me.TrySetSafely(out error))
                    {
                        log.Warn("JoinToLoad. Callback");
                        return;
                    }
                };
                AddCallback(cbk);
                if (_tempFileGuard.Exists())
                {
                    _callbacks.Remove(cbk);
                    return;
                }
                var result = _dataSource.WaitHandle(me, TimeSpan.FromMinutes(1));
                // After the wait an open handle counts as success even if the wait reported
                // failure; otherwise a load error is rethrown before any timeout is reported.
                if (_tempFileGuard.Exists())
                {
                    // если даже есть сообщение, то скорее всего, мы его можем не получить. Есть файл
                    return;
                }
                if (loadError != null) Rethrow(loadError);
                if (!result)
                    throw new BusinessLayerException("Timeout or other error", log);
            }
        }

        /// <summary>
        /// Picks a fresh temporary file name and request id, then asks the data source to fill that
        /// file; completion arrives through LoadContextHolder, which passes the id on to
        /// OnFileLoaded.
        /// </summary>
        private void StartFileLoad(bool sync)
        {
            _insideLoad = true;
            try
            {
                _isModified = false;
                _tempFileName = _fileHelper.GetTempFileName();
                var requestId = Interlocked.Increment(ref _requestID);
                _requestStart = DateTime.UtcNow;
                log.InfoFormat("StartFileLoad, sync={1}, [{0}], rq = #{2}", _tempFileName, sync, requestId);
                var holderCallbackHandler = new LoadContextHolder(OnFileLoaded, requestId);
                try
                {
                    // A synchronous call sets the flag and clears it afterwards, while an
                    // asynchronous call started inside one leaves it unchanged.
                    _insideSyncCall = sync || _insideSyncCall;
                    _dataSource.LoadFile(_tempFileName, sync, holderCallbackHandler.Callback);
                }
                finally
                {
                    _insideSyncCall = !sync && _insideSyncCall;
                }
            }
            catch (Exception)
            {
                // If LoadFile throws, the temporary file is deleted and the name is cleared, so
                // the next EnsureContext starts a new load.
                _insideLoad = false;
                Discard();
                throw;
            }
        }


        /// <summary>
        /// A stale id is ignored; an error discards the file and goes to the callbacks; on success
        /// the guard handle is opened and the callbacks are notified with null.
        /// </summary>
        private void OnFileLoaded(Exception exception, long requestId)
        {
            log.InfoFormat("OnFileLoaded, [{0}], rq = #{1}, current = #{2}", _tempFileName, requestId, _requestID);
            // Clears _insideLoad in finally when an exception escapes before a branch has handled
            // it; the stale branch sets this false so that a newer load keeps its flag.
            Boolean dropLoading = true;
            try
            {
                if (_requestID != requestId)
                {
                    log.InfoFormat("OnFileLoaded, Not actual rq = #{0}, current = #{1}. Exit", requestId, _requestID);
                    dropLoading = false;
                    return;
                }
                if (exception != null)
                {
                    Discard();
                    dropLoading = false;
                    _insideLoad = false;
                    // With no waiting callbacks, the error is rethrown to the caller of the
                    // completion callback instead of being lost.
                    var throwUp = _callbacks == null;
                    SendCallback(exception);
                    if (throwUp) Rethrow(exception);
                    return;
                }
                try
                {
                    _tempFileGuard.Set(_fileHelper.OpenFileReadOnly(_tempFileName));
                }
                catch (Exception ee)
                {
                    log.Warn("Open file content", ee);
                    Discard();
                    dropLoading = false;
                    _insideLoad = false;
                    SendCallback(ee);
                    throw;
                }
                var duration = DateTime.UtcNow - _requestStart;
                // Slow loads are logged with their size: a load that took 5 seconds is logged, one
                // that took 2 seconds is not.
                if (duration.TotalSeconds > 3)
                    log.InfoFormat("elapsed {0}, size {1}", duration, _tempFileGuard.Length());
                dropLoading = false;
                _insideLoad = false;
                SendCallback(null);
            }
            finally
            {
                if (dropLoading)
                    _insideLoad = false;
            }
        }

        /// <summary>
        /// Bumping the id turns the pending OnFileLoaded of the abandoned load into a no-op, and
        /// the detached callbacks are returned for the caller to invoke.
        /// </summary>
        private List<VoidCallback> ResetLoad()
        {
            Interlocked.Increment(ref _requestID);
            var callbacks = _callbacks;
            _callbacks = null;
            _insideLoad = false;
            return callbacks;
        }

        /// <summary>
        /// Throws the translated exception when TranslateCommonErrors returns one; otherwise it
        /// wraps the original in a BusinessLayerException.
        /// </summary>
        private static void Rethrow(Exception exception)
        {
            var translated = exception.TranslateCommonErrors();
            if (translated != null) throw translated;
            throw new BusinessLayerException("Ошибка получения тела файла", exception, log);
        }
        private void AddCallback(VoidCallback callback)
        {
            if (_callbacks == null)
                _callbacks = new List<VoidCallback>();
            _callbacks.Add(callback);
        }

        /// <summary>
        /// Detaches the list before invoking it, so callbacks added while it runs wait for the next
        /// delivery.
        /// </summary>
        private void SendCallback(Exception exception)
        {
            if (_callbacks == null) return;
            var callbacks = _callbacks;
            _callbacks = null;
            InvokeCallbacks(exception, callbacks);
        }

        /// <summary>
        /// Each callback runs even if an earlier one throws; their exceptions are logged and
        /// dropped.
        /// </summary>
        private static void InvokeCallbacks(Exception exception, List<VoidCallback> callbacks)
        {
            if (callbacks == null) return;
            foreach (var callback in callbacks)
            {
                var cb = callback;
                try { cb(exception); }
                catch (Exception e) { log.Warn("SendCallback", e); }
            }
        }

        /// <summary>
        /// Exceptions from the change handler are logged and never reach the caller.
        /// </summary>
        private void InvokeChange()
        {
            try { _onChange.OnChange(); }
            catch (Exception e) { log.Warn("InvokeChange", e); }
        }

        /// <summary>
        /// Takes ownership of an existing temporary file as the new content, following the same
        /// steps as SetBytes but without writing. setModified decides whether IsModified becomes
        /// true.
        /// </summary>
        private void SetTempFile(string tempFileName, Boolean setModified)
        {
            Discard(); //закрывает хэндл. Нельзя звать тач. У нас еще не было коллбеков
            List<VoidCallback> result = null;
            try
            {
                result = ResetLoad();
                _tempFileName = tempFileName;
                _tempFileGuard.Set(_fileHelper.OpenFileReadOnly(_tempFileName));
                if (setModified) _isModified = true;
                InvokeChange();
            }
            catch (Exception e)
            {
                log.Warn("SetBytes", e);
                Discard();
                throw;
            }
            finally
            {
                InvokeCallbacks(null, result);
            }
        }
        #endregion
    }
}
