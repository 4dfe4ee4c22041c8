/*
 * Tests whether a string is a macro and resolves it, given a target type, an allocator and a
 * wrapper.
 */
using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IMacroProvider
   {
      bool IsMacro(string testString);

      ResolvedMacro ResolveMacro(string macro, bool isEntireString,
         DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper);
   }
}
