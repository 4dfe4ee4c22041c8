/*
 * Declares the contract for talking to scanning modules: library setup, parameter retrieval,
 * document export, mode selection and shutdown. Alongside it, a static class binds FREngine.dll
 * entry points and the kernel32 environment-variable call through P/Invoke.
 */
using System;
using System.Runtime.InteropServices;
using FREngine;

namespace GarroTor
{
    /// <summary>
    /// Интерфейс класса взаимодействия с модулями сканирования
    /// </summary>
    public interface ITransmitter
    {
        int InitLibrary(out int AResult, out object ParamsStringIn, string FullFilePath);
        int GetTalbeviaParametrs(ref int DefJournalID, ref int MaxFileSize, ref object DefJournalName);
        long ExportDocument(string Comments, out long DocumentID, out long Params, out long JournalID, out long PageCount, out long ARes, DateTime CreateDate, bool Note, long FileSize);
        int SetMode(int DossierMode);
        void Done(ref bool ConnectFlag);
    }

    public static class FRTransmitter
    {

        /// <summary>
        /// Unicode marshaling passes the strings as UTF-16, and the engine object comes back
        /// through the ref argument.
        /// </summary>
        [DllImport("FREngine.dll", CharSet = CharSet.Unicode)]
        public static extern int GetEngineObject(string devSN, string reserved1, string reserved2, ref IEngine engine);
        [DllImport("FREngine.dll", CharSet = CharSet.Unicode)]
        public static extern int DeinitializeEngine();
        /// <summary>
        /// The A entry point takes ANSI strings, which matches the default C# marshaling here.
        /// SetLastError lets Marshal.GetLastWin32Error report why a zero result failed.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int SetEnvironmentVariableA(string lpName,
       string lpValue);


    }
}
