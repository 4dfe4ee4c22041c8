/*
 * Memory load strategy that runs both the initial load and later refreshes with the medium
 * processor profile; the business context goes straight to the base class.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    internal class SoftLoadStrategy : MemoryLoadStrategy
    {
        public SoftLoadStrategy(IBusinessLayerContext businessContext)
            : base(businessContext)
        {
        }

        protected override ProcessorProfile LoadProfile
        {
            get { return ProcessorProfile.MediumProfile; }
        }

        protected override ProcessorProfile RefreshProfile
        {
            get { return ProcessorProfile.MediumProfile; }
        }
    }
}
