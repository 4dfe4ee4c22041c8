/*
 * Checks how MultiStream resolves a "$n" id to part n of the stream list kept in the request
 * context. Parts reports three parts, each holding one byte equal to its index, so the byte read
 * back shows which part was opened. Index 0, an index past the count, and a request whose context
 * holds no stream list are all refused with InternalServerException.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System.IO;
    using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.Processing.Writing;
    using Xunit;

    public class MultiStreamTests
    {
        /// <summary>
        /// The parts of a multi-stream request; part 0 is the request XML itself.
        /// </summary>
        private class Parts : IStreamList
        {
            public int Count
            {
                get { return 3; }
            }

            public Stream OpenStream(int index)
            {
                // For example, OpenStream(2) yields a stream whose first ReadByte is 2, matching
                // the assert on "$2".
                return new MemoryStream(new[] { (byte)index });
            }

            public void Dispose()
            {
            }
        }

        [Fact]
        public void FileContentIsTakenFromTheNumberedPartAfterTheRequestXml()
        {
            var context = new RequestContext();
            context.SetData<IStreamList>(new Parts());
            var request = new RequestInfo(null, 42, null, null, context);

            Assert.True(MultiStream.IsStreamId("$2"));
            // Neither "$" without a number nor "2" without the dollar sign counts as a stream id.
            Assert.False(MultiStream.IsStreamId("$"));
            Assert.False(MultiStream.IsStreamId("2"));
            Assert.Equal(2, MultiStream.ExtractMultiStream(request, "$2").ReadByte());

            Assert.Throws<InternalServerException>(() => MultiStream.ExtractMultiStream(request, "$0"));
            Assert.Throws<InternalServerException>(() => MultiStream.ExtractMultiStream(request, "$3"));
            Assert.Throws<InternalServerException>(() => MultiStream.ExtractMultiStream(new RequestInfo(null, 43, null, null, new RequestContext()), "$1"));
        }
    }
}
