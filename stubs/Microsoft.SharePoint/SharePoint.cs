// Stand-in for Microsoft.SharePoint: no SharePoint farm runs here, so no site can be opened.
using System;
using System.IO;

namespace Microsoft.SharePoint
{
	/// <summary>
	/// The identity a site is opened with.
	/// </summary>
	public class SPUserToken
	{
	}

	/// <summary>
	/// A site collection of the local farm.
	/// </summary>
	public class SPSite : IDisposable
	{
		public SPSite(string requestUrl, SPUserToken userToken)
		{
			if (requestUrl == null)
				throw new ArgumentNullException("requestUrl");
			// Uri's own check raises UriFormatException for a malformed address.
			var uri = new Uri(requestUrl);
			throw new FileNotFoundException(string.Format("The Web application at {0} could not be found: no SharePoint farm runs on this machine.", uri));
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Runs code with the rights of the application pool account.
	/// </summary>
	public static class SPSecurity
	{
		public delegate void CodeToRunElevated();

		public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
		{
			secureCode();
		}
	}
}
