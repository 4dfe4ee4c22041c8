using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace TalbeVia.DocumentServer.Client
{
    /// <summary>
    /// Клиент сервера документов: получение, удаление, сохранение и поиск версий файлов
    /// </summary>
    public interface IDocumentServerProvider
    {
        Task GetAsync(int docId, int versionId, int userId, Stream output);
        Task DeleteAsync(int docId, int versionId, int userId);
        Task PutAsync(int docId, int versionId, int userId, int fileTypeId, Stream input);
        Task<IEnumerable<DocumentFileVersion>> QueryAsync(string query, int userId, int maxItems);
    }
}
