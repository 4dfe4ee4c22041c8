// Stand-in for the MakeReport COM report engine: no engine is installed here, so every report call reports that.
namespace MakeReport
{
	/// <summary>
	/// Checks report parameters and builds reports from templates.
	/// </summary>
	public interface IMakeReport
	{
		bool get_MRCheckReport(int id, string languagePrefix, string login, string password, string sqlType, string database, ref string listing, ref string parameters);

		bool get_MRCreateReport(int id, string login, string password, string sqlType, string database, string parameters, ref string listing);
	}

	/// <summary>
	/// Logging settings and a health check of the engine.
	/// </summary>
	public interface IMainTenance
	{
		void Logs(sbyte logType, string logCode, string logSql, string log);

		bool Ping { get; }
	}

	public class MakeRepClass : IMakeReport, IMainTenance
	{
		private const string NoEngine = "The MakeReport report engine is not installed on this machine.";

		public bool get_MRCheckReport(int id, string languagePrefix, string login, string password, string sqlType, string database, ref string listing, ref string parameters)
		{
			listing = NoEngine;
			return false;
		}

		public bool get_MRCreateReport(int id, string login, string password, string sqlType, string database, string parameters, ref string listing)
		{
			listing = NoEngine;
			return false;
		}

		public void Logs(sbyte logType, string logCode, string logSql, string log)
		{
		}

		public bool Ping
		{
			get { return true; }
		}
	}
}
