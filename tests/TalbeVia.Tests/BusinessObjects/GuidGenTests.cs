namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.CommonTypes.Utils;
    using Xunit;

    public class GuidGenTests
    {
        [Fact]
        public void IdsKeepAllTheirBitsBeyondThirtyTwo()
        {
            // A pseudo id read back from its Guid is the number the server reads from that Guid.
            Guid vocabularies = GuidHelper.GetGuid("9148A97E-0000-0000-0000-000000000000");
            Assert.Equal(GuidHelper.ConvertToLong(vocabularies), GuidGen.Trim(vocabularies));
            Assert.Equal(0x0123456789ABCDEFL, GuidGen.Trim(GuidHelper.GetGuid(0x0123456789ABCDEFL)));
            Assert.True(GuidGen.NewGuid() > int.MaxValue);
        }
    }
}
