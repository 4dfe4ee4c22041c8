/*
 * Keeps a pool of WCF channels to the 32-bit service over one binding and endpoint. The pool
 * builds channels with Create, which opens a shared ChannelFactory on demand, checks them with
 * Validate and discards them with Destroy. Callers borrow a channel through Get and return it by
 * disposing the holder. InvokeExit sends Exit through a separate throwaway factory, independent of
 * any pool.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Internal;

namespace TalbeVia.Server.DataLayer.x86
{
  class ChannelPool : IDisposable
  {
    Binding binding;
    EndpointAddress address;
    volatile ChannelFactory<ITalbeViaService32Channel> factory;
    readonly object factoryLock = new object();    
    TalbeVia.Common.Interfaces.CommonTypes.Utils.IObjectPool<ITalbeViaService32Channel> pool;

    #region Pooling

    /// <summary>
    /// Opened channels are closed gracefully, and already closed ones are left alone. A channel in
    /// any other state, or one whose Close throws, is aborted.
    /// </summary>
    private void Destroy(ITalbeViaService32Channel obj)
    {
      if (obj.State == CommunicationState.Closed)
        return;

      try
      {
        if (obj.State == CommunicationState.Opened)
        {
          obj.Close();
          return;
        }
      }
      catch (Exception)
      { }
      obj.Abort();
    }

    /// <summary>
    /// Channels in other states, such as Faulted or Closed, fail validation. For Created or Opened
    /// ones Ping is sent, and an exception from it propagates instead of returning false.
    /// </summary>
    private bool Validate(ITalbeViaService32Channel obj)
    {
      if (obj.State == CommunicationState.Opened || obj.State == CommunicationState.Created)
      {
        obj.Ping();
        return true;
      }
      else return false;
    }

    private ITalbeViaService32Channel Create()
    {
      EnsureFactory();
      return factory.CreateChannel();
    }

    /// <summary>
    /// Double-checked: the lock-free check covers the usual case, and the second check under
    /// factoryLock stops two threads from both replacing a factory that is missing or no longer
    /// Opened.
    /// </summary>
    private void EnsureFactory()
    {
      if (factory != null && factory.State == CommunicationState.Opened)
        return;

      lock (factoryLock)
      {
        if (factory != null && factory.State == CommunicationState.Opened)
          return;
        factory = new ChannelFactory<ITalbeViaService32Channel>(binding, address);
        factory.Open();
      }
    }

    #endregion

    public ChannelPool(Binding binding, EndpointAddress address)
    {
      this.binding = binding;
      this.address = address;                  
      pool = ObjectPool<ITalbeViaService32Channel>.CreatePool(100, Create, Validate, Destroy);
    }

    public IPoolableObjectHolder<ITalbeViaService32Channel> Get()
    {
      return pool.GetDisposable();
    }

    public void Dispose()
    {
      pool.Dispose();
      if (factory != null)
      {
        // A factory not in the Opened state is dropped without Close.
        if (factory.State == CommunicationState.Opened)
          factory.Close();
        factory = null;
      }
    }

    /// <summary>
    /// Uses its own factory so Exit can be sent without a pool; the channel and the factory are
    /// both disposed afterwards.
    /// </summary>
    public static void InvokeExit(Binding binding, EndpointAddress address)
    {
      using (var newFactory = new ChannelFactory<ITalbeViaService32Channel>(binding, address))
      {
        newFactory.Open();
        using (var tmpC = newFactory.CreateChannel())
          tmpC.Exit();
      }
    }
  }
}
