/*
 * Collects IDisposable objects through Put and is itself disposable.
 */
using System;

namespace TalbeVia.GuiBase.Providers
{
  public interface IDisposableStorage : IDisposable
  {
    void Put(IDisposable disposable);
  }
}
