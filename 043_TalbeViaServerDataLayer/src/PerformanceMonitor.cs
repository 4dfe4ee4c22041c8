/*
 * Publishes server activity through Windows performance counters. The static Install and Uninstall
 * methods create or delete two categories: one holds single-instance, server-wide counters, and
 * the other holds a per-method set where each method is an instance. Each monitor object opens
 * writable handles to those counters, and its event methods bump the handles as requests,
 * sessions, cache lookups, row sends, temp files and CPU waits occur. Every handle hides behind a
 * small counter interface, so a counter that cannot be opened becomes a no-op and events to it are
 * dropped after one logged warning. Dispose resets the values when reset is on, then swaps every
 * handle for a no-op.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Server.DataLayer.Interfaces;
using log4net;

namespace TalbeVia.Server.DataLayer
{
	public class PerformanceMonitor : IPerformanceMonitor, IDisposable, IStreamingMonitor
	{
		private static readonly ILog log = LogManager.GetLogger( MethodInfo.GetCurrentMethod().DeclaringType );

		/// <summary>
		/// Server-wide counters live in a single-instance category. Per-method counters live in a
		/// multi-instance category, where the counter name chosen in GetMethodLogger becomes the
		/// instance name.
		/// </summary>
		public const string CATEGORY_NAME = "TalbeVia Server";
		public const string CATEGORY_METHODS_NAME = "TalbeVia Methods";

		public const string REQUEST_RATE_NAME = "Server requests/sec";
		public const string ERROR_RATE_NAME = "Server errors/sec";
		/// <summary>
		/// Each average timer has a base counter with the matching name. The reported value is the
		/// timer's tick delta divided by the base's count delta.
		/// </summary>
		public const string REQUEST_TIME_NAME = "Avg. sec/server request";
		public const string REQUEST_TIME_BASE = "Avg. sec/server request base";

		public const string SESSION_RATE_NAME = "Open sessions per/sec";
		public const string SESSION_NAME = "Open sessions";

		/// <summary>
		/// The hit counter is the numerator and the base is the denominator, so the ratio shows as
		/// a percentage.
		/// </summary>
		public const string CACHE_HIT_NAME = "Data cache hits %";
		public const string CACHE_HIT_BASE = "Data cache hits % base";

		public const string TEMP_FILE_ACCESS = "Temp. file creation/sec";

		public const string ROWS_WRITTEN = "Data rows/sec";

		public const string DATA_REQUEST_RATE_NAME = "Data requests/sec";
		public const string DATA_REQUEST_TIME_NAME = "Avg. sec/data request";
		public const string DATA_REQUEST_TIME_BASE = "Avg. sec/data request base";
		public const string DATA_ERROR_RATE_NAME = "Data layer errors/sec";

		public const string EXT_REQUEST_RATE_NAME = "32-bit subsystem requests/sec";
		public const string EXT_REQUEST_TIME_NAME = "Avg. sec/32-bit subsystem request";
		public const string EXT_REQUEST_TIME_BASE = "Avg. sec/32-bit subsystem request base";
		public const string EXT_ERROR_RATE_NAME = "32-subsystem errors/sec";

		public const string WAIT_REQUEST_RATE_NAME = "Server requests waits/sec";
		public const string WAIT_REQUEST_TIME_NAME = "Avg. sec/request wait";
		public const string WAIT_REQUEST_TIME_BASE = "Avg. sec/request wait base";
		public const string HIGH_CPU_DETECTED_NAME = "High CPU events";

		public const string METHOD_REQUEST_RATE_NAME = "Requests/sec";
		public const string METHOD_REQUEST_TIME_NAME = "Avg. sec/request";
		public const string METHOD_REQUEST_TIME_BASE = "Avg. sec/request base";
		public const string METHOD_ERROR_RATE_NAME = "Errors/sec";

		/// <summary>
		/// Lazy calls the parameterless constructor, so the shared instance always resets values on
		/// start. ExecutionAndPublication makes concurrent first readers share a single constructed
		/// monitor.
		/// </summary>
		private static Lazy < PerformanceMonitor > _instance = new Lazy < PerformanceMonitor >( LazyThreadSafetyMode.ExecutionAndPublication );
		/// <summary>
		/// When false, ResetValues does nothing, so counters keep whatever raw values they already
		/// hold, both at Init and at Dispose.
		/// </summary>
		private bool _reset;

		/// <summary>
		/// Every handle starts as a no-op counter, so Init's Interlocked.Exchange always gets back
		/// a non-null object it can dispose. Events raised before Init are ignored rather than
		/// failing.
		/// </summary>
		private ICounter _errorRateCounter = new FakeCounter();
		private ICounter _requestRateCounter = new FakeCounter();
		private ICounter _requestTimeBaseCounter = new FakeCounter();
		private ICounter _requestTimeCounter = new FakeCounter();
		private ICounter _sessionRateCounter = new FakeCounter();
		private ICounter _sessionsCounter = new FakeCounter();
		private ICounter _cacheBaseCounter = new FakeCounter();
		private ICounter _cacheHitCounter = new FakeCounter();
		private ICounter _tempFileCounter = new FakeCounter();
		private ICounter _rowsCounter = new FakeCounter();
		private ICounter _extErrorRateCounter = new FakeCounter();
		private ICounter _extRequestRateCounter = new FakeCounter();
		private ICounter _extRequestTimeBaseCounter = new FakeCounter();
		private ICounter _extRequestTimeCounter = new FakeCounter();
		private ICounter _dataRequestRateCounter = new FakeCounter();
		private ICounter _dataRequestTimeBaseCounter = new FakeCounter();
		private ICounter _dataRequestTimeCounter = new FakeCounter();
		private ICounter _dataErrorRateCounter = new FakeCounter();
		private ICounter _waitRequestRateCounter = new FakeCounter();
		private ICounter _waitRequestTimeBaseCounter = new FakeCounter();
		private ICounter _waitRequestTimeCounter = new FakeCounter();
		private ICounter _highCPUCounter = new FakeCounter();
		/// <summary>
		/// Keys are matched ignoring case, so "Load" and "load" share one set of method counters.
		/// </summary>
		private readonly Dictionary < string, MethodCounters > _methods = new Dictionary < string, MethodCounters >( StringComparer.OrdinalIgnoreCase );

		public PerformanceMonitor()
			: this( true )
		{
		}

		public PerformanceMonitor( bool reset )
		{
			_reset = reset;
			Init();
		}

		public static IPerformanceMonitor Instance { get { return _instance.Value; } }

		/// <summary>
		/// Running Install again deletes and recreates both categories, so existing counter values
		/// are lost. The categories must exist before Init, or every handle falls back to a no-op.
		/// </summary>
		public static void Install()
		{
			CreateServerCounters();
			CreateMethodsCounters();
		}

		private static void CreateServerCounters()
		{
			// Creating a category fails when one with that name already exists, so the old one is
			// deleted first. This also drops counters that the new definition no longer lists.
			if( PerformanceCounterCategory.Exists( CATEGORY_NAME ) )
			{
				log.InfoFormat( "Category {0} exists. Deleting", CATEGORY_NAME );
				PerformanceCounterCategory.Delete( CATEGORY_NAME );
			}

			var counters = new CounterCreationDataCollection();
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = REQUEST_RATE_NAME,
				CounterHelp = "Number of server requests per seconds"
			} );
			// An AverageTimer32 must be followed directly in the collection by its AverageBase,
			// because the base is read from the next counter. For example, requests of 0.2 s and
			// 0.4 s add 0.6 s of ticks and 2 to the base, which shows as 0.3 s.
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageTimer32,
				CounterName = REQUEST_TIME_NAME,
				CounterHelp = "Average request execution time in seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageBase,
				CounterName = REQUEST_TIME_BASE
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = ERROR_RATE_NAME,
				CounterHelp = "Number of requests errors per seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = DATA_REQUEST_RATE_NAME,
				CounterHelp = "Number of data layer requests per seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageTimer32,
				CounterName = DATA_REQUEST_TIME_NAME,
				CounterHelp = "Average data layer request execution time"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageBase,
				CounterName = DATA_REQUEST_TIME_BASE
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = DATA_ERROR_RATE_NAME,
				CounterHelp = "Number of failed data manager calls per seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.NumberOfItems32,
				CounterName = SESSION_NAME,
				CounterHelp = "Number of open sessions"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = SESSION_RATE_NAME,
				CounterHelp = "Number of open session requests per second"
			} );
			// This is the only 64-bit rate in the category, matching the long count that SendRows
			// adds at once.
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond64,
				CounterName = ROWS_WRITTEN,
				CounterHelp = "Number of data rows processed by server per seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = TEMP_FILE_ACCESS,
				CounterHelp = "Number of temporary file creation per second"
			} );
			// The SampleFraction must be followed directly by its SampleBase. For example, 4
			// lookups with 3 hits add 3 to the fraction and 4 to the base, which shows as 75%.
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.SampleFraction,
				CounterName = CACHE_HIT_NAME,
				CounterHelp = CACHE_HIT_NAME
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.SampleBase,
				CounterName = CACHE_HIT_BASE
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = EXT_REQUEST_RATE_NAME,
				CounterHelp = "Number requests to 32-subsystem per seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = EXT_ERROR_RATE_NAME,
				CounterHelp = "Number of 32-subsystem errors per seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageTimer32,
				CounterName = EXT_REQUEST_TIME_NAME,
				CounterHelp = "Average 32-subsystem request execution time"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageBase,
				CounterName = EXT_REQUEST_TIME_BASE
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = WAIT_REQUEST_RATE_NAME,
				CounterHelp = "Number of server requests delayed due to high CPU condition per second"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageTimer32,
				CounterName = WAIT_REQUEST_TIME_NAME,
				CounterHelp = "Average server request wait time before execution due to high CPU condition"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageBase,
				CounterName = WAIT_REQUEST_TIME_BASE
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.NumberOfItems32,
				CounterName = HIGH_CPU_DETECTED_NAME,
				CounterHelp = "Number of high CPU condition detected from the server start"
			} );
			// Single-instance counters are later opened without an instance name in CreateCounter.
			PerformanceCounterCategory.Create( CATEGORY_NAME, "TalbeVia Server performance counters", PerformanceCounterCategoryType.SingleInstance, counters );
			log.InfoFormat( "Category {0} created.", CATEGORY_NAME );
		}

		private static void CreateMethodsCounters()
		{
			if( PerformanceCounterCategory.Exists( CATEGORY_METHODS_NAME ) )
			{
				log.InfoFormat( "Category {0} exists. Deleting", CATEGORY_METHODS_NAME );
				PerformanceCounterCategory.Delete( CATEGORY_METHODS_NAME );
			}

			var counters = new CounterCreationDataCollection();
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = METHOD_REQUEST_RATE_NAME,
				CounterHelp = "Number of requests per second"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageTimer32,
				CounterName = METHOD_REQUEST_TIME_NAME,
				CounterHelp = "Average request execution time in seconds"
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.AverageBase,
				CounterName = METHOD_REQUEST_TIME_BASE
			} );
			counters.Add( new CounterCreationData
			{
				CounterType = PerformanceCounterType.RateOfCountsPerSecond32,
				CounterName = METHOD_ERROR_RATE_NAME,
				CounterHelp = "Number of requests errors per seconds"
			} );
			// Multi-instance lets each method write its own instance of these four counters under
			// the name given in CreateMethodCounter.
			PerformanceCounterCategory.Create( CATEGORY_METHODS_NAME, "TalbeVia Server performance counters", PerformanceCounterCategoryType.MultiInstance, counters );
			log.InfoFormat( "Category {0} created.", CATEGORY_METHODS_NAME );
		}

		public static void Uninstall()
		{
			RemoveCategory( CATEGORY_NAME );
			RemoveCategory( CATEGORY_METHODS_NAME );
		}

		/// <summary>
		/// A missing category is logged and skipped, so Uninstall can run repeatedly or before
		/// Install without throwing.
		/// </summary>
		private static void RemoveCategory( string categoryName )
		{
			if( PerformanceCounterCategory.Exists( categoryName ) )
			{
				PerformanceCounterCategory.Delete( categoryName );
				log.InfoFormat( "Category {0} removed", categoryName );
			}
			else
				log.InfoFormat( "Category {0} doesn't exist. Uninstallation skipped", categoryName );
		}

		/// <summary>
		/// Each line opens a counter, swaps it into its field and disposes the handle it replaced.
		/// Calling Init again therefore reopens every counter and releases the earlier real
		/// handles. A counter that fails to open stays a no-op.
		/// </summary>
		public void Init()
		{
			Interlocked.Exchange( ref _requestTimeBaseCounter, CreateCounter( REQUEST_TIME_BASE ) ).Dispose();
			Interlocked.Exchange( ref _requestTimeCounter, CreateCounter( REQUEST_TIME_NAME ) ).Dispose();
			Interlocked.Exchange( ref _requestRateCounter, CreateCounter( REQUEST_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _errorRateCounter, CreateCounter( ERROR_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _sessionRateCounter, CreateCounter( SESSION_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _cacheBaseCounter, CreateCounter( CACHE_HIT_BASE ) ).Dispose();
			Interlocked.Exchange( ref _cacheHitCounter, CreateCounter( CACHE_HIT_NAME ) ).Dispose();
			Interlocked.Exchange( ref _tempFileCounter, CreateCounter( TEMP_FILE_ACCESS ) ).Dispose();
			Interlocked.Exchange( ref _sessionsCounter, CreateCounter( SESSION_NAME ) ).Dispose();
			Interlocked.Exchange( ref _rowsCounter, CreateCounter( ROWS_WRITTEN ) ).Dispose();
			Interlocked.Exchange( ref _extRequestTimeBaseCounter, CreateCounter( EXT_REQUEST_TIME_BASE ) ).Dispose();
			Interlocked.Exchange( ref _extRequestTimeCounter, CreateCounter( EXT_REQUEST_TIME_NAME ) ).Dispose();
			Interlocked.Exchange( ref _extRequestRateCounter, CreateCounter( EXT_REQUEST_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _extErrorRateCounter, CreateCounter( EXT_ERROR_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _dataRequestTimeBaseCounter, CreateCounter( DATA_REQUEST_TIME_BASE ) ).Dispose();
			Interlocked.Exchange( ref _dataRequestTimeCounter, CreateCounter( DATA_REQUEST_TIME_NAME ) ).Dispose();
			Interlocked.Exchange( ref _dataRequestRateCounter, CreateCounter( DATA_REQUEST_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _dataErrorRateCounter, CreateCounter( DATA_ERROR_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _waitRequestRateCounter, CreateCounter( WAIT_REQUEST_RATE_NAME ) ).Dispose();
			Interlocked.Exchange( ref _waitRequestTimeCounter, CreateCounter( WAIT_REQUEST_TIME_NAME ) ).Dispose();
			Interlocked.Exchange( ref _waitRequestTimeBaseCounter, CreateCounter( WAIT_REQUEST_TIME_BASE ) ).Dispose();
			Interlocked.Exchange( ref _highCPUCounter, CreateCounter( HIGH_CPU_DETECTED_NAME ) ).Dispose();
			ResetValues();
		}

		/// <summary>
		/// Double-checked lookup. The first locked check returns cached counters cheaply. Opening
		/// happens outside the lock, and a second locked check settles races between threads.
		/// </summary>
		public ICallLogger GetMethodLogger( string methodName, Func < string > getCounterName )
		{
			lock( _methods )
			{
				MethodCounters value;
				if( _methods.TryGetValue( methodName, out value ) )
					return value;
			}

			// If there is no name callback, or it returns null, the method name itself becomes the
			// counter instance name.
			string counterName = null;
			if( getCounterName != null )
				counterName = getCounterName();
			if( counterName == null )
				counterName = methodName;
			// These counters are opened outside the lock, so a slow open does not block other
			// threads' lookups of methods that are already cached.
			var reqTimeBase = CreateMethodCounter( METHOD_REQUEST_TIME_BASE, counterName );
			var reqTime = CreateMethodCounter( METHOD_REQUEST_TIME_NAME, counterName );
			var reqRate = CreateMethodCounter( METHOD_REQUEST_RATE_NAME, counterName );
			var errRate = CreateMethodCounter( METHOD_ERROR_RATE_NAME, counterName );
			lock( _methods )
			{
				MethodCounters value;
				// Another thread registered this method while the counters were being opened. Its
				// set is kept, and the just-opened handles are released so that each method key
				// keeps one set.
				if( _methods.TryGetValue( methodName, out value ) )
				{
					reqTimeBase.Dispose();
					reqTime.Dispose();
					reqRate.Dispose();
					errRate.Dispose();
					return value;
				}
				// The constructor zeroes the instance values. Two method names that yield the same
				// counter name write to one instance, and the second registration zeroes it again.
				var newValue = new MethodCounters( reqRate, reqTimeBase, reqTime, errRate );
				_methods[ methodName ] = newValue;
				return newValue;
			}
		}

		public IPerformanceMonitor GetPerfCounterManager()
		{
			return this;
		}

		public void EnterServerMethod()
		{
			_requestRateCounter.Increment();
		}

		/// <summary>
		/// AverageTimer32 divides the added ticks by the system performance frequency. execTicks
		/// must therefore be in those units, as Stopwatch.ElapsedTicks is, and not TimeSpan ticks.
		/// </summary>
		public void LeaveServerMethod( long execTicks )
		{
			_requestTimeCounter.IncrementBy( execTicks );
			_requestTimeBaseCounter.Increment();
		}

		public void ServerMethodError()
		{
			_errorRateCounter.Increment();
		}

		/// <summary>
		/// The rate counter records how often sessions open. The items counter holds the current
		/// number, and CloseSession lowers it.
		/// </summary>
		public void OpenSession()
		{
			_sessionRateCounter.Increment();
			_sessionsCounter.Increment();
		}

		public void CloseSession()
		{
			// This decrement is clamped at zero, so an extra close cannot leave a negative
			// open-session count.
			_sessionsCounter.DecrementNonNegative();
		}

		/// <summary>
		/// Every lookup raises the base, but only a hit raises the numerator. A miss therefore
		/// lowers the hit percentage.
		/// </summary>
		public void CacheUse( bool hit )
		{
			if( hit )
				_cacheHitCounter.Increment();
			_cacheBaseCounter.Increment();
		}

		public void SendRows( long count )
		{
			_rowsCounter.IncrementBy( count );
		}

		public void EnterDataManagerMethod()
		{
			_dataRequestRateCounter.Increment();
		}

		public void LeaveDataManagerMethod( long execTicks )
		{
			_dataRequestTimeCounter.IncrementBy( execTicks );
			_dataRequestTimeBaseCounter.Increment();
		}

		public void DataManagerMethodError()
		{
			_dataErrorRateCounter.Increment();
		}

		public void EnterExternalMethod()
		{
			_extRequestRateCounter.Increment();
		}

		public void LeaveExternalMethod( long execTicks )
		{
			_extRequestTimeCounter.IncrementBy( execTicks );
			_extRequestTimeBaseCounter.Increment();
		}

		public void ExternalMethodError()
		{
			_extErrorRateCounter.Increment();
		}

		public void WaitRegisterRequest()
		{
			_waitRequestRateCounter.Increment();
		}

		/// <summary>
		/// Adds the time a request waited and counts one wait for the average. It pairs with
		/// WaitRegisterRequest, which only raises the rate.
		/// </summary>
		public void LeaveRegisterRequest( long elapsedTicks )
		{
			_waitRequestTimeCounter.IncrementBy( elapsedTicks );
			_waitRequestTimeBaseCounter.Increment();
		}

		/// <summary>
		/// The high-CPU counter is a running total, not a rate. It goes back to zero only through
		/// ResetValues.
		/// </summary>
		public void DetectHighCPU()
		{
			_highCPUCounter.Increment();
		}

		public void CreateTempFile()
		{
			_tempFileCounter.Increment();
		}

		/// <summary>
		/// Values are reset first, while the real handles are still in place. Each handle is then
		/// swapped for a no-op and disposed, so any later event call does nothing.
		/// </summary>
		public void Dispose()
		{
			ResetValues();
			Interlocked.Exchange( ref _sessionsCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _requestTimeCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _requestTimeBaseCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _requestRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _errorRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _sessionRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _cacheBaseCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _cacheHitCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _tempFileCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _rowsCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _extRequestTimeCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _extRequestTimeBaseCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _extRequestRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _extErrorRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _dataRequestTimeCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _dataRequestTimeBaseCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _dataRequestRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _dataErrorRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _waitRequestRateCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _waitRequestTimeCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _waitRequestTimeBaseCounter, new FakeCounter() ).Dispose();
			Interlocked.Exchange( ref _highCPUCounter, new FakeCounter() ).Dispose();
			// Method counter sets are disposed but stay in the dictionary. A later GetMethodLogger
			// returns a disposed set whose handles are no-ops.
			lock( _methods )
				foreach( var counter in _methods.Values )
					counter.Dispose();
		}

		/// <summary>
		/// Any failure is logged and turned into a no-op counter, so the server keeps running when
		/// the counters are not installed. That includes CounterExists throwing when the category
		/// is absent.
		/// </summary>
		private static ICounter CreateCounter( string name )
		{
			try
			{
				// Mono opens a counter that is not installed without an error and fails only on
				// its first write, so a missing counter is caught here.
				if( !PerformanceCounterCategory.CounterExists( name, CATEGORY_NAME ) )
					throw new InvalidOperationException( "counter is not installed" );
				return new RealCounter( new PerformanceCounter( CATEGORY_NAME, name, false ) );
			}
			catch( Exception ex )
			{
				log.WarnFormat( "CreateCounter failed {0}: {1}", name, ex );

				return new FakeCounter();
			}
		}

		private static ICounter CreateMethodCounter( string name, string instanceName )
		{
			try
			{
				// InstanceLifetime must be set before the counter is initialized. Assigning
				// RawValue is what initializes the counter and writes the first value, so it comes
				// last in the initializer.
				return new RealCounter( new PerformanceCounter { CategoryName = CATEGORY_METHODS_NAME, CounterName = name, InstanceName = instanceName, ReadOnly = false, InstanceLifetime = PerformanceCounterInstanceLifetime.Global, RawValue = 0 } );
			}
			catch( Exception ex )
			{
				// Failures here, such as a missing methods category, also fall back to a no-op
				// counter and only log a warning.
				log.WarnFormat( "CreateMethodCounter failed {0}.{1}: {2}", name, instanceName, ex );

				return new FakeCounter();
			}
		}
		/// <summary>
		/// Sets every server-wide counter's raw value to zero, but only when this monitor was built
		/// with reset enabled. No-op counters ignore the call.
		/// </summary>
		private void ResetValues()
		{
			if( !_reset )
				return;

			_requestTimeBaseCounter.Reset();
			_requestTimeCounter.Reset();
			_requestRateCounter.Reset();
			_errorRateCounter.Reset();
			_sessionRateCounter.Reset();
			_sessionsCounter.Reset();
			_cacheBaseCounter.Reset();
			_cacheHitCounter.Reset();
			_tempFileCounter.Reset();
			_rowsCounter.Reset();
			_extRequestTimeBaseCounter.Reset();
			_extRequestTimeCounter.Reset();
			_extRequestRateCounter.Reset();
			_extErrorRateCounter.Reset();
			_dataRequestTimeBaseCounter.Reset();
			_dataRequestTimeCounter.Reset();
			_dataRequestRateCounter.Reset();
			_dataErrorRateCounter.Reset();
			_waitRequestRateCounter.Reset();
			_waitRequestTimeBaseCounter.Reset();
			_waitRequestTimeCounter.Reset();
			_highCPUCounter.Reset();
		}

		/// <summary>
		/// All counter calls go through this interface so that real and no-op handles can be
		/// swapped without callers checking which one is present.
		/// </summary>
		private interface ICounter : IDisposable
		{
			void Increment();
			void IncrementBy( long execTicks );
			void DecrementNonNegative();
			void Reset();
		}

		/// <summary>
		/// Every member is empty. It absorbs events when a counter is unavailable or already
		/// disposed, and disposing it any number of times is harmless.
		/// </summary>
		private sealed class FakeCounter : ICounter
		{
			public void Dispose()
			{

			}

			public void Increment()
			{

			}

			public void IncrementBy( long execTicks )
			{

			}

			public void DecrementNonNegative()
			{

			}

			public void Reset()
			{

			}
		}

		/// <summary>
		/// Owns one writable PerformanceCounter and releases it in Dispose.
		/// </summary>
		private sealed class RealCounter : ICounter
		{
			private PerformanceCounter _counter;

			public RealCounter( PerformanceCounter counter )
			{
				_counter = counter;
			}

			public void Dispose()
			{
				_counter.Dispose();
			}

			public void Increment()
			{
				_counter.Increment();
			}

			public void IncrementBy( long execTicks )
			{
				_counter.IncrementBy( execTicks );
			}

			/// <summary>
			/// Decrement returns the new value, and a negative result is undone. For example, a
			/// count of 0 goes to -1 and is incremented back to 0, while 3 simply becomes 2.
			/// </summary>
			public void DecrementNonNegative()
			{
				var value = _counter.Decrement();
				if( value < 0 )
					_counter.Increment();
			}

			public void Reset()
			{
				// Writing RawValue sets the counter directly, which clears rates and averages
				// along with plain counts.
				_counter.RawValue = 0;
			}
		}

		/// <summary>
		/// Holds one method's four counters and serves as the call logger returned by
		/// GetMethodLogger. Enter raises the rate, Leave adds time and base, and MethodError counts
		/// a failure.
		/// </summary>
		private class MethodCounters : IDisposable, ICallLogger
		{
			private ICounter _requestRateCounter;
			private ICounter _requestTimeBaseCounter;
			private ICounter _requestTimeCounter;
			private ICounter _errorRateCounter;

			public MethodCounters( ICounter requestRateCounter, ICounter requestTimeBaseCounter, ICounter requestTimeCounter, ICounter errorRateCounter )
			{
				Interlocked.Exchange( ref _requestRateCounter, requestRateCounter );
				Interlocked.Exchange( ref _requestTimeBaseCounter, requestTimeBaseCounter );
				Interlocked.Exchange( ref _requestTimeCounter, requestTimeCounter );
				Interlocked.Exchange( ref _errorRateCounter, errorRateCounter );
				// Zeroes this instance's values whenever its counter set is built.
				_requestTimeBaseCounter.Reset();
				_requestTimeCounter.Reset();
				_requestRateCounter.Reset();
				_errorRateCounter.Reset();
			}

			public void EnterMethod()
			{
				_requestRateCounter.Increment();
			}

			/// <summary>
			/// As with server methods, execTicks is divided by the performance frequency, and each
			/// call adds one to the base that the average is divided by.
			/// </summary>
			public void LeaveMethod( long execTicks )
			{
				_requestTimeCounter.IncrementBy( execTicks );
				_requestTimeBaseCounter.Increment();
			}

			public void MethodError()
			{
				_errorRateCounter.Increment();
			}

			/// <summary>
			/// Swaps each handle for a no-op before disposing it, so a call racing with disposal
			/// hits either the live handle or the no-op.
			/// </summary>
			public void Dispose()
			{
				Interlocked.Exchange( ref _requestRateCounter, new FakeCounter() ).Dispose();
				Interlocked.Exchange( ref _requestTimeBaseCounter, new FakeCounter() ).Dispose();
				Interlocked.Exchange( ref _requestTimeCounter, new FakeCounter() ).Dispose();
				Interlocked.Exchange( ref _errorRateCounter, new FakeCounter() ).Dispose();
			}
		}
	}
}
