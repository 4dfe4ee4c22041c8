// Stand-in for Microsoft.XmlDiffPatch: XML comparison into a diffgram (xd:node, xd:remove, xd:add, xd:change with 1-based "match" positions).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
	public enum XmlDiffAlgorithm
	{
		Auto,
		Fast,
		Precise
	}

	/// <summary>
	/// Compares two XML files and writes the differences as a diffgram that XmlPatch applies to
	/// the first file. Child nodes are paired by a weighted longest common subsequence.
	/// </summary>
	public class XmlDiff
	{
		internal const string Namespace = "http://schemas.microsoft.com/xmltools/2002/xmldiff";
		internal const string Prefix = "xd";

		public bool IgnoreComments { get; set; }

		public bool IgnoreWhitespace { get; set; }

		public bool IgnoreXmlDecl { get; set; }

		public XmlDiffAlgorithm Algorithm { get; set; }

		/// <summary>
		/// Returns true when the documents are the same; the diffgram is written either way.
		/// </summary>
		public bool Compare(string sourceFile, string changedFile, bool bFragments, XmlWriter diffgramWriter)
		{
			if (bFragments)
				throw new NotSupportedException("XML fragments are not supported.");
			XmlDocument source = Load(sourceFile);
			XmlDocument changed = Load(changedFile);
			var diffgram = new XmlDocument();
			XmlElement root = diffgram.CreateElement(Prefix, "xmldiff", Namespace);
			root.SetAttribute("version", "1.0");
			root.SetAttribute("srcDocHash", new XmlHash(this).ComputeHash(source).ToString());
			root.SetAttribute("options", Options);
			root.SetAttribute("fragments", "no");
			diffgram.AppendChild(root);
			bool same = CompareChildren(source, changed, root);
			diffgram.WriteTo(diffgramWriter);
			diffgramWriter.Flush();
			return same;
		}

		internal string Options
		{
			get
			{
				var options = new List<string>();
				if (IgnoreComments) options.Add("IgnoreComments");
				if (IgnoreWhitespace) options.Add("IgnoreWhitespace");
				if (IgnoreXmlDecl) options.Add("IgnoreXmlDecl");
				return options.Count == 0 ? "None" : string.Join(" ", options);
			}
			set
			{
				IgnoreComments = value.Contains("IgnoreComments");
				IgnoreWhitespace = value.Contains("IgnoreWhitespace");
				IgnoreXmlDecl = value.Contains("IgnoreXmlDecl");
			}
		}

		internal XmlDocument Load(string fileName)
		{
			var document = new XmlDocument { PreserveWhitespace = !IgnoreWhitespace };
			document.Load(fileName);
			return document;
		}

		/// <summary>
		/// The children that take part in the comparison and in the positions of a diffgram.
		/// </summary>
		internal List<XmlNode> Children(XmlNode parent)
		{
			return parent.ChildNodes.Cast<XmlNode>().Where(n =>
				!(IgnoreComments && n.NodeType == XmlNodeType.Comment)
				&& !(IgnoreWhitespace && (n.NodeType == XmlNodeType.Whitespace || n.NodeType == XmlNodeType.SignificantWhitespace))
				&& !(IgnoreXmlDecl && n.NodeType == XmlNodeType.XmlDeclaration)
				&& n.NodeType != XmlNodeType.DocumentType).ToList();
		}

		/// <summary>
		/// Writes into the diffgram element the operations turning the children of source into
		/// those of changed; returns true when there are none.
		/// </summary>
		private bool CompareChildren(XmlNode source, XmlNode changed, XmlElement diffgram)
		{
			List<XmlNode> a = Children(source), b = Children(changed);
			var pairs = Match(a, b);
			bool same = true;
			int lastA = -1, j = 0;
			foreach (var pair in pairs.Concat(new[] { Tuple.Create(a.Count, b.Count) }))
			{
				for (int i = lastA + 1; i < pair.Item1; i++)
				{
					Operation(diffgram, "remove", i);
					same = false;
				}
				if (j < pair.Item2)
				{
					// New nodes go after the last source node referenced before them.
					if (lastA >= 0 && !(diffgram.LastChild is XmlElement && ((XmlElement)diffgram.LastChild).GetAttribute("match") == (lastA + 1).ToString()))
						Operation(diffgram, "node", lastA);
					XmlElement add = diffgram.OwnerDocument.CreateElement(Prefix, "add", Namespace);
					for (; j < pair.Item2; j++)
						add.AppendChild(diffgram.OwnerDocument.ImportNode(b[j], true));
					diffgram.AppendChild(add);
					same = false;
				}
				if (pair.Item1 < a.Count)
				{
					XmlElement node = diffgram.OwnerDocument.CreateElement(Prefix, "node", Namespace);
					node.SetAttribute("match", (pair.Item1 + 1).ToString());
					if (!CompareNode(a[pair.Item1], b[pair.Item2], node))
					{
						diffgram.AppendChild(node);
						same = false;
					}
				}
				lastA = pair.Item1;
				j = pair.Item2 + 1;
			}
			return same;
		}

		private bool CompareNode(XmlNode a, XmlNode b, XmlElement node)
		{
			if (a.NodeType != XmlNodeType.Element)
			{
				if (a.Value == b.Value)
					return true;
				XmlElement change = node.OwnerDocument.CreateElement(Prefix, "change", Namespace);
				change.InnerText = b.Value;
				node.AppendChild(change);
				return false;
			}
			foreach (XmlAttribute attribute in a.Attributes)
			{
				XmlAttribute other = b.Attributes[attribute.Name];
				if (other == null)
					Change(node, attribute.Name, null);
				else if (other.Value != attribute.Value)
					Change(node, attribute.Name, other.Value);
			}
			foreach (XmlAttribute attribute in b.Attributes)
				if (a.Attributes[attribute.Name] == null)
					Change(node, attribute.Name, attribute.Value);
			bool sameAttributes = !node.HasChildNodes;
			return CompareChildren(a, b, node) && sameAttributes;
		}

		private static void Change(XmlElement node, string attribute, string value)
		{
			XmlElement change = node.OwnerDocument.CreateElement(Prefix, "change", Namespace);
			change.SetAttribute("match", "@" + attribute);
			if (value == null)
				change.SetAttribute("delete", "yes");
			else
				change.InnerText = value;
			node.AppendChild(change);
		}

		private static void Operation(XmlElement diffgram, string name, int index)
		{
			XmlElement operation = diffgram.OwnerDocument.CreateElement(Prefix, name, Namespace);
			operation.SetAttribute("match", (index + 1).ToString());
			diffgram.AppendChild(operation);
		}

		/// <summary>
		/// Pairs of indexes (source, changed) in increasing order, maximizing the total likeness:
		/// equal nodes weigh most, then elements of one name with the same first attribute, then
		/// elements of one name.
		/// </summary>
		private List<Tuple<int, int>> Match(List<XmlNode> a, List<XmlNode> b)
		{
			var weight = new int[a.Count + 1, b.Count + 1];
			for (int i = a.Count - 1; i >= 0; i--)
				for (int j = b.Count - 1; j >= 0; j--)
				{
					int like = Likeness(a[i], b[j]);
					weight[i, j] = Math.Max(Math.Max(weight[i + 1, j], weight[i, j + 1]), like > 0 ? weight[i + 1, j + 1] + like : 0);
				}
			var pairs = new List<Tuple<int, int>>();
			for (int i = 0, j = 0; i < a.Count && j < b.Count;)
			{
				int like = Likeness(a[i], b[j]);
				if (like > 0 && weight[i, j] == weight[i + 1, j + 1] + like)
					pairs.Add(Tuple.Create(i++, j++));
				else if (weight[i + 1, j] >= weight[i, j + 1])
					i++;
				else
					j++;
			}
			return pairs;
		}

		private int Likeness(XmlNode a, XmlNode b)
		{
			if (a.NodeType != b.NodeType || a.Name != b.Name)
				return 0;
			if (a.NodeType != XmlNodeType.Element)
				return a.Value == b.Value ? 4 : 1;
			if (a.OuterXml == b.OuterXml)
				return 4;
			XmlAttribute first = a.Attributes.Count > 0 ? a.Attributes[0] : null;
			XmlAttribute other = first != null ? b.Attributes[first.Name] : null;
			return other != null && other.Value == first.Value ? 3 : 1;
		}
	}
}
