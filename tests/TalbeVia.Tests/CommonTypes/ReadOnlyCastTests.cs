/*
 * Checks that both read-only cast wrappers, one exposing an ICollection and one an IList, throw
 * NotSupportedException on Remove and leave the wrapped list unchanged.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System;
    using System.Collections.Generic;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using Xunit;

    public class ReadOnlyCastTests
    {
        [Fact]
        public void CollectionWrapperRefusesRemoveAndKeepsTheSource()
        {
            var source = new List<string> { "a", "b" };
            // The wrapper shows a List<string> as ICollection<object>, so Remove takes an object.
            ICollection<object> wrapper = new ReadOnlyCollectionCast<object, string>(source);

            Assert.Throws<NotSupportedException>(() => wrapper.Remove("a"));
            Assert.Equal(new[] { "a", "b" }, source);
        }

        [Fact]
        public void ListWrapperRefusesRemoveAndKeepsTheSource()
        {
            var source = new List<string> { "a", "b" };
            IList<object> wrapper = new ReadOnlyListCast<object, string>(source);

            Assert.Throws<NotSupportedException>(() => wrapper.Remove("a"));
            Assert.Equal(new[] { "a", "b" }, source);
        }
    }
}
