// Stand-in for Microsoft.XmlDiffPatch: applies a diffgram written by XmlDiff to the document it was made from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.XmlDiffPatch
{
	/// <summary>
	/// Applies a diffgram; the source document must have the hash the diffgram was made for.
	/// </summary>
	public class XmlPatch
	{
		public void Patch(string sourceFile, Stream outputStream, XmlReader diffgram)
		{
			var patch = new XmlDocument();
			patch.Load(diffgram);
			XmlElement root = patch.DocumentElement;
			var diff = new XmlDiff { Options = root.GetAttribute("options") };
			XmlDocument source = diff.Load(sourceFile);
			string hash = root.GetAttribute("srcDocHash");
			if (hash.Length > 0 && hash != new XmlHash(diff).ComputeHash(source).ToString())
				throw new Exception("The XDL diffgram is not applicable to this XML document, the srcDocHash value does not match.");
			Apply(diff, source, root);
			source.Save(outputStream);
		}

		private static void Apply(XmlDiff diff, XmlNode target, XmlElement operations)
		{
			List<XmlNode> children = diff.Children(target);
			var removed = new List<XmlNode>();
			XmlNode last = null;
			// Only node, remove, add and change are acted on here, and any other element is
			// skipped; the library's XDL language has further operations.
			foreach (XmlElement operation in operations.ChildNodes.OfType<XmlElement>().Where(e => e.NamespaceURI == XmlDiff.Namespace))
			{
				string match = operation.GetAttribute("match");
				switch (operation.LocalName)
				{
					case "node":
						last = Child(children, match);
						Apply(diff, last, operation);
						break;
					case "remove":
						last = Child(children, match);
						removed.Add(last);
						break;
					case "add":
						foreach (XmlNode node in operation.ChildNodes.Cast<XmlNode>().ToList())
						{
							XmlNode added = (target.OwnerDocument ?? (XmlDocument)target).ImportNode(node, true);
							if (last == null)
								target.PrependChild(added);
							else
								target.InsertAfter(added, last);
							last = added;
						}
						break;
					case "change":
						if (match.StartsWith("@"))
						{
							var element = (XmlElement)target;
							if (operation.GetAttribute("delete") == "yes")
								element.RemoveAttribute(match.Substring(1));
							else
								element.SetAttribute(match.Substring(1), operation.InnerText);
						}
						else
							target.Value = operation.InnerText;
						break;
				}
			}
			foreach (XmlNode node in removed)
				node.ParentNode.RemoveChild(node);
		}

		private static XmlNode Child(List<XmlNode> children, string match)
		{
			// match is read as a single position number here; the library's XDL also accepts
			// ranges and paths in match.
			int position = int.Parse(match);
			if (position < 1 || position > children.Count)
				throw new Exception(string.Format("Invalid XDL diffgram: no node at position {0}.", position));
			return children[position - 1];
		}
	}
}
