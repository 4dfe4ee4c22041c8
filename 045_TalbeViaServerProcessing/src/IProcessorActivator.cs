using System;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Creates processor instances from a type, so factories do not call constructors directly.
    /// </summary>
    public interface IProcessorActivator
    {
        /// <summary>
        /// Создает экземпляр процессора.
        /// </summary>
        /// <param name="processorClass">Класс процессора.</param>
        /// <param name="parent">Родительский процессор.</param>
        IProcessor CreateProcessorInstance(Type processorClass, IProcessor parent);
    }
}
