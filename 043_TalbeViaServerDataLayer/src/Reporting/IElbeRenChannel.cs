using System.ServiceModel;
using TalbeVia.Reporting.Common;

namespace TalbeVia.Server.DataLayer.Reporting
{
    /// <summary>
    /// Channel to the reporting server: the <see cref="IElbeRen"/> contract and the channel itself.
    /// </summary>
    public interface IElbeRenChannel : IElbeRen, IClientChannel
    {
    }

    /// <summary>
    /// Channel to the reporting server's initialisation contract <see cref="IElbeRenInit"/>.
    /// </summary>
    public interface IElbeRenInitChannel : IElbeRenInit, IClientChannel
    {
    }
}
