using System.ServiceModel;
using TalbeVia.Server.DataLayer.Interfaces.x86;

namespace TalbeVia.Server.DataLayer.x86
{
    /// <summary>
    /// Channel to the 32-bit worker: its <see cref="IDorvaDor32"/> contract together with the
    /// channel's own state, Close and Abort.
    /// </summary>
    public interface ITalbeViaService32Channel : IDorvaDor32, IClientChannel
    {
    }
}
