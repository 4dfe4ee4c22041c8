/*
 * Keeps a pool of WCF channels of type T, all made from one shared ChannelFactory opened on the
 * wildcard endpoint configuration. The pool gets a size of 100 and three callbacks from this
 * class: Create makes channels, Validate accepts channels that are Created or Opened, and Destroy
 * closes or aborts the rest. EnsureFactory rebuilds the factory under a lock whenever it is
 * missing or not Opened. Dispose releases the pool before closing the factory.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.Server.DataLayer.Reporting
{
	internal class ChannelPool<T>: IDisposable where T: class, ICommunicationObject
	{
		#region logging

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion


		/// <summary>
		/// A Closed channel is left alone. Opened or Faulted channels get a graceful Close. If
		/// Close throws, or the state is Created, Opening or Closing, the channel is aborted
		/// instead.
		/// </summary>
		private void Destroy(T obj)
		{
			if (obj.State == CommunicationState.Closed)
			{
				return;
			}
			try
			{
				if (obj.State == CommunicationState.Opened || obj.State == CommunicationState.Faulted)
				{
					obj.Close();
					return;
				}
			}
				// ReSharper disable EmptyGeneralCatchClause
			catch (Exception)
			{}
			// ReSharper restore EmptyGeneralCatchClause
			obj.Abort();
		}

		private bool Validate(T obj)
		{
			if (obj.State == CommunicationState.Opened || obj.State == CommunicationState.Created)
			{
				return true;
			}
			return false;
		}

		private T Create()
		{
			EnsureFactory();
			return _factory.CreateChannel();
		}

		/// <summary>
		/// Double-checked: the volatile read skips the lock in the common case, and the check is
		/// repeated under the lock so that only one thread replaces the factory. A factory that is
		/// present but not Opened, such as a faulted one, is closed and then rebuilt.
		/// </summary>
		private void EnsureFactory()
		{
			if (_factory != null && _factory.State == CommunicationState.Opened)
			{
				return;
			}
			lock (_factoryLock)
			{
				if (_factory != null)
				{
					if (_factory.State == CommunicationState.Opened)
					{
						return;
					}
					SafeClose(_factory);
					_factory = null;
				}
				_factory = new ChannelFactory<T>("*");
				_factory.Open();
			}
		}

		private volatile ChannelFactory<T> _factory;
		private readonly object _factoryLock = new object();
		private readonly IObjectPool<T> _pool;

		public ChannelPool()
		{
			_pool = ObjectPool<T>.CreatePool(100, Create, Validate, Destroy);
		}

		public IPoolableObjectHolder<T> Get()
		{
			return _pool.GetDisposable();
		}

		public void Dispose()
		{
			_pool.Dispose();
			// The factory is copied before the field is cleared, so SafeClose acts on the instance
			// that was in use.
			ChannelFactory<T> factory = _factory;
			_factory = null;
			SafeClose(factory);
		}

		/// <summary>
		/// Only an Opened factory is closed. A failure while closing is logged and swallowed, and a
		/// factory in any other state is left as it is.
		/// </summary>
		private static void SafeClose(ChannelFactory<T> factory)
		{
			if (factory == null)
			{
				return;
			}
			if (factory.State == CommunicationState.Opened)
			{
				try
				{
					factory.Close();
					log.Debug("SafeClose. success");
				}
				catch (Exception ex)
				{
					log.Info("SafeClose. Error on close", ex);
				}
			}
		}

		/// <summary>
		/// Works apart from any pool instance: it opens a one-off factory and channel for the
		/// IElbeRenChannel contract, calls Exit, and the using blocks dispose both.
		/// </summary>
		public static void InvokeExit()
		{
			using (var factory = new ChannelFactory<IElbeRenChannel>("*"))
			{
				factory.Open();
				using (var ret = factory.CreateChannel())
				{
					ret.Exit();
				}
			}
		}
	}
}
