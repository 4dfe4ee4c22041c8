/*
 * Declares a disposable scope that exposes an ADO.NET connection and creates commands for it.
 */
using System;
using System.Data;

namespace TalbeVia.Server.DataLayer.PrivateInterfaces
{
    public interface IDatabaseConnectionScope : IDisposable
    {
        IDbConnection Connection { get; }
        IDbCommand CreateCommand();
    }
}
