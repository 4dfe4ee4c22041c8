using System;
using System.Collections.Generic;
using Xunit;

namespace TalbeVia.Tests.Web
{
    /// <summary>
    /// A list of strings prepared for a log message shows its items.
    /// </summary>
    public class LogListTests
    {
        [Fact]
        public void StringListIsLoggedAsItsJoinedItems()
        {
            var names = new List<string> { "F_ID", "F_ParentID" };

            Assert.Equal("F_ID,F_ParentID", string.Format("{0}", names.LogList()));
        }
    }
}
