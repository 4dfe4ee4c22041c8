/*
 * Adds ReplaceAll over a whole target string, taking the same type, allocator and wrapper that
 * ResolveMacro takes.
 */
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IMacroProviderEx : IMacroProvider
   {
      string ReplaceAll(string target, DataTypes targetType,
         IParameterAllocator allocator, IValueWrapper wrapper);
   }
}
