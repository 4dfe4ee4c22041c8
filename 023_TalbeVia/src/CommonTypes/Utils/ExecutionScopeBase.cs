using System;

namespace TalbeVia.CommonTypes.Utils
{
    /// <summary>
    /// Область выполнения: onenter вызывается при создании, onleave - один раз при Dispose
    /// </summary>
    public class ExecutionScope : IDisposable
    {
        private Action _onleave;

        public ExecutionScope(Action onenter, Action onleave)
        {
            _onleave = onleave;
            onenter();
        }

        public void Dispose()
        {
            var onleave = _onleave;
            _onleave = null;
            if (onleave != null)
                onleave();
        }
    }
}
