using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Strategy for LoadStrategies.Fast: the initial load runs with the fast processor profile,
    /// the refresh with the medium one. Other work is left to MemoryLoadStrategy.
    /// </summary>
    internal class HardLoadStrategy : MemoryLoadStrategy
    {
        public HardLoadStrategy(IBusinessLayerContext businessContext)
            : base(businessContext)
        {
        }

        protected override ProcessorProfile LoadProfile
        {
            get { return ProcessorProfile.FastProfile; }
        }

        protected override ProcessorProfile RefreshProfile
        {
            get { return ProcessorProfile.MediumProfile; }
        }
    }
}
