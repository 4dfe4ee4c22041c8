using System;
using System.ServiceModel;
using System.Threading.Tasks;
using TalbeVia.Common.Interfaces.Faults;

namespace FenreMex.Connect.WCF
{
    /// <summary>
    /// WCF Contract FenreMex server.
    /// </summary>
    [ServiceContract(Namespace = Constants.Contract.Namespace, Name = Constants.Contract.Name, ConfigurationName = Constants.Contract.ConfigurationName)]
    public interface IFenreMexContract
    {
        /// <summary>
        /// Returns current operating system process id.
        /// </summary>
        [OperationContract]
        int GetProcessId();

        /// <summary>
        /// Returns the version of the server
        /// </summary>
        [OperationContract]
        string GetVersion();

        /// <summary>
        /// Synchronously ping the server
        /// </summary>
        [OperationContract]
        void Ping();

        /// <summary>
        /// Activates the server window
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginActivateWindow(AsyncCallback callback, object state);
        /// <summary>
        /// Async pattern pair: WCF matches this End method to BeginActivateWindow by name, so it
        /// carries no OperationContract of its own and must keep the matching name and IAsyncResult
        /// parameter.
        /// </summary>
        bool EndActivateWindow(IAsyncResult ar);

        /// <summary>
        /// Shows the user window and begins a new Scan File operation.
        /// </summary>
        /// <param name="defaultFileName">What the content of the save file dialog will be.</param>
        [OperationContract(AsyncPattern = true), FaultContract(typeof(OperationDeniedFault))]
        IAsyncResult BeginScanFile(string defaultFileName, AsyncCallback callback, object state);
        /// <summary>
        /// Returns the result of the BeginScanFile call that produced the given IAsyncResult.
        /// </summary>
        ScanResult EndScanFile(IAsyncResult ar);

        /// <summary>
        /// Check if a pending scan operation is completed.
        /// This function must be called before a new BeginScanFile operation can be invoked
        /// after a TimeoutException.
        /// </summary>
        [OperationContract(AsyncPattern = true), FaultContract(typeof(OperationDeniedFault))]
        IAsyncResult BeginCheckScan(AsyncCallback callback, object state);
        /// <summary>
        /// Callers that got a TimeoutException from EndScanFile must complete this call first; only
        /// then is a new BeginScanFile accepted.
        /// </summary>
        ScanResult EndCheckScan(IAsyncResult ar);

        /// <summary>
        /// Loads resources and lazy objects
        /// </summary>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginWarmUp(AsyncCallback callback, object state);
        /// <summary>
        /// Ends the call started by BeginWarmUp.
        /// </summary>
        bool EndWarmUp(IAsyncResult ar);

        /// <summary>
        /// Shuts down the server.
        /// </summary>
        [OperationContract]
        void Shutdown();

    }

    internal interface IFenreMexProxy : ICommunicationObject, IDisposable
    {
        /// <summary>
        /// Operating system process id of the connected server, as reported by GetProcessId.
        /// </summary>
        int ProcessId { get; }
        /// <summary>
        /// The returned task completes with the ScanResult taken from the contract's EndScanFile.
        /// </summary>
        Task<ScanResult> ScanFile(string defaultPath);
        Task<ScanResult> CheckScan();
        void Ping();
        Task ActivateWindow();
        Task WarmUp();
        void Shutdown();
        void Cancel();
    }
}
