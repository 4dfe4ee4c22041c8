/*
 * Attaches an in-memory file to a document: the constructors pass the identifiers to the base
 * class and keep the bytes, and the AddContent override writes the byte count and the bytes into
 * the request's attribute dictionary.
 */
using System.Collections.Generic;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing
{
    public class AddFileToDocumentRequest : AddFileToDocumentRequestBase
    {
        private byte[] _content;

        public AddFileToDocumentRequest(IObjectContainer container,
            IUserData user, long documentID,
            long fileTypeID,
            string name,
            byte[] content) : base(container, user, documentID, fileTypeID, name)
        {
            _content = content;
        }

        public AddFileToDocumentRequest(IObjectContainer container,
            IUserData user, long documentID,
            long fileTypeID,
            string name,
            byte[] content,
            int fileStatusID) : base(container, user, documentID, fileTypeID, name, fileStatusID)
        {
            _content = content;
        }

        /// <summary>
        /// Size is the array length, so a 2048-byte file gives Size 2048; a null array throws here,
        /// and Dictionary.Add throws if either key is already present.
        /// </summary>
        protected override void AddContent(Dictionary<string, object> reqAttributes)
        {
            reqAttributes.Add("Size", _content.Length);
            reqAttributes.Add("Content", _content);
        }
    }
}
