/*
 * Stores a file's content on an object builder under the "Content" key, either as a stream source
 * that is opened later or, when multi-stream is switched off in app settings, as a Base64 string
 * of all its bytes. The switch is read once, when the class is first used, so later changes to the
 * setting go unseen. Each nested stream source hands out one stream and then drops its reference.
 */
using System;
using System.Data;
using System.IO;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.Files {
    public static class MultiStreamFile {
        /// <summary>
        /// Defaults to false, so multi-stream stays on unless the setting turns it off.
        /// </summary>
        private static readonly bool _multiStreamDisabled = AppSettingsHelper.GetAppSettingsBool("DisableMultiStream", false);
        public static bool IsEnabled { get { return !_multiStreamDisabled; } }

        public static void SetContent(IObjectBuilder objectBuilder, ContentStorage content) {
            // The content is not read here; the builder gets a source and reads it only when it
            // opens the stream.
            if (IsEnabled) {
                if (content != null)
                    content.EnsureContext ();
                var streamSource = new ContentStorageStreamSource (content);
                objectBuilder ["Content"] = streamSource;
            }
            else {
                // This path reads the whole content into a byte array before encoding it.
                objectBuilder ["Content"] = Convert.ToBase64String (content.GetBytes ());
            }
        }

        public sealed class MemoryStreamSource : StreamSource {
            private byte[] _content;
            public MemoryStreamSource (byte[] content) {
                this._content = content;
            }
            public override Stream OpenStream() {
                var result = new MemoryStream(_content, false);
                // Clearing the field makes the source single-use: a second OpenStream finds it
                // null.
                _content = null;
                return result;
            }
        }

        public sealed class ContentStorageStreamSource : StreamSource {
            private ContentStorage _content;
            public ContentStorageStreamSource(ContentStorage content) {
                this._content = content;
            }
            public override Stream OpenStream() {
                var result = _content.OpenReadOnlyStream();
                // As with MemoryStreamSource, the reference is dropped once the stream is handed
                // out.
                _content = null;
                return result;
            }
        }
    }
}
