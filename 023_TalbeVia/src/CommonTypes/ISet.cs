/*
 * Declares a collection contract that adds a Contains membership test to ICollection.
 */
using System;
using System.Collections;

namespace TalbeVia.CommonTypes
{
  public interface ISet : ICollection
  {
    Boolean Contains(Object element);
  }
}
