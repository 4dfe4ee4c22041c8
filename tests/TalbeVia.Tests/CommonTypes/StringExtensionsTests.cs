/*
 * Checks that a comparison-aware Replace given an empty old value throws ArgumentException;
 * running it in a task with a five-second wait keeps a hang from stalling the test run.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System;
    using System.Threading.Tasks;
    using Xunit;

    public class StringExtensionsTests
    {
        [Fact]
        public void ReplaceWithAComparisonRefusesAnEmptyOldValueInsteadOfLoopingForever()
        {
            var replace = Task.Run(() => StringExtensions.Replace("abc", string.Empty, "x", StringComparison.OrdinalIgnoreCase));

            var error = Assert.Throws<AggregateException>(() => replace.Wait(TimeSpan.FromSeconds(5)));
            Assert.IsType<ArgumentException>(error.InnerException);
        }
    }
}
