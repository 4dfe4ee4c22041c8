/*
 * Document attribute names as mixed-case string constants, unlike the upper-case entity names in
 * ConstEntityNames.
 */
namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Имена атрибутов документа.
	/// </summary>
	public static class DocumentAttributeNames
	{
		public const string AccessID = "AccessID";
		/// <summary>
		/// Same text as ConstAttributeNames.JournalID.
		/// </summary>
		public const string JournalID = "JournalID";
		public const string Name = "Name";
		public const string Number = "Number";
		public const string RegistrationDate = "RegistrationDate";
		public const string RegistrationNumber = "RegistrationNumber";
		public const string VersionCount = "VersionCount";
	}
}
