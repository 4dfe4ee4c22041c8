/*
 * Turns INI-style report configuration text into an XML string. Load reads the whole reader once
 * and finds the first [ParamsWindow] and [Settings] sections by regex. Each key=value line of the
 * params section becomes a child element of a ReportParams root, with the INI key Name renamed to
 * _Name. When a [Settings] section exists, its word=value lines become a Settings element appended
 * inside that root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace TalbeVia.Server.DataLayer.Reporting
{
	public class ReportConfigLoader: IReportConfigLoader
	{
		private const string ReportNameInIniFile = "Name";

		private const string ReportNameInXmlFile = "_Name";

		private readonly TextReader _reader;

		public ReportConfigLoader(TextReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			_reader = reader;
		}

		private string ChangeParamName(string paramName)
		{
			if (paramName == ReportNameInIniFile)
			{
				return ReportNameInXmlFile;
			}
			return paramName;
		}


		private XElement GetXmlParamsElement(string inputSection)
		{
			var ret = new XElement("ReportParams");
			// Skip(1) drops the section header line. Splitting on '\n' leaves a trailing '\r' on
			// each line, which GetParamName trims away. With an empty section the result is just
			// an empty ReportParams element.
			var paramStrings = inputSection.Split('\n').Skip(1);
			var params_ = paramStrings.Where(str => !string.IsNullOrWhiteSpace(str)).Select(str =>
																							{
																								string data;
																								string varName = ChangeParamName(GetParamName(str, out data));
																								if (varName != null)
																								{
																									return new XElement(varName, data);
																								}
																								return null;
																							}).Where(res => res != null);
			foreach (XElement param in params_)
			{
				ret.Add(param);
			}
			return ret;
		}

		/// <summary>
		/// Splits at the first '=' only, so "Title = Sales = Q1" gives the name "Title" and the
		/// data "Sales = Q1". A line with no '=' returns null and is dropped by the caller.
		/// </summary>
		private string GetParamName(string paramString, out string data)
		{
			data = paramString;
			if (paramString.Contains('='))
			{
				int index = paramString.IndexOf('=');
				data = paramString.Substring(index + 1, paramString.Length - index - 1).Trim();
				return paramString.Substring(0, index).Trim();
			}
			return null;
		}

		private KeyValuePair<string, string>? GetSettingValue(string settingsString)
		{
			// The name must be word characters before '='. For example "  AutoSize = true\r" gives
			// ("AutoSize", "true"), while the header line and blank lines give null.
			if (Regex.IsMatch(settingsString, @"^\s*\w+\s*=.*$"))
			{
				string val = Regex.Replace(settingsString, @"^\s*\w+\s*=\s*", "").Trim();
				string name = Regex.Replace(settingsString, @"\s*=.*$", "").Trim();
				return new KeyValuePair<string, string>(name, val);
			}
			return null;
		}

		public string Load()
		{
			string inFileString = _reader.ReadToEnd();
			// ([^\[])* stops at the next '[', so a section ends where the next header starts. For
			// example "[ParamsWindow]\nA=1\n[Settings]..." captures "[ParamsWindow]\nA=1\n". Only
			// the first match of each pattern is used.
			string patternForParams = string.Format(@"\[{0}\]([^\[])*", "ParamsWindow");
			MatchCollection paramSection = Regex.Matches(inFileString, patternForParams);
			string patternForSettings = string.Format(@"\[{0}\]([^\[])*", "Settings");
			MatchCollection settingsSection = Regex.Matches(inFileString, patternForSettings);
			XElement xmlParams = GetXmlParamsElement(paramSection.Count > 0 ? paramSection[0].ToString() : "");
			XElement settingsNode = GetXmlSettingsElement(settingsSection);
			var ret = new XDocument(xmlParams);
			if (settingsNode != null)
			{
				// Settings is nested inside ReportParams, after the parameter elements.
				xmlParams.Add(settingsNode);
			}
			return ret.ToString();
		}

		private XElement GetXmlSettingsElement(MatchCollection settingsSections)
		{
			XElement ret = null;
			if (settingsSections.Count > 0)
			{
				ret = new XElement("Settings");
				string settingsSectionStr = settingsSections[0].ToString();
				foreach (string settingsString in settingsSectionStr.Split('\n'))
				{
					KeyValuePair<string, string>? setting = GetSettingValue(settingsString);
					if (setting != null)
					{
						ret.Add(new XElement(setting.Value.Key, setting.Value.Value));
					}
				}
			}
			return ret;
		}
	}
}
