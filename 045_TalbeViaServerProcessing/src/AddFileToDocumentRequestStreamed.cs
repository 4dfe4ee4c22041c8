/*
 * Streamed counterpart of the byte-array request: the caller's Stream is kept by reference, and
 * AddContent records its length as Size and the stream itself as Content, without reading it here.
 */
using System.Collections.Generic;
using TalbeVia.Server.DataLayer;
using System.IO;

namespace TalbeVia.Server.Processing
{
    public class AddFileToDocumentRequestStreamed : AddFileToDocumentRequestBase
    {
        private Stream _content;
        public AddFileToDocumentRequestStreamed(IObjectContainer container,
            IUserData user, long documentID,
            long fileTypeID,
            string name,
            Stream content) : base(container, user, documentID, fileTypeID, name)
        {
            _content = content;
        }

        public AddFileToDocumentRequestStreamed(IObjectContainer container,
            IUserData user,
            long documentID,
            long fileTypeID,
            string name,
            Stream content,
            int fileStatusID) : base(container, user, documentID, fileTypeID, name, fileStatusID)
        {
            _content = content;
        }

        protected override void AddContent(Dictionary<string, object> reqAttributes)
        {
            // Stream.Length throws NotSupportedException for streams that cannot seek, so the
            // content must be seekable, such as a file or memory stream.
            reqAttributes.Add("Size", _content.Length);
            reqAttributes.Add("Content", _content);
        }
    }
}
