/*
 * Declares the WCF service contract that other subsystems call on this data layer: a ping, a
 * version query, Init and Exit, license checks, report parameter and report creation calls, object
 * and document export and import, and digital signature checks. Every operation declares AnyError
 * as a fault it may return, and all of them except Exit also declare ShutdownRequest. Each report
 * call carries its own login, password, SQL type and database name.
 */
using System;
using System.ServiceModel;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
	[ServiceContract]
	public interface IDorvaDor32
	{
		[OperationContract]
		[FaultContract(typeof(AnyError))]
		[FaultContract(typeof(ShutdownRequest))]
		void Ping();

		#region require by other subsystems
		[OperationContract]
		[FaultContract(typeof(ShutdownRequest))]
		[FaultContract(typeof(AnyError))]
		System.Version GetSubsystemVersion();

	    [FaultContract(typeof (ShutdownRequest))]
        [OperationContract]
	    [FaultContract(typeof (AnyError))]
        void Init(InitInfo info);

		/// <summary>
		/// Exit is the only operation that declares just AnyError, so callers cannot receive a
		/// ShutdownRequest fault from it.
		/// </summary>
		[FaultContract(typeof(AnyError))]
		[OperationContract]
		void Exit();

		/// <summary>
		/// The license members are read-only properties, with the operation and fault attributes on
		/// the get accessor; the nullable type lets the date be absent.
		/// </summary>
		DateTime? LicenseDate
		{
			[FaultContract(typeof(AnyError))]
			[FaultContract(typeof(ShutdownRequest))]
			[OperationContract]
			get;
		}

		bool IsLicencedUsersLimitExceeded
		{
			[OperationContract]
			[FaultContract(typeof(AnyError))]
			[FaultContract(typeof(ShutdownRequest))]
			get;
		}

		bool IsServerLicenceValid
		{
			[FaultContract(typeof(ShutdownRequest))]
			[FaultContract(typeof(AnyError))]
			[OperationContract]
			get;
		}

		/// <summary>
		/// Получить параметры отчёта
		/// обращение к серверу БД
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(AnyError))]
		[FaultContract(typeof(ShutdownRequest))]
		string GetReportParameters(int id, string languagePrefix, string login, string password, string sqlType, string database);


		/// <summary>
		/// Проверить параметры отчёта
		/// обращение к серверу БД
		/// </summary>
		[FaultContract(typeof(ShutdownRequest))]
		[FaultContract(typeof(AnyError))]
		[OperationContract]
		string CheckReportParameters(int id, string login, string password, string sqlType, string database, string parametersXml);

		/// <summary>
		/// Takes the same login, connection and parametersXml arguments as CheckReportParameters
		/// and returns the report as a string.
		/// </summary>
		[FaultContract(typeof(ShutdownRequest))]
		[OperationContract]
		[FaultContract(typeof(AnyError))]
		string CreateReport(int id, string login, string password, string sqlType, string database, string parametersXml);

	    /// <summary>
	    /// Besides the returned string, a description comes back through an out parameter;
	    /// ExportDocument below also returns field names this way.
	    /// </summary>
	    [FaultContract(typeof(ShutdownRequest))]
        [FaultContract(typeof(AnyError))]
        [OperationContract]
        string ExportObject(int exportOption, int objectID, out string description);

	    [FaultContract(typeof(ShutdownRequest))]
        [FaultContract(typeof(AnyError))]
        [OperationContract]
        string ExportManuals(int exportOption, string objectTypeID);

	    /// <summary>
	    /// Takes several object IDs packed into one string, unlike ExportObject, which takes a
	    /// single int ID.
	    /// </summary>
	    [FaultContract(typeof(ShutdownRequest))]
        [FaultContract(typeof(AnyError))]
        [OperationContract]
        string ExportObjects(int exportOption, string vocabularyObjectIDs);

	    [FaultContract(typeof(ShutdownRequest))]
        [FaultContract(typeof(AnyError))]
        [OperationContract]
        string ExportDocument(int exportOption, int docID, out string description, out string fieldNames);

	    [FaultContract(typeof(ShutdownRequest))]
        [FaultContract(typeof(AnyError))]
        [OperationContract]
        int ImportDocument(string xml, int journalId, CommonTypes.ImportDocumentOptions options);

		/// <summary>
		/// The signature operations exchange raw byte arrays, while VerifyFileSign names the file
		/// by path instead of sending its bytes.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(AnyError))]
		[FaultContract(typeof(ShutdownRequest))]
		SignInfo GetSignInfo(byte[] signature);

        [OperationContract]
        [FaultContract(typeof(AnyError))]
		[FaultContract(typeof(ShutdownRequest))]
		int VerifyFileSign(string filePath, byte[] signature);

		[FaultContract(typeof(ShutdownRequest))]
		[FaultContract(typeof(AnyError))]
		[OperationContract]
		byte[] CertifySignature(byte[] clientSignature);

		#endregion
	}
}
