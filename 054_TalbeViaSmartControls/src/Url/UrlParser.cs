using System;
using System.Text.RegularExpressions;

namespace TalbeVia.SmartControls.Url
{
	internal class UrlParser : IUrlParser
	{
		public bool TryParse(string url, out string alias, out string id)
		{
			alias = string.Empty;
			id = string.Empty;

			if (url == null)
			{
				return false;
			}

			var regex = new Regex(@"(?<=talbevia://)(?<alias>\w+)/(?<id>\S[^/\?]+)", RegexOptions.Compiled);
			Match match = regex.Match(url);

			if (match.Success == false)
			{
				return false;
			}

			alias = match.Groups["alias"].Value;
			id = match.Groups["id"].Value;

			return true;
		}

		public string CreateUrl(string alias, Guid id)
		{
			// Format "D" writes a hyphenated Guid, and ToLower also lower-cases the alias.
			return string.Format(@"talbevia://{0}/{1}", alias ?? string.Empty, id.ToString("D")).ToLower();
		}
	}
}
