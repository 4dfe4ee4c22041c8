/*
 * Checks how WritingContextV1 ends its output stream. Writing an empty set twice adds nothing on
 * the second call. The stream still ends with the same final two-byte value when the only named
 * entry has a null DataSet, and when two loose tables are written with RemoveSentTable.
 */
namespace TalbeVia.Tests.CommonTypes
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
    using TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing;
    using Xunit;

    public class WritingContextV1Tests
    {
        [Fact]
        public void EmptyInputEndsTheStreamOnceAcrossCalls()
        {
            var context = new WritingContextV1(new Dictionary<string, DataSet>(), default(StreamOptions));
            var stream = new MemoryStream();

            context.WriteToStream(stream);
            var lengthAfterFirstCall = stream.Length;
            // The second write on the same context must leave the stream length as it was.
            context.WriteToStream(stream);

            Assert.Equal(lengthAfterFirstCall, stream.Length);
        }

        [Fact]
        public void ANameWithoutADataSetAsTheLastEntryStillEndsTheStream()
        {
            var context = new WritingContextV1(new Dictionary<string, DataSet> { { "Result", null } }, default(StreamOptions));
            var stream = new MemoryStream();

            context.WriteToStream(stream);

            var bytes = stream.ToArray();
            // The last two bytes, read by BitConverter as an Int16, must equal this value; the
            // next test expects the same ending.
            Assert.Equal(23130, BitConverter.ToInt16(bytes, bytes.Length - 2));
        }

        [Fact]
        public void LooseTablesAreWrittenToTheEndWhenSentTablesAreRemoved()
        {
            var context = new WritingContextV1(StreamOptions.RemoveSentTable, new DataTable("First"), new DataTable("Second"));
            var stream = new MemoryStream();

            context.WriteToStream(stream);

            var bytes = stream.ToArray();
            Assert.Equal(23130, BitConverter.ToInt16(bytes, bytes.Length - 2));
        }
    }
}
