namespace TalbeVia.DocumentServer.Client.Protocol {
	/// <summary>
	/// Maps the server's major and minor version pair to the protocol implementation that speaks
	/// it.
	/// </summary>
	internal interface IProtocolFactory {
		/// <summary>
		/// Returns instance of protocol, which implements specified version
		/// </summary>
		/// <param name="majorVersion">Major version of server</param>
		/// <param name="minorVersion">Minor version of server</param>
		/// <returns>Instance of the protocol</returns>
		IProtocol GetProtocol(int majorVersion, int minorVersion);
	}
}
