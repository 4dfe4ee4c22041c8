/*
 * Wraps a WCF communication object as a poolable holder and closes it on disposal. Dispose
 * detaches the channel first, so a second call does nothing, and it defers closing when the
 * channel reports a pending async operation.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Client.Core
{
	public sealed class WCFWrapper<T>:IPoolableObjectHolder<T>, IDisposable where T:class, ICommunicationObject
	{
		private T _source;

		public WCFWrapper(T source)
		{
			log.Debug("ctor");
			_source = source;
		}

		public T Object
		{
			get { return _source; }
		}

		public void Dispose()
		{
			log.Debug("Dispose");
			var source = Object;
			if (source == null) return;
			_source = null;
			var busySource = source as IPoolableAsyncObject;
			// When IsBusy reports true, the channel is not closed here; DisposeAsync, handed to
			// IsBusy, is the path that closes it.
			if (busySource != null && busySource.IsBusy(DisposeAsync))
			{
				log.Debug("Dispose. Async operation pending");
				return;
			}

			DisposeInternal(source);
		}

		private void DisposeAsync(object obj)
		{
			DisposeInternal(obj.Cast<T>());
		}

		private void DisposeInternal(T channel)
		{
			try
			{
				WCFHelper.CloseChannel(channel);
			}
			finally
			{
				// The channel's own Dispose still runs in this finally block even if CloseChannel
				// throws.
				var disposable = channel as IDisposable;
				_source = null;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
