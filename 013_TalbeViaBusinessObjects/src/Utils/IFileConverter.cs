/*
 * Converts files: callers can test an extension with IsSuportedFormat, and ConvertFile writes a
 * source file to a destination path and reports a ConvertionState.
 */
using TalbeVia.BusinessObjects.DataLayer;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Utils
{
	public interface IFileConverter
	{
		bool IsSuportedFormat (string extention);
		ConvertionState ConvertFile (string sourceName, string destinationName);
	}
}
