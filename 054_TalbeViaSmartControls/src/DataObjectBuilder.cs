/*
 * Assembles a Windows Forms data object that can carry HTML, plain text and a serializable object
 * at once. Callers start with Create, chain the setters in any order, then call Build; each setter
 * replaces the earlier value and returns the same builder. Build adds only the formats whose value
 * is not null, wrapping HTML through BuildHtml into the header-and-fragment layout of the HTML
 * clipboard format.
 */
using System.Text;
using System.Windows.Forms;

namespace TalbeVia.SmartControls
{
    public sealed class DataObjectBuilder
    {
        string _html;
        string _text;
        object _serializable;

        private DataObjectBuilder()
        {
            _html = null;
            _text = null;
            _serializable = null;
        }

        public static DataObjectBuilder Create()
        {
            return new DataObjectBuilder();
        }

        /// <summary>
        /// With nothing set, the result is an empty DataObject with no formats.
        /// </summary>
        public IDataObject Build()
        {
            DataObject dataObject = new DataObject();
            if (_html != null)
            {
                dataObject.SetText(BuildHtml(_html), TextDataFormat.Html);
            }
            if (_text != null)
            {
                dataObject.SetText(_text, TextDataFormat.Text);
            }
            if (_serializable != null)
            {
                dataObject.SetData(DataFormats.Serializable, _serializable);
            }
            return dataObject;
        }

        /// <summary>
        /// Public so raw HTML can be wrapped without a builder; null input gives an empty fragment.
        /// </summary>
        public static string BuildHtml(string html)
        {
            // Each placeholder is eight characters, the same width as the D8 offsets that replace
            // it, so substituting one never shifts the positions computed for the others.
            var unicodeString = "Version:0.9\r\n" +
                                "StartHTML:<<<<<<<1\r\n" +
                                "EndHTML:<<<<<<<2\r\n" +
                                "StartFragment:<<<<<<<3\r\n" +
                                "EndFragment:<<<<<<<4\r\n" +
                                "StartSelection:<<<<<<<3\r\n" +
                                "EndSelection:<<<<<<<4\r\n" +
                                "<!DOCTYPE>\r\n" +
                                "<HTML>\r\n" +
                                "<HEAD>\r\n" +
                                "<TITLE>The HTML Clipboard from TalbeVia3</TITLE>\r\n" +
                                "</HEAD>\r\n" +
                                "<BODY>\r\n" +
                                "<UL>\r\n" +
                                "<!--StartFragment -->\r\n" +
                                "{0}\r\n" +
                                "<!--EndFragment -->\r\n" +
                                "</UL>\r\n" +
                                "</BODY>\r\n" +
                                "</HTML>";
            unicodeString = string.Format(unicodeString, html ?? string.Empty);
            // The header offsets count bytes, so the UTF-8 bytes are re-read through the default
            // code page, letting IndexOf count bytes where that code page maps one byte to one
            // character.
            var ansiString = Encoding.GetEncoding(0).GetString(Encoding.UTF8.GetBytes(unicodeString));
            StringBuilder builder = new StringBuilder();
            builder.Append(ansiString);
            // StartHTML points just past the opening HTML tag and EndHTML at the start of the
            // closing one.
            builder.Replace("<<<<<<<1", (ansiString.IndexOf("<HTML>") + "<HTML>".Length).ToString("D8"));
            builder.Replace("<<<<<<<2", ansiString.IndexOf("</HTML>").ToString("D8"));
            // StartSelection and EndSelection reuse placeholders 3 and 4, so the selection matches
            // the fragment.
            builder.Replace("<<<<<<<3", (ansiString.IndexOf("<!--StartFragment -->") + "<!--StartFragment -->".Length).ToString("D8"));
            builder.Replace("<<<<<<<4", ansiString.IndexOf("<!--EndFragment -->").ToString("D8"));
            return builder.ToString();
        }

        public DataObjectBuilder SetHtml(string html)
        {
            _html = html;
            return this;
        }

        public DataObjectBuilder SetText(string text)
        {
            _text = text;
            return this;
        }

        public DataObjectBuilder SetSerializable(object serializable)
        {
            _serializable = serializable;
            return this;
        }
    }
}
