/*
 * An abstract stream opener, plus an id builder: index 3 gives "$3".
 */
using System.IO;

namespace Talbevia.Client.CommonTypes.Connection
{
    public abstract class StreamSource
    {
        public static string BuildStreamId(int index)
        {
            return "$" + index;
        }

        public abstract Stream OpenStream();
    }
}
