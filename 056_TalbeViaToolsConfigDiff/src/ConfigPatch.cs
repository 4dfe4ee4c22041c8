/*
 * Rewrites XmlDiffPatch diffgrams between two addressing forms. In one form, source nodes are
 * addressed by XmlDiff position chains in the match attribute. In the other, they are addressed by
 * element name and key attribute, so a patch can be re-targeted to a config whose node positions
 * differ. ToUniversal walks the xd:node and xd:remove elements, resolves their position chains in
 * the source config and adds xname and xkey attributes. ToLocal resolves those name and key paths
 * in a config, overwrites match with the position found there and deletes operations whose path is
 * absent. Both build the source tree with SetOptions, so positions are counted over the same
 * nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.XmlDiffPatch;

namespace TalbeVia.Tools.ConfigDiff
{
    public static class ConfigPatch
    {
        internal const string Prefix = "ldc";
        public const string NamespaceUri = "http://schemas.talbevia.example/xmltools/2014/xmldiff";

        /// <summary>
        /// Only diffgram elements with these local names are rewritten; other elements are skipped
        /// together with everything nested in them, in both directions.
        /// </summary>
        private static readonly string[] NodeNamesToProcess = new string[] { "node", "remove" };
        /// <summary>
        /// Attribute read from config elements as their identifying key; path lookup compares it
        /// only when the path step has a key.
        /// </summary>
        private static readonly string AttrNameKey = "key";
        private static readonly string AttrNameXName = "xname";
        private static readonly string AttrNameXKey = "xkey";        
        private static readonly string AttrNameMatch = "match";

        /// <summary>
        /// Создание версии патча для сравнения конфигов разных баз.
        /// </summary>
        /// <param name="sourceFileName">Имя файла исходного (оригинального) конфига.</param>
        /// <param name="patchName">Имя файла патча с номерами узлов.</param>
        /// <param name="outputPatchName">Имя выходного файла с универсальным патчем (с неймспейсом).</param>
        public static void ToUniversal(string sourceFileName, string patchName, string outputPatchName)
        {
            XmlDiff xmlDiff = new XmlDiff();
            // The same ignore options are applied here and in ToLocal, since they decide which
            // nodes exist in the XmlDiffDocument and thus which Position numbers match can refer
            // to.
            SetOptions(xmlDiff);

            NameTable nTable = new NameTable();
            XmlNamespaceManager nsmng = new XmlNamespaceManager(nTable);
            nsmng.AddNamespace("xd", "http://schemas.microsoft.com/xmltools/2002/xmldiff");
            nsmng.AddNamespace(Prefix, NamespaceUri);

            XmlDocument patchXmlDoc = new XmlDocument(nTable);
            patchXmlDoc.Load(patchName);

            XmlDocument sourceXml = new XmlDocument();
            sourceXml.Load(sourceFileName);

            XmlHash xhash = new XmlHash(xmlDiff);

            var sourceXmlDiff = new XmlDiffDocument(xmlDiff);
            // Loading through XmlDiff builds the positioned tree whose Position values the patch's
            // match attributes hold.
            sourceXmlDiff.Load(sourceXml, xhash);

            var pos = new List<int>();
            // Starts with an empty position chain at the patch root's children; the patch document
            // is edited in place and then saved.
            ApplyNodeKeyNamesToPatch(sourceXmlDiff, patchXmlDoc, patchXmlDoc.DocumentElement.ChildNodes, pos);
            patchXmlDoc.Save(outputPatchName);
        }

        /// <summary>
        /// Создание версии патча для сравнения конфигов одной базы.
        /// </summary>
        /// <param name="sourceFileName">Имя файла исходного (оригинального) конфига.</param>
        /// <param name="patchName">Имя файла универсального патча (с неймспейсом).</param>
        /// <param name="outputPatchName">Имя выходного файла с локальным патчем (с номерами узлов).</param>
        public static void ToLocal(string sourceFileName, string patchName, string outputPatchName)
        {
            XmlDiff xmlDiff = new XmlDiff();
            SetOptions(xmlDiff);

            XmlHash xhash = new XmlHash(xmlDiff);

            NameTable nTable = new NameTable();
            XmlNamespaceManager nsmng = new XmlNamespaceManager(nTable);
            nsmng.AddNamespace("xd", "http://schemas.microsoft.com/xmltools/2002/xmldiff");
            nsmng.AddNamespace(Prefix, NamespaceUri);

            XmlDocument patchXmlDoc = new XmlDocument(nTable);
            patchXmlDoc.Load(patchName);

            XmlDocument sourceXml = new XmlDocument();
            sourceXml.Load(sourceFileName);

            var sourceXmlDiff = new XmlDiffDocument(xmlDiff);
            sourceXmlDiff.Load(sourceXml, xhash);
            var srcDocHash = xhash.ComputeHash(sourceXml);
            // The patch root records the hash of this config, computed by the XmlHash built over
            // the same options.
            patchXmlDoc.DocumentElement.SetAttribute("srcDocHash", srcDocHash.ToString());

            // An empty path means the top-level patch operations are looked up among the source's
            // top-level nodes.
            ApplyIdsToPatch(sourceXmlDiff, patchXmlDoc, patchXmlDoc.DocumentElement.ChildNodes, new List<NodeKeyValue>());
            patchXmlDoc.Save(outputPatchName);
        }

        public static void SetOptions(XmlDiff diff)
        {
            // Comments, whitespace and the XML declaration are left out of the diff tree, so they
            // take no positions and are not compared.
            diff.IgnoreComments = true;
            diff.IgnoreWhitespace = true;
            diff.IgnoreXmlDecl = true;
        }

        /// <summary>
        /// Добавляет позиции узлов в патч, чтобы можно было находить изменяемые и удаляемые узлы в конфиге.
        /// </summary>
        private static void ApplyIdsToPatch(XmlDiffDocument sourceXmlDiff, XmlDocument patchXmlDoc, XmlNodeList patchXmlNodes, List<NodeKeyValue> path)
        {
            if (patchXmlNodes == null || patchXmlNodes.Count == 0) return;
            var currentPatchNode = patchXmlNodes[0];


            do
            {                
                // An element is rewritten only if it is in the XmlDiff namespace, is node or
                // remove and carries xname; anything else is left as it is and not descended into.
                bool processDiffNode = true;
                if (!string.Equals(currentPatchNode.NamespaceURI, "http://schemas.microsoft.com/xmltools/2002/xmldiff")) processDiffNode = false;
                if (!NodeNamesToProcess.Contains(currentPatchNode.LocalName)) processDiffNode = false;
                XmlAttributeCollection patchNodeAttrs = currentPatchNode.Attributes;
                if (patchNodeAttrs == null || patchNodeAttrs.Count == 0) processDiffNode = false;
                XmlAttribute patchNodeXNameAttr = patchNodeAttrs[AttrNameXName];
                if (patchNodeXNameAttr == null) processDiffNode = false;
                // The next sibling is taken before the current node may be removed, otherwise the
                // loop would lose its place after RemoveChild.
                var nextPatchNode = currentPatchNode.NextSibling;

                if (processDiffNode)
                {
                    XmlAttribute patchNodeXKeyAttr = patchNodeAttrs[AttrNameXKey];
                    // Each operation gets its own copy of the path so sibling operations never see
                    // each other's steps; for example, path [config] plus xname add and xkey A
                    // gives [config, add/A].
                    var newPath = new List<NodeKeyValue>();
                    newPath.AddRange(path);
                    var xmlNodeKeyVal = new NodeKeyValue() {XName = patchNodeXNameAttr.Value};
                    if (patchNodeXKeyAttr != null) xmlNodeKeyVal.XKey = patchNodeXKeyAttr.Value;
                    newPath.Add(xmlNodeKeyVal);

                    var foundDiffNode = GetXmlNodeByPath(sourceXmlDiff.FirstChildNode, null, newPath, 0);
                    if (foundDiffNode != null)
                    {
                        var attrAdd = currentPatchNode.Attributes[AttrNameMatch];
                        // The match attribute carried over from the universal patch is overwritten
                        // with the position found in this config, and the name and key attributes
                        // are dropped so only the position remains.
                        attrAdd.Value = foundDiffNode.Position.ToString();
                        currentPatchNode.Attributes.Remove(currentPatchNode.Attributes[AttrNameXName]);
                        currentPatchNode.Attributes.Remove(currentPatchNode.Attributes[AttrNameXKey]);
                        ApplyIdsToPatch(sourceXmlDiff, patchXmlDoc, currentPatchNode.ChildNodes, newPath);
                    }
                    else
                    {
                        // An operation whose target is not found in this config is deleted
                        // together with all operations nested in it.
                        currentPatchNode.ParentNode.RemoveChild(currentPatchNode);
                    }
                }                

                currentPatchNode = nextPatchNode;
            } while (currentPatchNode != null);
        }

        /// <summary>
        /// Добавляет в патч с позициями узлов имена и ключи узлов конфигурации.
        /// </summary>
        private static void ApplyNodeKeyNamesToPatch(XmlDiffDocument sourceXmlDiff, XmlDocument patchXmlDoc, XmlNodeList patchXmlNodes, List<int> pos)
        {
            if (patchXmlNodes == null || patchXmlNodes.Count == 0) return;
            foreach (XmlNode node in patchXmlNodes)
            {
                // Non-diffgram elements, other operations, operations without match and those
                // whose match is not a single integer are skipped along with their children.
                if (!string.Equals(node.NamespaceURI, "http://schemas.microsoft.com/xmltools/2002/xmldiff")) continue;
                if (!NodeNamesToProcess.Contains(node.LocalName)) continue;

                XmlAttributeCollection nodeAttrs = node.Attributes;
                if (nodeAttrs == null || nodeAttrs.Count == 0) continue;
                XmlAttribute attrMatch = nodeAttrs[AttrNameMatch];
                if (attrMatch == null) continue;

                // The chain of match values from the root identifies the source node; for example,
                // an xd:node with match 2 holding one with match 3 yields [2, 3].
                var newPos = new List<int>();
                newPos.AddRange(pos);
                int matchPos;
                if (!int.TryParse(attrMatch.Value, out matchPos)) continue;
                newPos.Add(matchPos);

                var nodeKeyValue = GetNodeKeyValueByPosition(sourceXmlDiff, newPos);
                // A text node has no name or key, so its operation keeps its position.
                if (nodeKeyValue == null) continue;
                XmlAttribute newAttrXName = patchXmlDoc.CreateAttribute(AttrNameXName);
                newAttrXName.Value = nodeKeyValue.XName;
                node.Attributes.Append(newAttrXName);

                // xkey is written only if the source element has a key attribute, so ToLocal then
                // matches that step on the name alone.
                if (nodeKeyValue.XKeySpecified)
                {
                    XmlAttribute newAttrXKey = patchXmlDoc.CreateAttribute(AttrNameXKey);
                    newAttrXKey.Value = nodeKeyValue.XKey;
                    node.Attributes.Append(newAttrXKey);
                }

                ApplyNodeKeyNamesToPatch(sourceXmlDiff, patchXmlDoc, node.ChildNodes, newPos);
            }
        }

        /// <summary>
        /// Возвращает имя ноды и её ключ по позиции в XmlDiff или null, если узел не элемент.
        /// </summary>
        private static NodeKeyValue GetNodeKeyValueByPosition(XmlDiffDocument xmlDiff, List<int> pos)
        {
            try
            {
                NodeKeyValue nodeKeyValue = new NodeKeyValue();
                var foundNode = GetXmlNodeByPosition(xmlDiff.FirstChildNode, null, pos, 0);
                // A chain that misses at some level already throws inside GetXmlNodeByPosition;
                // null here means no node was reached at all.
                if (foundNode == null) throw new Exception("Error getting node.");
                if (!(foundNode is XmlDiffElement)) return null;
                var tempDoc = new XmlDocument();
                // The element is reparsed from its OuterXml so its name and key attribute can be
                // read as an ordinary XmlNode.
                tempDoc.LoadXml(foundNode.OuterXml);
                var firstNode = tempDoc.FirstChild;
                nodeKeyValue.XName = firstNode.Name;
                // XKey is assigned only when the key attribute exists, so XKeySpecified separates
                // a missing key from an empty one.
                var for4jActualIdAtribute = firstNode.Attributes[AttrNameKey];
                if (for4jActualIdAtribute != null)
                    nodeKeyValue.XKey = for4jActualIdAtribute.Value;
                return nodeKeyValue;
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Возвращает узел XmlDiff по цепочке позиций узлов.
        /// </summary>
        private static XmlDiffNode GetXmlNodeByPosition(XmlDiffNode firstNode, XmlDiffNode foundNode, List<int> pos, int index)
        {
            // Once every position is consumed, the node matched at the last level is returned.
            if (firstNode == null || index >= pos.Count) return foundNode;

            XmlDiffNode curNode = firstNode;
            XmlDiffNode currentFoundNode = null;
            // Scans all siblings at this level, and if several share the position the last one
            // wins; for pos [2, 3] it takes the top-level node at Position 2, then its child at
            // Position 3.
            do
            {
                if (curNode.Position == pos[index]) currentFoundNode = curNode;
                curNode = curNode._nextSibling;
            } while (curNode != null);

            if (currentFoundNode == null) throw new Exception(string.Format("Node not found: level {0}, position {1}.", index, pos[index]));
            return GetXmlNodeByPosition(currentFoundNode.FirstChildNode, currentFoundNode, pos, ++index);
        }

        /// <summary>
        /// Возвращает узел XmlDiff по пути из имён и ключей узлов или null, если узел не найден.
        /// </summary>
        private static XmlDiffNode GetXmlNodeByPath(XmlDiffNode firstNode, XmlDiffNode foundNode, List<NodeKeyValue> path, int index)
        {
            // Returns the last matched node once the whole path is consumed, or null if the
            // current level has no children.
            if (index >= path.Count) return foundNode;
            if (firstNode == null) return null;

            var curPathNode = path[index];
            XmlDiffNode curNode = firstNode;
            XmlDiffNode currentFoundNode = null;
            do
            {
                // Only elements can match a path step; text and other node kinds are passed over.
                if (!(curNode is XmlDiffElement)) { curNode = curNode._nextSibling; continue; }
                var tempDoc = new XmlDocument();
                tempDoc.LoadXml(curNode.OuterXml);

                bool found = true;
                var firstXmlNode = tempDoc.FirstChild;
                // The name must match, while the key is checked only when the step has one, so a
                // keyless step matches any element of that name.
                if (!string.Equals(firstXmlNode.LocalName, curPathNode.XName)) found = false;
                var attributes = firstXmlNode.Attributes;
                if (curPathNode.XKeySpecified && attributes == null) found = false;
                var keyAttr = attributes[AttrNameKey];
                if (curPathNode.XKeySpecified && keyAttr == null) found = false;
                if (curPathNode.XKeySpecified && keyAttr != null && !string.Equals(keyAttr.Value, curPathNode.XKey)) found = false;

                // The scan continues after a match, so with several matching siblings the last one
                // is used.
                if (found) currentFoundNode = curNode;
                curNode = curNode._nextSibling;
            } while (curNode != null);

            if (currentFoundNode == null)
            {
                return null;
            }
            // Descends into the matched element's children for the next step, keeping it as the
            // result if the path ends there.
            return GetXmlNodeByPath(currentFoundNode.FirstChildNode, currentFoundNode, path, ++index);
        }
    }
}
