/*
 * Creates SQL parameters. CreateParameter returns text for a typed, sized value, and InjectArray
 * returns a bool plus SQL for a value-type collection.
 */
using System.Collections.Generic;

using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer
{
   public interface IParameterAllocator
   {
      string CreateParameter(DataTypes parameterType, int size, object value);

      bool InjectArray<T>(DataTypes valueType, 
         ICollection<T> values, out string sql) where T : struct;
   }
}
