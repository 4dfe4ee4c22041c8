/*
 * Checks that the offline Serializer round-trips an UpdateInstructionsOrderRequest and keeps its
 * long-to-int map intact.
 */
namespace TalbeVia.Tests.Client
{
    using System.Collections.Generic;
    using TalbeVia.Offline.Requests;
    using TalbeVia.Offline.Tools.Requests;
    using Xunit;

    public class OfflineRequestSerializerTests
    {
        [Fact]
        public void QueuedRequestKeepsItsMapThroughSerialization()
        {
            var serializer = new Serializer();
            var request = new UpdateInstructionsOrderRequest(new Dictionary<long, int> { { 10L, 2 }, { 11L, 1 } });

            // Deserialize does not return the concrete request type, so the result is cast back.
            // Both keys must survive with their values.
            var restored = (UpdateInstructionsOrderRequest)serializer.Deserialize(serializer.Serialize(request));

            Assert.Equal(2, restored.InstrWithOrders.Count);
            Assert.Equal(2, restored.InstrWithOrders[10L]);
            Assert.Equal(1, restored.InstrWithOrders[11L]);
        }
    }
}
