/*
 * Base for parsers that read a BinaryReader on behalf of a host; subclasses implement Read using
 * the Reader and Host the constructor stores.
 */
using System.IO;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading
{
    internal abstract class StreamParserBase
    {
        private readonly IDataReadingHost host;

        protected StreamParserBase(BinaryReader stream, IDataReadingHost host)
        {
            Reader = stream;
            this.host = host;
        }

        protected BinaryReader Reader { get; set; }

        protected IDataReadingHost Host
        {
            get { return host; }
        }

        public abstract void Read();
    }
}
