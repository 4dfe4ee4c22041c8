/*
 * Reads the server list options from load options, giving zero when the options do not implement
 * the internal options interface.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.BusinessObjects.Utils
{
    public static class LoadListExtensions
    {
        public static GetListOptions GetServerOptions(this ILoadOptions options)
        {
            var internalOptions = options as ILoadOptionsInternal;
            if (internalOptions != null)
            {
                return internalOptions.ServerListOptions;
            }
            return 0;
        }
    }
}
