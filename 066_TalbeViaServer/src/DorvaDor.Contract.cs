using TalbeVia.CommonTypes;

namespace TalbeVia.Server
{
	/// <summary>
	/// The service contract of the application server; its operations are in the other parts of
	/// DorvaDor.
	/// </summary>
	public partial class DorvaDor : IDorvaDor
	{
	}
}
