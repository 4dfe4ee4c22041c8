using System.IO;
using System.Text;

namespace TalbeVia.Designer.Host
{
    /// <summary>
    /// XML-код карточки, хранящийся на сервере в виде байтов
    /// </summary>
    public static class XMLCodeManager
    {
        /// <summary>
        /// Текст XML-кода карточки; кодировка определяется по метке в начале, иначе UTF-8
        /// </summary>
        public static string Read(byte[] xmlCode)
        {
            using (var reader = new StreamReader(new MemoryStream(xmlCode), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
