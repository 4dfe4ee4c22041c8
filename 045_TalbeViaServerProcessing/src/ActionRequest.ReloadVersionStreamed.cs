/*
 * Supplies a reload-version request whose data comes from a caller-supplied stream, passing the
 * stream itself to the base class as the content and its length as the size.
 */
using System.IO;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing
{
    public class ReloadVersionRequestStreamed : ReloadVersionRequestBase
    {
        Stream content;


        public ReloadVersionRequestStreamed(IObjectContainer container, IUserData user, long fileID, int currentVersion, Stream content)
            : base(container, user, fileID, currentVersion)
        {
            this.content = content;
        }

        protected override object FileContent
        {
            get
            {
                return content;
            }
        }

        protected override long FileSize
        {
            get
            {
                // Stream.Length needs a seekable stream; a non-seekable one throws
                // NotSupportedException here.
                return content.Length;
            }
        }
    }
}
