/*
 * Security settings for the client; Password can only be read and CurrentUserInfo can only be
 * written.
 */
namespace TalbeVia.Security.Client.Interfaces
{
	public interface ISecurityConfigurationProvider
	{
		bool Enabled { get; set; }
		string Container { get; set; }
		string Prefix { get; set; }
		string Password { get; }
		string SecuritySystemDirectory { get; set; }
		IUserInfo CurrentUserInfo { set; }
	}
}
