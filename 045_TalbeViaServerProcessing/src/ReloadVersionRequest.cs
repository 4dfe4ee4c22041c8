/*
 * Reloads a stored file version from content held in memory, supplying the base request with the
 * byte array as the file content and its length as the size.
 */
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Logging;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Processing.DataValidation;

namespace TalbeVia.Server.Processing
{
    public class ReloadVersionRequest : ReloadVersionRequestBase
    {
        private byte[] content;

        public ReloadVersionRequest(IObjectContainer container, IUserData user, long fileID, int currentVersion, byte[] content)
            : base(container, user, fileID, currentVersion)
        {
            this.content = content;
        }

        protected override object FileContent
        {
            get { return content; }
        }

        protected override long FileSize
        {
            // Size is the byte count of the array given to the constructor, so it always matches
            // FileContent.
            get { return content.Length; }
        }
    }
}
