/*
 * Presents one element of an underlying XmlReader with some of its attributes hidden by local
 * name. The constructor walks the source's attributes once and records the surviving ones by
 * filtered index, by source position and as a name-to-value map, then returns the source to the
 * element. Until the first Read or Close, attribute counts, lookups and navigation use those
 * records and map filtered indices back to source positions. After that, every call goes straight
 * to the source. Node properties such as NodeType, Value and Depth always come from the source, so
 * Value shows whichever source attribute the last move selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TalbeVia.CommonTypes;
using TalbeVia.Server.Constants;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.Processing {
    /// <summary>
    /// Svojevrstan wrapper nad XmlReader-om koji konfiguriše koji se atributi učitavaju iz ulaznog XmlReader-a.
    /// Primena ove klase je u svrhu bezbednosti.
    /// Reader se procesira i svi atributi sa navedenim imenima se izostavljaju. 
    /// Od tog momenta unazad, svi zahtevi za atribute koji se izostavljaju vraćaju null, a ostali se preusmeravaju na ulazni reader.
    /// </summary>
    public class FilteredXmlReader : XmlReader {
        /// <summary>
        /// Reader that all node data and movement are delegated to; in filtered mode it is moved
        /// only onto allowed attributes, by their original positions.
        /// </summary>
        private XmlReader _source;
        /// <summary>
        /// Parallel to _positionIndex: entry k is the local name of the k-th allowed attribute.
        /// </summary>
        private List<string> _nameIndex = new List<string>();
        /// <summary>
        /// Source position of each allowed attribute; for attributes a, b, c with b hidden, names
        /// are [a, c] and positions are [0, 2].
        /// </summary>
        private List<int> _positionIndex = new List<int>();
        /// <summary>
        /// Lookup ignores case, and a repeated local name (for example, from different namespaces)
        /// keeps the value seen last.
        /// </summary>
        private Dictionary<string, string> _nameValue = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Filtered index of the current attribute, or -1 while on the element.
        /// </summary>
        private int _attributePosition = -1;
        /// <summary>
        /// Set permanently by Read or Close; once true, every filtered member passes through to the
        /// source.
        /// </summary>
        private bool _skip;

        /// <summary>
        /// Kreiraj novi FilteredXmlReader, od ulaznog XmlReader-a i niza atributa koje treba izostaviti.
        /// </summary>
        public FilteredXmlReader(XmlReader source, params string[] disabledName) {
            _source = source;
            SmartStringSet disabledSet = new SmartStringSet(disabledName);

            // Expects the source to be positioned on the element whose attributes are filtered; an
            // attribute's filtered index is its order among the survivors.
            for (int i = 0; i < source.AttributeCount; i++) {
                source.MoveToAttribute(i);
                string localName = source.LocalName;
                if (!disabledSet.Contains(localName)) {

                    _positionIndex.Add(i);
                    _nameIndex.Add(localName);
                    _nameValue[localName] = source.Value;
                }
            }
            // Leaves the source on the element, matching the initial _attributePosition of -1.
            source.MoveToElement();
        }

        public override string GetAttribute(string name) {
            if (_skip)
                return _source.GetAttribute(name);
            string value;
            // Hidden or unknown names leave value as null.
            _nameValue.TryGetValue(name, out value);
            return value;
        }

        public override string GetAttribute(string name, string namespaceURI) {
            if (_skip)
                return _source.GetAttribute(name, namespaceURI);

            // The namespace is ignored in filtered mode; only the local name is matched.
            return GetAttribute(name);
        }

        public override string GetAttribute(int i) {
            if (_skip)
                return _source.GetAttribute(i);

            // Maps a filtered index to a name, then to its value; an out-of-range i throws from
            // the list indexer.
            return GetAttribute(_nameIndex[i]);
        }

        public override void MoveToAttribute(int i) {
            if (_skip) {
                _source.MoveToAttribute(i);
                return;
            }

            _attributePosition = i;
            // Translates the filtered index to the attribute's position in the source.
            _source.MoveToAttribute(_positionIndex[i]);
        }

        public override bool MoveToAttribute(string name) {
            if (_skip)
                return _source.MoveToAttribute(name);

            // This reports whether the name survived filtering and moves the source onto the
            // allowed attribute.
            int index = _nameIndex.FindLastIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            // Searching from the end agrees with the last-wins value in _nameValue for a repeated
            // name; a hidden or unknown name gives -1.
            if (index < 0)
                return false;

            MoveToAttribute(index);
            return true;
        }

        public override bool MoveToAttribute(string name, string ns) {
            if (_skip)
                return _source.MoveToAttribute(name, ns);

            // As with GetAttribute, the namespace plays no part in filtered mode.
            return MoveToAttribute(name);
        }

        public override bool MoveToFirstAttribute() {
            if (_skip)
                return _source.MoveToFirstAttribute();

            if (_nameIndex.Count == 0)
                return false;

            // This is the first allowed attribute, which need not be the source's first.
            MoveToAttribute(0);
            return true;
        }

        public override bool MoveToNextAttribute() {
            if (_skip)
                return _source.MoveToNextAttribute();

            // On the element _attributePosition is -1, so the first call moves to attribute 0.
            _attributePosition++;

            // With positions [0, 2], successive calls move the source to 0 and then 2; the third
            // call sees 2 >= 2 and returns false without moving.
            if (_nameIndex.Count <= _attributePosition)
                return false;

            MoveToAttribute(_attributePosition);
            return true;
        }

        public override bool MoveToElement() {
            // Resetting the index makes the next MoveToNextAttribute start again at filtered index
            // 0.
            if (!_skip)
                _attributePosition = -1;
            return _source.MoveToElement();
        }

        public override bool ReadAttributeValue() {
            if (_skip)
                return _source.ReadAttributeValue();

            // This reads the value of the allowed attribute the source is on, and reports false
            // on the element.
            return _attributePosition >= 0 && _source.ReadAttributeValue();
        }

        public override bool Read() {
            // The snapshot describes only the starting element, so any Read ends filtering for
            // good, and later nodes expose all their attributes.
            _skip = true;
            return _source.Read();
        }

        public override void Close() {
            // Close also switches the reader to pass-through mode.
            _skip = true;
            _source.Close();
        }

        public override string LookupNamespace(string prefix) {
            return _source.LookupNamespace(prefix);
        }

        public override void ResolveEntity() {
            _source.ResolveEntity();
        }

        public override XmlNodeType NodeType {
            get { return _source.NodeType; }
        }

        public override string LocalName {
            get { return _source.LocalName; }
        }

        public override string NamespaceURI {
            get { return _source.NamespaceURI; }
        }

        public override string Prefix {
            get { return _source.Prefix; }
        }

        public override string Value {
            get { return _source.Value; }
        }

        public override int Depth {
            get { return _source.Depth; }
        }

        public override string BaseURI {
            get { return _source.BaseURI; }
        }

        public override bool IsEmptyElement {
            get { return _source.IsEmptyElement; }
        }

        public override int AttributeCount {
            get {
                if (_skip)
                    return _source.AttributeCount;
                // Reports only the surviving attributes, not the source's count.
                return _nameIndex.Count;
            }
        }

        public override bool EOF {
            get { return _source.EOF; }
        }

        public override ReadState ReadState {
            get { return _source.ReadState; }
        }

        public override XmlNameTable NameTable {
            get { return _source.NameTable; }
        }

        public override bool HasAttributes {
            get {
                if (_skip)
                    return _source.HasAttributes;
                // Returns false when every attribute is hidden, even if the source element has
                // some.
                return _nameIndex.Count > 0;
            }
        }
    }
}
