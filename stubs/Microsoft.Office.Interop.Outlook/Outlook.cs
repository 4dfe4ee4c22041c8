// Stand-in for Microsoft.Office.Interop.Outlook: the Outlook application; starting Outlook fails because it is not installed.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// Outlook itself. "new Application()" starts Outlook; here Outlook is not installed, so it
	/// fails with the COM error "class not registered".
	/// </summary>
	[ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
	public interface Application
	{
	}

	/// <summary>
	/// The Outlook application class; Outlook is not installed, so it cannot be created.
	/// </summary>
	public class ApplicationClass
	{
		public ApplicationClass()
		{
			throw new COMException("Microsoft Outlook is not installed.", unchecked((int)0x80040154));
		}
	}
}
