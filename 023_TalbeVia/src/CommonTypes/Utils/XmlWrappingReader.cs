/*
 * Passes every XmlReader member it overrides straight to one wrapped reader and keeps no other
 * state. A subclass overrides only the members whose results it wants to change, such as Read or
 * Value, and the rest keep reporting the wrapped reader's current node. The wrapper has no cursor
 * of its own, so moving the inner reader directly also moves what the wrapper reports. Members not
 * overridden here keep XmlReader's base implementations.
 */
using System.Xml;

namespace TalbeVia.CommonTypes.Utils
{
    /// <summary>
    /// Ридер, передающий все вызовы обёрнутому ридеру; наследники переопределяют нужное.
    /// </summary>
    public class XmlWrappingReader : XmlReader
    {
        /// <summary>
        /// This is the only state, and every override reads it, so the wrapper's position is always
        /// the inner reader's position.
        /// </summary>
        private readonly XmlReader reader;

        /// <summary>
        /// The constructor does no null check, so a null reader fails on the first forwarded call
        /// rather than here.
        /// </summary>
        public XmlWrappingReader(XmlReader baseReader)
        {
            reader = baseReader;
        }

        public override int AttributeCount { get { return reader.AttributeCount; } }
        public override string BaseURI { get { return reader.BaseURI; } }
        public override int Depth { get { return reader.Depth; } }
        public override bool EOF { get { return reader.EOF; } }
        public override bool IsEmptyElement { get { return reader.IsEmptyElement; } }
        public override string LocalName { get { return reader.LocalName; } }
        public override string Name { get { return reader.Name; } }
        public override string NamespaceURI { get { return reader.NamespaceURI; } }
        public override XmlNameTable NameTable { get { return reader.NameTable; } }
        public override XmlNodeType NodeType { get { return reader.NodeType; } }
        public override string Prefix { get { return reader.Prefix; } }
        public override ReadState ReadState { get { return reader.ReadState; } }
        public override string Value { get { return reader.Value; } }

        public override string GetAttribute(int i) { return reader.GetAttribute(i); }
        public override string GetAttribute(string name) { return reader.GetAttribute(name); }
        public override string GetAttribute(string name, string namespaceURI) { return reader.GetAttribute(name, namespaceURI); }
        public override string LookupNamespace(string prefix) { return reader.LookupNamespace(prefix); }
        public override bool MoveToAttribute(string name) { return reader.MoveToAttribute(name); }
        public override bool MoveToAttribute(string name, string ns) { return reader.MoveToAttribute(name, ns); }
        public override bool MoveToElement() { return reader.MoveToElement(); }
        public override bool MoveToFirstAttribute() { return reader.MoveToFirstAttribute(); }
        public override bool MoveToNextAttribute() { return reader.MoveToNextAttribute(); }
        /// <summary>
        /// Read advances the wrapped reader. A subclass that overrides it can skip or change nodes,
        /// and the other members then report whichever node the inner reader stopped on.
        /// </summary>
        public override bool Read() { return reader.Read(); }
        public override bool ReadAttributeValue() { return reader.ReadAttributeValue(); }
        public override void ResolveEntity() { reader.ResolveEntity(); }
        /// <summary>
        /// Closing the wrapper also closes the wrapped reader, so a caller that still needs the
        /// inner reader must not close the wrapper.
        /// </summary>
        public override void Close() { reader.Close(); }
    }
}
