/*
 * Holds only string constants used by the repository code: separators, a reference-attribute
 * postfix, module, group and key names, and the XML file extension.
 */
namespace TalbeVia.Server.Repository
{
	public class MiscRepositoryConstants
	{
		public const string splitForParents = "%";
		public const string splitForOptionalParents = ",";

		public const string RefAttrPostfix = "$DBID";
		public const string MainModuleName = "MAIN";

		public const string Module = "Module";
		public const string Groups = "Groups";

		public const string XmlExtension = ".xml";

		public const string RepositoryDebugModeKey = "RepositoryDebugMode";

		public const string NoneGroup = "None";
	}
}
