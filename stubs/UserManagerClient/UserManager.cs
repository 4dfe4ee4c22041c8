// Stand-in for UserManagerClient: the namespace GarroTor imports (none of its members is called).
namespace UserManagerClient
{
	/// <summary>
	/// Client of the user manager.
	/// </summary>
	public static class UserManager
	{
	}
}
