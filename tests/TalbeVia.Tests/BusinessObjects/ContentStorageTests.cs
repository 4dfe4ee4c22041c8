/*
 * Checks that a reader blocked in HasContent while a background load runs gets that load's
 * failure, and that the load's own callback receives the same error. FailingSource keeps the
 * callback LoadContentAsync hands to LoadFile, and fires it with the error only from inside
 * WaitHandle, so the failure lands while the reader waits.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.IO;
    using System.Threading;
    using TalbeVia.BusinessObjects.Files;
    using TalbeVia.BusinessObjects.Interfaces;
    using Xunit;

    public class ContentStorageTests
    {
        [Fact]
        public void ReaderWaitingForARunningLoadGetsTheLoadError()
        {
            // As a file version whose content is fetched in the background while the card reads
            // it: the server load fails during the wait.
            var source = new FailingSource();
            var storage = new ContentStorage(source, IOHelper.Instance, null);
            Exception backgroundResult = null;
            storage.LoadContentAsync(e => backgroundResult = e);

            // HasContent wraps the load error rather than rethrowing it, so the test compares the
            // InnerException.
            var error = Assert.ThrowsAny<Exception>(() => storage.HasContent);

            Assert.Same(source.Error, error.InnerException);
            Assert.Same(source.Error, backgroundResult);
        }

        private sealed class FailingSource : IServerDataSource
        {
            public readonly Exception Error = new IOException("The server closed the file stream.");
            private VoidCallback _callback;

            public void LoadFile(string fileName, bool sync, VoidCallback callback)
            {
                // Nothing completes here; the load stays pending until some caller waits on it.
                _callback = callback;
            }

            public bool WaitHandle(WaitHandle handle, TimeSpan timeout)
            {
                // Completing the load with the error before waiting models a failure during the
                // wait; if LoadFile was never called, _callback is null here.
                _callback(Error);
                return handle.WaitOne(timeout);
            }
        }
    }
}
