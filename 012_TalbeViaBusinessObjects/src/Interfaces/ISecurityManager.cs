/*
 * Declares two plain contracts. IServerData carries the server and application server addresses
 * together with a token, a password hash and a password. IServiceState reports, read-only, whether
 * the online server, offline server, local storage and authorization are available.
 */
using System.Windows.Forms;

using TalbeVia.Client.Core.Utils;
using TalbeVia.BusinessObjects.Database;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Processes;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;


namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Server data transmitting object
	/// </summary>
	public interface IServerData
	{
		string Address { get; set; }
        string AppServerAdress { get; set; }
		/// <summary>
		/// Token and PasswordHash are raw byte arrays while Password is a string. All three have
		/// public setters, so any holder of the interface can replace them.
		/// </summary>
		byte[] Token { get; set; }
		byte[] PasswordHash { get; set; }
		string Password { get; set; }
	}

    /// <summary>
    /// Определяет доступность разных компонент системы
    /// </summary>
    public interface IServiceState
    {
        bool IsOnlineServerAvailable { get; }
        bool IsOfflineServerAvailable { get; }
        bool IsLocalStorageAvailable { get; }
        bool IsAuthorizationAvailable { get; }
    }
}
