/*
 * Declares CommandProperties builders per command kind; only the default one accepts nullable IDs.
 */
namespace TalbeVia.DocumentServer.Client.Utils {
	public interface ICommandPropertiesFactory {
		CommandProperties CreateDefaultProperties(int? docId, int? versionId, int? userId, int? clsId);
		/// <summary>
		/// Only put also takes a file type ID.
		/// </summary>
		CommandProperties CreatePutProperties(int docId, int versionId, int userId, int clsId, int fileTypeId);
		CommandProperties CreateGetProperties(int docId, int versionId, int userId, int clsId);
		/// <summary>
		/// Query takes a text and item limit instead of document and version IDs.
		/// </summary>
		CommandProperties CreateQueryProperties(string query, int userId, int maxItems, int clsId);
		CommandProperties CreateDeleteProperties(int docId, int versionId, int userId, int clsId);
	}
}
