/*
 * Reads and writes the ReportParams XML that describes report parameters. Parse first seeds four
 * special parameters at their fixed indices. It then walks the root's children: _Name sets the
 * window title, VerifyFunction sets a flag, and Settings fills optional report settings. Every
 * other element becomes a parameter, indexed either by the number in its name or by the lowest
 * free index. ToXml writes parameters back as _<Id> elements, which Parse reads again as numbered
 * entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.XPath;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Report;
using TalbeVia.Server.DataLayer.PrivateInterfaces;

namespace TalbeVia.Server.DataLayer.Reporting
{
	public class ReportParametersParser : IReportParameterParser
	{
		/// <summary>
		/// Moves the iterator's current node to its first child and reads the known setting names,
		/// ignoring unknown names. Values that fail to parse leave the property null; the export
		/// type is matched case-insensitively. The node is moved back to its parent at the end.
		/// </summary>
		private ReportSettings ParseSettings(XPathNodeIterator setNode)
		{
			var ret = new ReportSettings();
			if (setNode.Current.MoveToFirstChild())
			{
				do
				{
					switch (setNode.Current.Name)
					{
						case "AutoSize":
							bool autoSizeVal;
							if (bool.TryParse(setNode.Current.Value, out autoSizeVal))
							{
								ret.AutoSize = autoSizeVal;
							}
							break;
						case "WYSIWYG":
							bool wysiwygVal;
							if (bool.TryParse(setNode.Current.Value, out wysiwygVal))
							{
								ret.Wysiwyg = wysiwygVal;
							}
							break;
						case "FRExportType":
							FastReportExportType val;
							if (Enum.TryParse(setNode.Current.Value, true, out val))
							{
								ret.FRExportType = val;
							}
							break;
					}
				}
				while (setNode.Current.MoveToNext());
				setNode.Current.MoveToParent();
			}
			return ret;
		}

		public ReportParameters Parse(string xml)
		{
			var retFromXml = new Dictionary<int, ReportParameter>();
			var doc = new XPathDocument(new StringReader(xml));
			XPathNavigator nv = doc.CreateNavigator();
			nv.MoveToRoot();
			nv.MoveToFirstChild();
			XPathNodeIterator cur = nv.SelectChildren("", "");
			string reportParamsWindowTitle = "";
			bool verifyFunctionFlag = false;
			ReportSettings? settings = null;
			// The special entries are added before the loop, so the duplicate check below stops
			// XML elements from taking their indices or names.
			retFromXml.Add(ReportParameters.UserIDParameterIndex, new SpecialReportParameter(ReportParameters.UserIDParameterIndex, ReportParameters.UserIDParameterName, "EDITNUMBER"));
			retFromXml.Add(ReportParameters.SelectedObjectsParameterIndex, new SpecialReportParameter(ReportParameters.SelectedObjectsParameterIndex, ReportParameters.SelectedObjectsParameterName, "EDITBUTTON"));
			retFromXml.Add(ReportParameters.SelectedObjectParameterIndex, new SpecialReportParameter(ReportParameters.SelectedObjectParameterIndex, ReportParameters.SelectedObjectParameterName, "EDITNUMBER"));
			retFromXml.Add(ReportParameters.PhysicalUserIDParameterIndex, new SpecialReportParameter(ReportParameters.PhysicalUserIDParameterIndex, ReportParameters.PhysicalUserIDParameterName, "EDITNUMBER"));
			int defaultValueIndex = 1;
			while (cur.MoveNext())
			{
				if (cur.Current != null)
				{
					switch (cur.Current.LocalName)
					{
						case "_Name":
							reportParamsWindowTitle = cur.Current.Value;
							continue;
						case "VerifyFunction":
							verifyFunctionFlag = cur.Current.ValueAsInt == 1;
							continue;
						case "Settings":
							// The settings are read only when the Settings element has an
							// FRExportType child. A Settings element holding only AutoSize is
							// ignored.
							XPathNodeIterator setNode = cur.Current.SelectChildren("FRExportType", "");
							if (setNode.Count > 0)
							{
								settings = ParseSettings(setNode);
							}
							continue;
					}
					string name;
					string parName = cur.Current.LocalName;
					if (parName.Length == 0)
					{
						continue;
					}
					int index;
					// "_12" gives index 12 and name "12", and "_007" gives index 7 and name "7".
					// "_x" is not numeric, so it is treated as a plain name.
					if (parName[0] == '_' && int.TryParse(parName.Substring(1), out index))
					{
						name = GetParameterName(index);
					}
					else
					{
						name = parName;
						// Advances to the lowest free index and never moves back. For example, if
						// indices 1 and 2 are already taken, a plain element gets 3.
						for (; retFromXml.ContainsKey(defaultValueIndex); defaultValueIndex++)
						{
						}
						index = defaultValueIndex;
					}
					// The first element wins: a later element with an already used index or name
					// is dropped silently.
					if (!retFromXml.ContainsKey(index) && !retFromXml.Values.Any(par => par.ParameterName == name))
					{
						retFromXml.Add(index, ReportParameter.Parse(cur.Current.Value, index, name));
					}
				}
			}
			// Settings override the defaults only for properties that were actually given and
			// parsed.
			var ret = new ReportParameters(retFromXml) { VerifyFunction = verifyFunctionFlag, ParamsWindowTitle = reportParamsWindowTitle };
			if (settings != null)
			{
				if (settings.Value.AutoSize != null)
				{
					ret.AutoSize = settings.Value.AutoSize.Value;
				}
				if (settings.Value.FRExportType != null)
				{
					ret.FastReportExportMode = settings.Value.FRExportType.Value;
				}
				if (settings.Value.Wysiwyg != null)
				{
					ret.WysiwygFastReport = settings.Value.Wysiwyg.Value;
				}
			}
			return ret;
		}

		private string GetParameterName(int key)
		{
			return string.Format("{0}", key);
		}

		/// <summary>
		/// Writes only VerifyFunction when set, the parameter values, and TemplateDir when it is
		/// non-empty; the title and settings are not written. DateTime values are formatted as
		/// dd.MM.yyyy, and every other value is converted to a string and XML-escaped.
		/// </summary>
		public string ToXml(ReportParameters parameters, string templateDir)
		{
			var sb = new StringBuilder();
			sb.Append("<ReportParams>");
			if (parameters.VerifyFunction)
			{
				sb.Append("<VerifyFunction>1</VerifyFunction>");
			}
			foreach (IReportParameterRuntime parameter in parameters)
			{
				sb.Append("<_");
				sb.Append(parameter.Id);
				sb.Append(">");
				if (parameter.Value is DateTime)
				{
					sb.Append(((DateTime)parameter.Value).ToString("dd.MM.yyyy"));
				}
				else
				{
					sb.Append(SecurityElement.Escape(Convert.ToString(parameter.Value)));
				}
				sb.Append("</_");
				sb.Append(parameter.Id);
				sb.Append(">");
			}
			if (!string.IsNullOrEmpty(templateDir))
			{
				sb.Append(string.Format("<TemplateDir>{0}</TemplateDir>", SecurityElement.Escape(templateDir)));
			}
			sb.Append("</ReportParams>");
			return sb.ToString();
		}

		/// <summary>
		/// The nullable properties separate "not given" from an explicit false, so Parse changes
		/// only the values that are present.
		/// </summary>
		private struct ReportSettings
		{
			public bool? AutoSize { get; set; }

			public bool? Wysiwyg { get; set; }

			public FastReportExportType? FRExportType { get; set; }
		}
	}
}
