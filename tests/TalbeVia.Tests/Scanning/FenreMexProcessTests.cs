namespace TalbeVia.Tests.Scanning
{
    using System;
    using FenreMex.Connect;
    using TalbeVia.Common.Interfaces.Exceptions;
    using Xunit;

    public class FenreMexProcessTests
    {
        [Fact]
        public void ScanNeedsAConnectionAndAShutDownClientRefusesEverythingForGood()
        {
            using (var client = new FenreMexProcess())
            {
                // The refusals come before any task is made: they are thrown by the call itself.
                Assert.True(client.IsDisconnected);
                Assert.False(client.IsConnected);
                Assert.IsType<OperationDeniedException>(Record.Exception(() => { client.ScanFileAsync("One.tif"); }));
                // Bringing the scan window forward outside a scan is ignored, not refused.
                Assert.True(client.ActivateWindowAsync().IsCompleted);

                client.Shutdown();
                client.Shutdown();

                Assert.True(client.IsClosed);
                Assert.True(client.IsDisconnected);
                Assert.IsType<OperationDeniedException>(Record.Exception(() => { client.ConnectAsync(TimeSpan.FromSeconds(1)); }));
                Assert.IsType<OperationDeniedException>(Record.Exception(() => { client.ScanFileAsync("One.tif"); }));
                Assert.IsType<OperationDeniedException>(Record.Exception(() => { client.ActivateWindowAsync(); }));
            }
        }
    }
}
