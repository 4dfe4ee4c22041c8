// Stand-in for Microsoft.Office.Interop.Outlook: the Outlook application and its mail item; starting Outlook fails because it is not installed.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlItemType
	{
		olMailItem = 0
	}

	/// <summary>
	/// Outlook itself. "new Application()" starts Outlook; here Outlook is not installed, so it
	/// fails with the COM error "class not registered".
	/// </summary>
	[ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		object CreateItem(OlItemType itemType);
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

	[ComImport, Guid("00063034-0000-0000-C000-000000000046")]
	public interface MailItem
	{
		string To { get; set; }

		string Subject { get; set; }

		string Body { get; set; }

		Attachments Attachments { get; }

		void Display(object modal);
	}

	[ComImport, Guid("0006303C-0000-0000-C000-000000000046")]
	public interface Attachments
	{
		object Add(object source);
	}
}
