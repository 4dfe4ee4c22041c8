using System.Linq;
using System.Xml.Linq;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// Вырезает из текста репозитория то, что пишется только для сервера (см. RepositorySaver с
    /// forServer): дополнительные соединения JOINS и атрибуты полей и ссылок join, physType и
    /// calculatedExpression. Результат - снова текст правильного XML.
    /// </summary>
    internal static class ClientRepositoryFilter
    {
        private static readonly string[] ServerReferenceAttributes = { "join", "physType", "calculatedExpression" };

        public static string FilterClientXml(string xml)
        {
            var document = XDocument.Parse(xml, LoadOptions.PreserveWhitespace);

            document.Descendants("JOINS").ToList().Remove();

            foreach (var reference in document.Descendants().Where(e => e.Name == "FIELD" || e.Name == "REFERENCE"))
            {
                foreach (var name in ServerReferenceAttributes)
                {
                    var attribute = reference.Attribute(name);
                    if (attribute != null)
                        attribute.Remove();
                }
            }

            return document.Declaration != null
                ? document.Declaration + document.ToString(SaveOptions.DisableFormatting)
                : document.ToString(SaveOptions.DisableFormatting);
        }
    }
}
