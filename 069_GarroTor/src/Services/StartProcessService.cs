/*
 * Starts a process from the given path through Process.Start, behind IStartProcessService.
 */
namespace GarroTor.Services
{
    using System.Diagnostics;

    public class StartProcessService : IStartProcessService
    {
        public void StartProcess(string filePath)
        {
            Process.Start(filePath);
        }
    }
}
