/*
 * Holds the SQL Server join keywords and the '@' parameter prefix that MSSqlHelper writes into
 * generated statements, extending the shared base constant sets.
 */
namespace TalbeVia.DataProvider.MSSql
{
	using System;

	using TalbeVia.DataProvider.Interface;
	using TalbeVia.Repository;
	using TalbeVia.Server.DataLayer;
	using TalbeVia.Server.Repository;
	using TalbeVia.Server.Repository.Methods;

	public class Sql : TalbeVia.DataProvider.Base.Sql
	{
		public const string SqlSingleQuote = "'+CHAR(39)+'";
		public const string InnerJoin = " INNER JOIN ";
		public const string LeftOuterJoin = " LEFT OUTER JOIN ";
		public const string On = " ON ";
		public const string Exists = " EXISTS ";
		// Префикс для параметров!!!
		public const string ParameterNamePrefix = "@";
	}

	public class Calc : TalbeVia.DataProvider.Base.Calc
	{
		/// <summary>
		/// GenerateFunctionCallVariableName looks for this marker, and
		/// GenerateFunctionCallOperation strips its '%'.
		/// </summary>
		public const string Func = "%exec";
	}
}
