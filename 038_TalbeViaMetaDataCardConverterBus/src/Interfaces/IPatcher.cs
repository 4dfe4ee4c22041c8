namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    /// <summary>
    /// The patcher.
    /// </summary>
    public interface IPatcher
    {
        /// <summary>
        /// Applies patches to the repository; the no-patches option skips this step.
        /// </summary>
        void ApplyPatches();
    }
}
