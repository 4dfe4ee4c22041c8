/*
 * IConnectionScope lends a DbConnection until it is disposed; ITransactionScope adds Complete on
 * top of that.
 */
using System;
using System.Data.Common;

namespace TalbeVia.Client.Offline.Data
{
    public interface IConnectionScope : IDisposable
    {
        DbConnection Connection { get; }
    }
    public interface ITransactionScope :  IConnectionScope, IDisposable
    {
        void Complete();
    }
}
