using System;
using System.IO;

namespace GarroTor
{
    /// <summary>
    /// На время своей жизни добавляет папку сборки типа в начало PATH процесса, чтобы
    /// неуправляемые библиотеки рядом с ней находились при загрузке.
    /// </summary>
    public sealed class PathInjection : IDisposable
    {
        private readonly string _oldPath;

        public PathInjection(Type type)
        {
            _oldPath = Environment.GetEnvironmentVariable("PATH");
            string folder = Path.GetDirectoryName(type.Assembly.Location);
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + _oldPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", _oldPath);
        }
    }
}
