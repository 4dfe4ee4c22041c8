/*
 * Turns values into SQL text, typed or untyped, with a separate typed form for constraints.
 */
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   public interface IValueWrapper
   {
      string WrapTyped(object value, DataTypes type);

      string WrapUnTyped(object value);

      string WrapTypedForConstraints(object value, DataTypes type);

      string DoubleQuote { get; }
   }
}
