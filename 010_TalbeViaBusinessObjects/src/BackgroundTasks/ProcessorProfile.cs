/*
 * Describes how a background task processor should run: how many tasks run at once, how long to
 * wait before the first one and how long to pause between tasks. Three shared presets are built
 * once from BackgroundConfiguration when the type is first used. GetBatchLoadProfile maps an
 * Intensity value onto one of these presets. Delayed returns a copy with a different initial
 * delay, so the shared presets are never changed.
 */
using System;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Client.Utils;
using Talbevia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	/// <summary>
	/// Определяет необходимые условия запуска обработчика фоновых задач
	/// </summary>
	public class ProcessorProfile
	{
        #region Fields

        private int _concurrentTasks;
        private TimeSpan _initialDelay;
        private TimeSpan _delayBetweenTasks;

        private static readonly ProcessorProfile _fastProfile;
        private static readonly ProcessorProfile _mediumProfile;
        private static readonly ProcessorProfile _batchProfile;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once before first use of the type. The medium and batch task counts are capped by
        /// MaxLoads, so MediumLoads 8 with MaxLoads 4 yields 4 tasks; the fast count is not capped.
        /// The instance constructor then applies its own floors.
        /// </summary>
        static ProcessorProfile()
        {
            _fastProfile = new ProcessorProfile(BackgroundConfiguration.FastLoads, BackgroundConfiguration.FastInitialDelay, BackgroundConfiguration.FastDelayBetweenTasks);
            _mediumProfile = new ProcessorProfile(Math.Min(BackgroundConfiguration.MediumLoads, BackgroundConfiguration.MaxLoads), BackgroundConfiguration.MediumInitialDelay, BackgroundConfiguration.MediumDelayBetweenTasks);
            _batchProfile = new ProcessorProfile(Math.Min(BackgroundConfiguration.BatchLoads, BackgroundConfiguration.MaxLoads), BackgroundConfiguration.BatchInitialDelay, BackgroundConfiguration.BatchDelayBetweenTasks);
        }

        public ProcessorProfile(int concurrentTasks, TimeSpan initialDelay, TimeSpan delayBetweenTasks)
        {
            // Raises the task count to at least one, so 0 or -3 become 1. Both delays go through
            // TimeUtils.Max with TimeSpan.Zero, the TimeSpan counterpart of this Math.Max floor.
            _concurrentTasks = Math.Max(concurrentTasks, 1);
            _initialDelay = TimeUtils.Max(initialDelay, TimeSpan.Zero);
            _delayBetweenTasks = TimeUtils.Max(delayBetweenTasks, TimeSpan.Zero);
        }
        #endregion

        #region Properties

        public int ConcurrentTasks
        {
            get { return _concurrentTasks; }
        }

        public TimeSpan InitialDelay
        {
            get { return _initialDelay; }
        }
        /// <summary>
        /// Временной интервал, который должен пройти между последовательным 
        /// выполнением задач в рамках процессора фоновых задач
        /// </summary>
        public TimeSpan DelayBetweenTasks
        {
            get { return _delayBetweenTasks; }
        }

        #endregion
        
        public ProcessorProfile Delayed(TimeSpan initialDelay)
        {
            // All three fields are value types, so the memberwise copy is independent of the
            // original, and only the copy's initial delay changes.
            ProcessorProfile result = (ProcessorProfile)this.MemberwiseClone();
            result._initialDelay = initialDelay;
            return result;
        }

        public static ProcessorProfile FastProfile
        {
            get { return _fastProfile; }
        }

        public static ProcessorProfile MediumProfile
        {
            get { return _mediumProfile; }
        }

        public static ProcessorProfile BatchProfile
        {
            get { return _batchProfile; }
        }

        public static ProcessorProfile GetBatchLoadProfile(Intensity intensity)
        {
            ProcessorProfile result;
            // Low maps to the medium preset and High to the fast preset. Any other value falls to
            // the batch preset.
            switch (intensity)
            {
                case Intensity.Low:
                    result = MediumProfile;
                    break;
                case Intensity.High:
                    result = FastProfile;
                    break;
                default:
                    result = BatchProfile;
                    break;
            }
            return result;
        }
    }
}
