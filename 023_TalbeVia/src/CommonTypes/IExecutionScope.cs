/*
 * Declares a disposable scope that adds one Success method alongside Dispose.
 */
using System;

namespace TalbeVia.CommonTypes
{
    public interface IExecutionScope : IDisposable
    {
        void Success();
    }
}
