using System;
using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.CommonTypes.Utils
{
	/// <summary>
	/// Пределы сторожа памяти: размеры кучи в байтах, период проверки и наибольший промежуток
	/// между принудительными сборками мусора
	/// </summary>
	public class MemoryGuardParams
	{
		public MemoryGuardParams(int minHeapSize, int maxHeapSize, int minAllowedHeapSizeDelta, TimeSpan checkPeriod, TimeSpan maxTimeout)
		{
			MinHeapSize = minHeapSize;
			MaxHeapSize = maxHeapSize;
			MinAllowedHeapSizeDelta = minAllowedHeapSizeDelta;
			CheckPeriod = checkPeriod;
			MaxTimeout = maxTimeout;
		}

		public int MinHeapSize { get; private set; }

		public int MaxHeapSize { get; private set; }

		public int MinAllowedHeapSizeDelta { get; private set; }

		public TimeSpan CheckPeriod { get; private set; }

		public TimeSpan MaxTimeout { get; private set; }
	}

	/// <summary>
	/// Сторож памяти: каждые CheckPeriod смотрит размер управляемой кучи и запускает сборку мусора,
	/// если куча больше MaxHeapSize, или больше MinHeapSize и с прошлой сборки выросла больше чем на
	/// MinAllowedHeapSizeDelta либо не собиралась дольше MaxTimeout. Dispose останавливает проверки.
	/// </summary>
	public class MemoryGuard : IDisposable
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly MemoryGuardParams _params;
		private readonly IPeriodicTimerTask _task;
		private long _lastHeapSize;
		private DateTime _lastCollect = DateTime.UtcNow;

		public MemoryGuard(MemoryGuardParams parameters)
		{
			_params = parameters;
			_task = TimerUtils.StartPeriodicTask(parameters.CheckPeriod, Check);
		}

		private void Check()
		{
			long heapSize = GC.GetTotalMemory(false);
			bool collect = heapSize > _params.MaxHeapSize
				|| (heapSize > _params.MinHeapSize
					&& (heapSize - _lastHeapSize > _params.MinAllowedHeapSizeDelta || DateTime.UtcNow - _lastCollect > _params.MaxTimeout));
			if (!collect)
				return;

			GC.Collect();
			GC.WaitForPendingFinalizers();
			_lastHeapSize = GC.GetTotalMemory(false);
			_lastCollect = DateTime.UtcNow;
			Log.InfoFormat("MemoryGuard: сборка мусора, куча {0} -> {1} байт", heapSize, _lastHeapSize);
		}

		public void Dispose()
		{
			_task.Dispose();
		}
	}
}
