/*
 * Outcome states of a file conversion, starting at Unprocessed, with a separate value for
 * unsupported formats.
 */
namespace TalbeVia.BusinessObjects.Utils
{
	public enum ConvertionState
	{
		Unprocessed = 0,
		SuccesfullProcessed = 1,
		ErrorProcessed = 2,
		UnsuportedFormat = 3
	}
}
