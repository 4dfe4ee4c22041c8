// Stand-in for Microsoft.XmlDiffPatch: the compared document as a tree of positioned nodes, and the document hash.
using System.Linq;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
	/// <summary>
	/// A document loaded as XmlDiff sees it: each node knows its 1-based position among the
	/// siblings that take part in the comparison.
	/// </summary>
	public class XmlDiffDocument : XmlDiffNode
	{
		private readonly XmlDiff _diff;

		public XmlDiffDocument(XmlDiff diff)
		{
			_diff = diff;
		}

		public void Load(XmlDocument document, XmlHash hash)
		{
			Build(this, document);
		}

		private void Build(XmlDiffNode parent, XmlNode node)
		{
			XmlDiffNode previous = null;
			int position = 0;
			foreach (XmlNode child in _diff.Children(node))
			{
				var diffNode = child is XmlElement ? new XmlDiffElement() : new XmlDiffNode();
				diffNode.Position = ++position;
				diffNode.OuterXml = child.OuterXml;
				if (previous == null)
					parent.FirstChildNode = diffNode;
				else
					previous._nextSibling = diffNode;
				previous = diffNode;
				Build(diffNode, child);
			}
		}
	}

	/// <summary>
	/// A node of an XmlDiffDocument.
	/// </summary>
	public class XmlDiffNode
	{
		public XmlDiffNode _nextSibling;

		public int Position { get; internal set; }

		public XmlDiffNode FirstChildNode { get; internal set; }

		public string OuterXml { get; internal set; }
	}

	/// <summary>
	/// A node of an XmlDiffDocument that stands for an element.
	/// </summary>
	public class XmlDiffElement : XmlDiffNode
	{
	}

	/// <summary>
	/// Hash of a document's content as XmlDiff compares it (64-bit FNV-1a of its nodes).
	/// </summary>
	public class XmlHash
	{
		private readonly XmlDiff _diff;

		public XmlHash(XmlDiff diff)
		{
			_diff = diff;
		}

		public ulong ComputeHash(XmlDocument document)
		{
			ulong hash = 14695981039346656037UL;
			Add(ref hash, document);
			return hash;
		}

		private void Add(ref ulong hash, XmlNode node)
		{
			foreach (XmlNode child in _diff.Children(node))
			{
				Add(ref hash, ((int)child.NodeType).ToString());
				Add(ref hash, child.Name);
				Add(ref hash, child.Value);
				if (child.Attributes != null)
					foreach (XmlAttribute attribute in child.Attributes.Cast<XmlAttribute>().OrderBy(a => a.Name))
					{
						Add(ref hash, attribute.Name);
						Add(ref hash, attribute.Value);
					}
				Add(ref hash, "<");
				Add(ref hash, child);
				Add(ref hash, ">");
			}
		}

		private static void Add(ref ulong hash, string text)
		{
			foreach (char c in text ?? "\0")
			{
				hash ^= c;
				hash *= 1099511628211UL;
			}
		}
	}
}
