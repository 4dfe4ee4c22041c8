namespace TalbeVia.Tests.CommonTypes
{
    using System.Collections.Generic;
    using TalbeVia.CommonTypes;
    using Xunit;

    public class CompoundKeyTests
    {
        [Fact]
        public void ParsedKeyFindsTheEntryOfTheSameNumericKeyAndFormatsBack()
        {
            // As in the offline id map: keys come from server ids, lookups from member strings.
            var map = new Dictionary<CompoundKey, CompoundKey> { { new CompoundKey(5L, 7L), (CompoundKey)42L } };

            CompoundKey parsed;
            Assert.True(CompoundKey.TryParse(" 5#7 ", out parsed));
            Assert.Equal(42L, (long)map[parsed]);
            Assert.Equal("5#7", parsed.ToString());
            Assert.False(CompoundKey.TryParse("5#x", out parsed));
        }
    }
}
