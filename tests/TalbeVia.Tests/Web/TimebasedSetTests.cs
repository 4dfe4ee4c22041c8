using System;
using TalbeVia.Web.BusinessLogic.Utils;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// SSOModule refuses a sign-in token whose guid the set still holds, and forgets guids
    /// added before the pruning time.
    /// </summary>
    public class TimebasedSetTests
    {
        [Fact]
        public void UsedTokenIsRememberedUntilPrunedAndCannotBeAddedTwice()
        {
            var used = new TimebasedSet<string>();

            Assert.True(used.Add("guid-1"));
            Assert.False(used.Add("guid-1"));

            used.RemoveBefore(DateTimeOffset.UtcNow.AddHours(-1));
            Assert.True(used.Contains("guid-1"));

            used.RemoveBefore(DateTimeOffset.UtcNow.AddSeconds(1));
            Assert.False(used.Contains("guid-1"));
            Assert.Equal(0, used.Count);
        }
    }
}
