using System.IO;
using System.Threading.Tasks;

namespace TalbeVia.DocumentServer.Client.Connection
{
    /// <summary>
    /// Открывает соединения (потоки) с сервером документов, по одному на команду
    /// </summary>
    public interface IStreamFactory
    {
        Task<Stream> CreateStream(int cmdId);
    }
}
