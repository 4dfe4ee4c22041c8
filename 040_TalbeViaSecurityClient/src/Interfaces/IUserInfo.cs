/*
 * Identifies a user by a string security ID and by a numeric ID.
 */
namespace TalbeVia.Security.Client.Interfaces
{
	public interface IUserInfo
	{
		string SecurityID { get; }
		string Name { get; }
		long ID { get; }
	}
}
