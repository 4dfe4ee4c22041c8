/*
 * Registers resource assemblies under a group name and reads strings and images by group and
 * resource name, with image size given as a Size or as one int.
 */
using System.Drawing;

namespace TalbeVia.Common.Client.Plugins
{
	public interface IResourceManager
	{
		bool AddResourceAssembly(string groupName, string resourceAssemblyName, string resourceFileName);
		string GetString(string groupName, string resourceName);
		Image GetImage(string groupName, string resourceName, Size imageSize);
		Image GetImage(string groupName, string resourceName, int imageSize);
	}
}
