/*
 * Runs ObjectPool through its whole life with a factory that records each object it creates and
 * destroys and can mark chosen objects as failing validation. The test fills the pool to its size
 * of two, returns an object for reuse, returns a broken one to see it destroyed and replaced, and
 * then disposes the pool.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System;
    using System.Collections.Generic;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Utils;
    using Xunit;

    public class ObjectPoolTests
    {
        /// <summary>
        /// Connections as the server pool makes them; a broken one fails validation.
        /// </summary>
        private class Connections : IPoolableObjectFactory<object>
        {
            public readonly List<object> Created = new List<object>();
            public readonly List<object> Destroyed = new List<object>();
            /// <summary>
            /// Objects added here make Valid return false; the test adds one just before returning
            /// it to the pool.
            /// </summary>
            public readonly HashSet<object> Broken = new HashSet<object>();

            public object Create()
            {
                var connection = new object();
                Created.Add(connection);
                return connection;
            }

            public bool Valid(object obj)
            {
                return !Broken.Contains(obj);
            }

            public void Destroy(object obj)
            {
                Destroyed.Add(obj);
            }
        }

        [Fact]
        public void PoolReusesReturnedConnectionsReplacesBrokenOnesAndNeverExceedsItsSize()
        {
            var connections = new Connections();
            var pool = new ObjectPool<object>(2, connections, TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(300),
                TimeSpan.FromMilliseconds(300), TimeSpan.FromMinutes(30));

            object first = pool.Get();
            object second = pool.Get();
            // Both objects are lent out and the size is 2, so a third Get fails with
            // TimeoutException instead of creating a third object.
            Assert.Throws<TimeoutException>(() => pool.Get());

            pool.Return(first);
            Assert.Same(first, pool.Get());

            connections.Broken.Add(second);
            pool.Return(second);
            Assert.Equal(new[] { second }, connections.Destroyed);
            object third = pool.Get();
            Assert.NotSame(second, third);
            // The three objects created are first, second and third, the replacement for the
            // broken one.
            Assert.Equal(3, connections.Created.Count);

            pool.Return(first);
            pool.Return(third);
            pool.Dispose();
            // Dispose destroys the two returned objects, which adds to the broken one destroyed
            // earlier: 1 + 2 = 3.
            Assert.Equal(3, connections.Destroyed.Count);
            Assert.Throws<ObjectDisposedException>(() => pool.Get());
        }
    }
}
