/*
 * Declares a contract whose implementers expose a read-only SyncRoot object.
 */
using System;

namespace TalbeVia.CommonTypes
{
  public interface ISynchronizable
  {
    Object SyncRoot {
        get;
      }
    }
}
