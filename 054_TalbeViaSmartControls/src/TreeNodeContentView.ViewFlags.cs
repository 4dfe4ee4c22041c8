namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Members of the view that only its document and instruction command parts use.
	/// </summary>
	public sealed partial class TreeNodeContentView
	{
		/// <summary>
		/// Values of the ViewFlag column of a list row: 0 while the current user has not viewed the object
		/// (BusinessObject.IsUserAViewer writes 0 for not viewed, 1 for viewed).
		/// </summary>
		private enum ViewFlags
		{
			Unread = 0
		}
	}
}
