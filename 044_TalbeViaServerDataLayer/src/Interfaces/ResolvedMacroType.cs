/*
 * The flags use bits 1, 2, 4 and 8 and can be combined: Text combined with Parameter is 3.
 */
using System;

using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   [Flags]
   public enum ResolvedMacroType
   {
      Text = 1,
      Parameter = 2,
      SqlText = 4,
      Value = 8
   }
}
