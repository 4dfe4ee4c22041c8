/*
 * Checks that ExecIntervalTypeBuilder stores the Default interval type without fixed dates as id
 * 4. A builder created from that id reads back Default with FixedDatesSpecified false, so the
 * value survives the round trip even though the first builder started from id 1.
 */
namespace TalbeVia.Tests.Client
{
    using TalbeVia.Client.Core.Utils;
    using Xunit;

    public class ExecIntervalTypeBuilderTests
    {
        [Fact]
        public void TheDefaultTypeWithoutFixedDatesIsStoredAsFourAndReadsBackAsDefault()
        {
            var builder = new ExecIntervalTypeBuilder(1);
            builder.ExecIntervalType = ExecIntervalType.Default;
            Assert.Equal(4, builder.ExecIntervalTypeId);

            var stored = new ExecIntervalTypeBuilder(builder.ExecIntervalTypeId);
            Assert.Equal(ExecIntervalType.Default, stored.ExecIntervalType);
            Assert.False(stored.FixedDatesSpecified);
        }
    }
}
