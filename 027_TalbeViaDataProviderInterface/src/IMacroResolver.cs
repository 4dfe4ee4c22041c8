/*
 * A macro resolver that rewrites macros in place in a StringBuilder; DataProviderExtensions adds a
 * string overload.
 */
using System.Text;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.DataProvider.Interface
{
    public interface IMacroResolver : IMacroProviderEx
    {
        void ReplaceAll(StringBuilder target, IValueWrapper wrapper);
    }
}
