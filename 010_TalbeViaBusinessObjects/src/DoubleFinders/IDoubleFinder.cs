using System;

namespace TalbeVia.BusinessObjects.DoubleFinders
{
    /// <summary>
    /// Searches for duplicate documents step by step; call FindNext until it returns false.
    /// </summary>
    public interface IDoubleFinder : IDisposable
    {
        /// <summary>
        /// найти следующих двойников
        /// </summary>
        /// <returns>false - работа завершена</returns>
        bool FindNext();

        DoubleFinderResult Result { get; }

        /// <summary>
        /// Clears the state so the search can start again from the beginning.
        /// </summary>
        void Reset();

        event EventHandler<DoubleFinderProgressEventArgs> Progress;
    }
}
