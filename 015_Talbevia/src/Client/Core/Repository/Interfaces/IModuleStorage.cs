/*
 * Lists stored module names and opens a read or write stream per module name.
 */
using System.Collections.Generic;
using System.IO;

namespace TalbeVia.Client.Core.Repository.Interfaces
{
	public interface IModuleStorage
	{
		IList<string> GetModules();
		Stream OpenForRead(string moduleName);
		Stream OpenForWrite(string moduleName);
	}
}
