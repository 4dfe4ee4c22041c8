/*
 * Holds data read and written by type T, plus a dictionary of named variables.
 */
using System.Collections.Generic;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface IRequestContext
   {
      T GetData<T>();
      void SetData<T>(T data);
      IDictionary<string, object> Variables { get; }
   }
}
