/*
 * Maps a security result code to a readable message.
 */
namespace TalbeVia.Security.Client.Interfaces
{
	public interface IResourceProvider
	{
		string GetMessage(SecurityResult errorCode);
	}
}
