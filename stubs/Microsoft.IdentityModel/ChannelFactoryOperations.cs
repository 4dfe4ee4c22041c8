// Stand-in for Microsoft.IdentityModel.Protocols.WSTrust.ChannelFactoryOperations: issued-token channels through the framework's WIF support in ChannelFactory.
using System.IdentityModel.Tokens;
using System.ServiceModel;

namespace Microsoft.IdentityModel.Protocols.WSTrust
{
	/// <summary>
	/// Channels that present a token issued by a token service.
	/// </summary>
	public static class ChannelFactoryOperations
	{
		/// <summary>
		/// Lets the factory's credentials take the identity configuration, so its channels can carry
		/// an issued token.
		/// </summary>
		public static void ConfigureChannelFactory<T>(ChannelFactory<T> channelFactory)
		{
			channelFactory.Credentials.UseIdentityConfiguration = true;
		}

		/// <summary>
		/// A channel whose calls are secured with the given issued token.
		/// </summary>
		public static T CreateChannelWithIssuedToken<T>(ChannelFactory<T> channelFactory, SecurityToken issuedToken)
		{
			return channelFactory.CreateChannelWithIssuedToken(issuedToken);
		}
	}
}
