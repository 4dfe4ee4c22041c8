/*
 * Disposable form that raises Closed and accepts custom context objects.
 */
using System;

namespace TalbeVia.Common.Client.Interfaces.FlexibleCardApi
{
    public interface IForm : IDisposable
    {
        event EventHandler Closed;

        void AddCustomContext(object customContext);
    }
}
