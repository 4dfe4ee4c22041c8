using System;
using System.Threading.Tasks;

namespace FenreMex.Connect
{

    /// <summary>
    /// Interfaces of the public FenreMex Client object.
    /// This object hides all the complexity of the FenreMex communication layer.
    /// Only one operation can be perfomed at a time. All operations are asynchronous.
    /// </summary>
    public interface IFenreMexClient
    {
        /// <summary>
        /// TRUE if connected to a FenreMex instance
        /// </summary>
        bool IsConnected { get; }
        /// <summary>
        /// TRUE if a scan operation is in progress
        /// </summary>
        bool IsScanning { get; }
        /// <summary>
        /// Returns TRUE if disconnected from a FenreMex instance and a reconnect operation will be needed
        /// to begin a new successful operation.
        /// </summary>
        bool IsDisconnected { get; }
        /// <summary>
        /// TRUE if this connections is closed.
        /// </summary>
        bool IsClosed { get; }
        /// <summary>
        /// Connects to a FenreMex instance.
        /// </summary>
        /// <param name="timeout">A reasonable value would be 1 second.</param>
        /// <returns>True if the connection is sucesful.</returns>
        Task<bool> ConnectAsync(TimeSpan timeout);
        /// <summary>
        /// Tells FenreMex instance to scan a file.
        /// </summary>
        /// <param name="defaultFileName">Default file name for the Save As dialog</param>
        /// <returns>Path of the scanned file</returns>
        /// <exception cref="FenreMex.Connect.CannotCompleteException"></exception>
        Task<string> ScanFileAsync(string defaultFileName);
        /// <summary>
        /// Tells FenreMex instance to show its window to the user.
        /// </summary>
        Task ActivateWindowAsync();
        /// <summary>
        /// Tells FenreMex instance to warm up itself so that future operations will be completed faster.
        /// </summary>
        Task WarmUpAsync();
        /// <summary>
        /// Tells FenreMex instance to close.
        /// </summary>
        void Shutdown();
    }

}
