/*
 * Walks the default document and the local document in step, starting at their root elements.
 * Attributes missing from a local element are copied to it. Each default child element is either
 * imported whole, when it has no local counterpart, or merged recursively into its match. The
 * local document is changed in place, and the default document is only read.
 */
using System.Xml;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Дополняет локальный файл настроек значениями по умолчанию: элементы и атрибуты, которых в
    /// локальном файле нет, копируются из файла умолчаний; имеющиеся значения пользователя не меняются.
    /// Элементы сопоставляются по имени и, если он есть, по атрибуту key (или name).
    /// </summary>
    internal sealed class MergeConfigUtil
    {
        public void MergeConfigs(XmlDocument localConfig, XmlDocument defaultConfig)
        {
            // If either document has no root element there is nothing to align, so the local
            // document is left as it is.
            if (localConfig.DocumentElement == null || defaultConfig.DocumentElement == null)
                return;
            MergeElement(localConfig, localConfig.DocumentElement, defaultConfig.DocumentElement);
        }

        private static void MergeElement(XmlDocument localConfig, XmlElement local, XmlElement defaults)
        {
            foreach (XmlAttribute attribute in defaults.Attributes)
            {
                // An attribute that exists locally keeps its value, even when that value is empty.
                if (!local.HasAttribute(attribute.Name))
                    local.SetAttribute(attribute.Name, attribute.Value);
            }

            foreach (XmlNode node in defaults.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                // Comments, text and other non-element nodes of the defaults are not merged.
                if (child == null)
                    continue;
                XmlElement match = FindMatch(local, child);
                // ImportNode with deep set to true copies the whole default subtree into the local
                // document, because a node cannot be appended to a document it does not belong to.
                if (match == null)
                    local.AppendChild(localConfig.ImportNode(child, true));
                else
                    MergeElement(localConfig, match, child);
            }
        }

        private static XmlElement FindMatch(XmlElement parent, XmlElement sample)
        {
            // The key attribute wins over name, so an element with both, for example key="A"
            // name="B", is matched by key alone. With neither attribute, the first local element
            // with the same name matches.
            string keyName = sample.HasAttribute("key") ? "key" : sample.HasAttribute("name") ? "name" : null;
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement candidate = node as XmlElement;
                if (candidate == null || candidate.Name != sample.Name)
                    continue;
                if (keyName == null || candidate.GetAttribute(keyName) == sample.GetAttribute(keyName))
                    return candidate;
            }
            return null;
        }
    }
}
