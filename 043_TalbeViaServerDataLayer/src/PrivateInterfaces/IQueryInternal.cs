/*
 * Extends IQuery with a settable ADO.NET command and a flag named OnlyBuildCommand.
 */
using System.Data;

namespace TalbeVia.Server.DataLayer.PrivateInterfaces
{
    interface IQueryInternal : IQuery
    {
        bool OnlyBuildCommand { get; set; }
        IDbCommand Command { get; set; }
    }
}
