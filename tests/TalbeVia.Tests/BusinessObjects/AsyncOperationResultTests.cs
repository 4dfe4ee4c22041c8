/*
 * Checks that a Complete handler added on a thread with no SynchronizationContext is attached
 * without error and still fires when the result is set later from the test thread.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.Threading;
    using TalbeVia.BusinessObjects.Utils;
    using Xunit;

    public class AsyncOperationResultTests
    {
        [Fact]
        public void HandlerAddedOnAThreadWithoutSynchronizationContextFiresOnCompletion()
        {
            var result = new AsyncOperationResultBase<EventArgs>();
            var fired = new ManualResetEventSlim();
            Exception error = null;
            var worker = new Thread(() =>
            {
                try
                {
                    result.Complete += (sender, e) => fired.Set();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            worker.Start();
            worker.Join();

            // SetResult comes after Join, so the handler is already attached; the five-second wait
            // fails the test instead of hanging if it never fires.
            result.SetResult(EventArgs.Empty);
            Assert.Null(error);
            Assert.True(fired.Wait(TimeSpan.FromSeconds(5)));
        }
    }
}
