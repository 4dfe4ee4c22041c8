// Stand-in for Microsoft.Office.Server.Search: a keyword query needs a site, which the SharePoint stand-in never opens.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using Microsoft.SharePoint;

namespace Microsoft.Office.Server.Search.Query
{
	public enum KeywordInclusion
	{
		AnyKeyword,
		AllKeywords
	}

	[Flags]
	public enum ResultType
	{
		None = 0,
		RelevantResults = 1
	}

	public class AllNoiseQueryException : Exception
	{
	}

	public class QueryMalformedException : Exception
	{
	}

	public class InvalidPropertyException : Exception
	{
	}

	/// <summary>
	/// One result table: a data reader over the rows the search returned.
	/// </summary>
	public abstract class ResultTable : DbDataReader
	{
	}

	/// <summary>
	/// The result tables of one query, by result type.
	/// </summary>
	public class ResultTableCollection
	{
		public ResultTable this[ResultType type]
		{
			get { throw new KeyNotFoundException(type.ToString()); }
		}
	}

	/// <summary>
	/// A keyword query against the search service of a site.
	/// </summary>
	public class KeywordQuery
	{
		private readonly SPSite site;

		public KeywordQuery(SPSite site)
		{
			if (site == null)
				throw new ArgumentNullException("site");
			this.site = site;
		}

		public CultureInfo Culture { get; set; }
		public bool EnableStemming { get; set; }
		public bool IgnoreAllNoiseQuery { get; set; }
		public bool TrimDuplicates { get; set; }
		public KeywordInclusion KeywordInclusion { get; set; }
		public string QueryText { get; set; }
		public ResultType ResultTypes { get; set; }

		public ResultTableCollection Execute()
		{
			if (string.IsNullOrEmpty(QueryText))
				throw new QueryMalformedException();
			throw new InvalidOperationException("No search service application is reachable from this site.");
		}
	}
}
