/*
 * Loads a patch description from XML and applies its commands to the XML documents it is given.
 * The patch is deserialized once into a Patch, and each Apply call walks its top-level Context and
 * Delete items in order. Each Context selects nodes with XPath and runs its nested Context,
 * Attributes, Delete and Add actions against every node it selects, so nested selects are
 * evaluated relative to that node. The file overload of Apply loads the file, runs the patch and
 * writes the result back over the same file.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Patches
{
    /// <summary>
    /// Patch converter
    /// </summary>
    public class PatchProcessor
    {
        #region Private

        /// <summary>
        /// Class-wide logger used for debug and progress messages; "not found" and "more than one
        /// node" warnings go to _ilog instead.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Patch instance
        private Patch _patch;

        // Patch file name
        private string _name;

        // To log to the right logger instance
        private ILog _ilog;

        /// <summary>
        /// One serializer for the Patch type, shared by every instance.
        /// </summary>
        private static XmlSerializer _serializer = new XmlSerializer(typeof(Patch));

        #endregion Private

        /// <summary> .ctor </summary>
        public PatchProcessor(Stream patchXml, string name) : this(patchXml, name, _log) { }

        /// <summary> .ctor </summary>
        internal PatchProcessor(Stream patchXml, string name, ILog log) : this(_serializer.Deserialize(patchXml).Cast<Patch>(), name, log) { }

        /// <summary> .ctor </summary>
        private PatchProcessor(Patch patch, string name, ILog log)
        {
            _patch = patch;
            _name = name;
            _ilog = log;
        }

        /// <summary> Patcher name </summary>
        public string Name { get { return _name; } }

        /// <summary> Apply a patch to an Xml document </summary>
        public void Apply(XmlDocument document)
        {
            // Top-level commands start from the root element, so their XPath is relative to it.
            var current = document.DocumentElement;
            foreach (var item in _patch.Items)
            {
                if (item is Context)
                    ApplyContext(current, ((Context)item));
                else if (item is Delete)
                    ApplyDelete(current, ((Delete)item));
            }
        }

        #region Private

        // Apply delete command
        private void ApplyDelete(XmlNode current, Delete element)
        {
            // A Delete may match attributes as well as elements, and each kind is removed
            // differently below.
            var elements = current.SelectNodes(element.select);

            _log.DebugFormat("ApplyDelete. [{0}] selected {1} nodes", element.select, elements.Count);
            // An empty match is reported but is not an error; nowarn only lowers the message from
            // warning to info.
            if (elements.Count == 0)
            {
                if (!element.nowarn)
                    _ilog.WarnFormat("ApplyDelete. Fail to find: [{0}]", element.select);
                else
                    _ilog.InfoFormat("ApplyDelete. Fail to find: [{0}]", element.select);
                return;
            }
            
            if (elements.Count > 1)
            {
                if (!element.nowarn)
                    _ilog.WarnFormat("ApplyDelete. There is more than one node");
                else
                    _ilog.InfoFormat("ApplyDelete. There is more than one node");
            }

            // Copies the selection into a list first, so removing nodes does not disturb the
            // enumeration.
            foreach (var node in elements.Cast<XmlNode>().ToList())
            {
                var path = GetPath(node);

                _log.InfoFormat("Deleting [{0}]", path);

                var attribute = node as XmlAttribute;
                if (attribute != null)
                {
                    // An attribute is removed through its owner element; if an attribute has no
                    // owner, the remaining matches are not processed.
                    if (attribute.OwnerElement == null)
                    {
                        _log.WarnFormat("ApplyDelete. Bad attribute to delete: [{0}]", path);
                        return;
                    }

                    attribute.OwnerElement.RemoveAttributeNode(attribute);
                    continue;
                }

                if (node.ParentNode == null)
                {
                    _log.WarnFormat("ApplyDelete. Bad node to delete: [{0}]", element.select);
                    return;
                }

                // Removing an element also removes its whole subtree.
                node.ParentNode.RemoveChild(node);
            }
        }

        // Apply context
        private void ApplyContext(XmlNode parent, Context newContext)
        {
            // The select is evaluated against the node given by the caller, which for nested
            // contexts is a node selected one level up.
            var elements = parent.SelectNodes(newContext.select);

            _log.DebugFormat("ApplyContext. [{0}] selected {1} nodes", newContext.select, elements.Count);

            if (elements.Count == 0)
            {
                if (!newContext.nowarn)
                    _ilog.WarnFormat("ApplyDelete. Fail to find: [{0}]", newContext.select);
                else
                    _ilog.InfoFormat("ApplyDelete. Fail to find: [{0}]", newContext.select);
                return;
            }

            if (elements.Count > 1)
            {
                if (!newContext.nowarn)
                    _ilog.WarnFormat("ApplyContext. There is more than one node");
                else
                    _ilog.InfoFormat("ApplyContext. There is more than one node");
            }

            // With several matches, every action runs once per matched node, in the order the
            // actions appear in the patch.
            foreach (var element in elements.Cast<XmlNode>().ToList())
            {
                var path = GetPath(element);

                _log.InfoFormat("ApplyContext. Set [{0}]", path);

                // Actions of any type not handled here are logged and skipped.
                foreach (var action in newContext.Items)
                {
                    if (action is Context)
                        ApplyContext(element, (Context)action);
                    else if (action is Attributes)
                        ApplyAttributes(element, (Attributes)action);
                    else if (action is Delete)
                        ApplyDelete(element, (Delete)action);
                    else if (action is Add)
                        ApplyAdd(element, (Add)action);
                    else
                        _log.WarnFormat("ApplyContext. [{0}] Unsupported type: {1}", path, action);
                }

                _log.InfoFormat("ApplyContext. Exit [{0}]", path);
            }
        }

        private string GetPath(XmlNode node)
        {
            var sb = new StringBuilder();
            FillNodePath(sb, node);
            return sb.ToString();
        }

        // Get path
        private void FillNodePath(StringBuilder sb, XmlNode node)
        {
            // Attributes have no ParentNode, so the path is built from the owner element and then
            // the attribute name is added.
            var attribute = node as XmlAttribute;
            if (attribute != null)
            {
                FillNodePath(sb, attribute.OwnerElement);
                sb.Append("/@");
                sb.Append(attribute.LocalName);
                return;
            }
            if (node == null)
                return;

            // Recursion stops below the document node, so the root element's path starts with a
            // single slash.
            if (node.ParentNode != null && !(node.ParentNode is XmlDocument))
                FillNodePath(sb, node.ParentNode);

            sb.Append("/");
            sb.Append(node.LocalName);

            var element = node as XmlElement;
            if (element != null)
            {
                // A name attribute, if present, is shown in the path to tell apart siblings with
                // the same tag.
                var name = element.GetAttribute("name");
                if (!String.IsNullOrEmpty(name))
                {
                    sb.Append("(\"");
                    sb.Append(name);
                    sb.Append("\")");
                }
            }
        }

        // Add an element
        private void ApplyAdd(XmlNode current, Add item)
        {
            // An Add with no child elements does nothing.
            if (item.Any == null)
                return;

            foreach (XmlElement element in item.Any)
            {
                // The patch's elements belong to another document; ImportNode makes a deep copy
                // owned by the target document, which AppendChild requires.
                var a = current.OwnerDocument.ImportNode(element, true);
                _log.InfoFormat("Add [{0}]", a.OuterXml);
                current.AppendChild(a);
            }
        }

        // Apply attributes
        private void ApplyAttributes(XmlNode current, Attributes item)
        {
            if (item.AnyAttr == null)
                return;

            // Attributes can only be set on elements, so the context node is cast to XmlElement.
            var element = CommonUtils.Cast<XmlElement>(current);

            foreach (XmlAttribute attribute in item.AnyAttr)
            {
                var name = attribute.LocalName;
                var value = attribute.Value;

                _log.InfoFormat("Set attribute {0} -> [{1}]", name, value);
                // Only the local name is used, so any namespace on the patch attribute is dropped;
                // an existing attribute with that name gets the new value.
                element.SetAttribute(name, value);
            }
        }

        #endregion Private

        /// <summary>
        /// Patch an Xml document
        /// </summary>
        public void Apply(string fileName)
        {
            try
            {
                // Load file
                var document = new XmlDocument();
                // With no resolver, external resources such as DTDs are not fetched while the file
                // loads.
                document.XmlResolver = null;
                document.Load(fileName);

                // Change
                Apply(document);

                // Save back
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = " ";
                settings.CloseOutput = true;
                // Writing to the same path replaces the original file with the patched, indented
                // document.
                using (var writer = XmlWriter.Create(fileName, settings))
                {
                    document.Save(writer);
                }
            }
            catch (Exception e)
            {
                // The failure is logged with the exception and then rethrown, so the caller
                // decides whether to go on.
                _log.Error("Apply", e);
                throw;
            }
        }
    }
}
