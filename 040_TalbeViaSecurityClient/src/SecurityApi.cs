/*
 * Loads the native security services library that matches the process's processor architecture
 * from a given directory, binds its exported functions to delegate properties and initialises it.
 * Required exports go through GetDelegate, which throws if one is missing; optional exports go
 * through GetOptDelegate, which leaves the property null. Any failure after loading unloads the
 * module and rethrows, so a constructed instance always has the module loaded and initialised.
 * Dispose lets the library clean up and then unloads it.
 */
using TalbeVia.Security.Client.Interfaces;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace TalbeVia.Security.Client
{
    #region Api
    internal class SecurityApi : ISecurityApi, IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SecurityApi));

        internal static class Win32
        {
            /// <summary>
            /// Values follow the Windows PROCESSOR_ARCHITECTURE constants; GetSecurityLibraryName
            /// accepts only Intel and Amd64.
            /// </summary>
            public enum PROCESSOR_ARCHITECTURE : ushort
            {
                Intel = 0,
                MIPS = 1,
                Alpha = 2,
                PPC = 3,
                SHX = 4,
                ARM = 5,
                IA64 = 6,
                Alpha64 = 7,
                Amd64 = 9,
                Unknown = 0xFFFF
            }
            /// <summary>
            /// Mirrors the Win32 SYSTEM_INFO layout field by field for marshalling, so fields must
            /// not be reordered or retyped.
            /// </summary>
            public struct SYSTEM_INFO
            {
                public PROCESSOR_ARCHITECTURE wProcessorArchitecture;
                public UInt16 wReserved;
                public UInt32 dwPageSize;
                public IntPtr lpMinimumApplicationAddress;
                public IntPtr lpMaximumApplicationAddress;
                public IntPtr dwActiveProcessorMask;
                public UInt32 dwNumberOfProcessors;
                public UInt32 dwProcessorType;
                public UInt32 dwAllocationGranularity;
                public UInt16 dwProcessorLevel;
                public UInt16 dwProcessorRevision;
            }

            [DllImport("kernel32.dll", EntryPoint = "GetSystemInfo")]
            public static extern void GetSystemInfo([MarshalAs(UnmanagedType.Struct)] ref SYSTEM_INFO lpSystemInfo);


            /// <summary>
            /// SetLastError lets Marshal.GetLastWin32Error report why loading failed, and Unicode
            /// passes the path as a wide string.
            /// </summary>
            [DllImport("kernel32.dll", CharSet=CharSet.Unicode, SetLastError = true)]
            public extern static IntPtr LoadLibrary(string fileName);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FreeLibrary(IntPtr hModule);

            /// <summary>
            /// kernel32 exports GetProcAddress only with ANSI names, so ExactSpelling stops the
            /// marshaller from looking for an A or W variant.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string procName);
        }

        private const string SecurityServiceDllX86 = "SecurityServices.dll";
        private const string SecurityServiceDllX64 = "SecurityServices64.dll";
        /// <summary>
        /// Stays zero until LoadLibrary succeeds; the catch block relies on this to decide whether
        /// to unload.
        /// </summary>
        private readonly IntPtr _dllHandle = IntPtr.Zero;

        public SecurityApi(string path)
        {
            try
            {
                // The full path is the directory plus the architecture-specific name, so a 64-bit
                // process given directory D loads D\SecurityServices64.dll.
                var libraryPath = Path.Combine(path, GetSecurityLibraryName());
                _dllHandle = Win32.LoadLibrary(libraryPath);
                if (_dllHandle == IntPtr.Zero)
                    throw new SecurityConfigurationException(SecurityResult.SS_RES_CONTEXT_DYNALOAD,
                        new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()), log);

                // Binds required exports; a missing one throws, and the catch block unloads the
                // module. All bindings finish before InitLibrary runs.
                InitLibrary = (Api.InitLibraryDelegate)GetDelegate("SSEx_InitLibrary", typeof(Api.InitLibraryDelegate));
                FreeLibrary = (Api.FreeLibraryDelegate)GetDelegate("SSEx_FreeLibrary", typeof(Api.FreeLibraryDelegate));
                Close = (Api.CloseDelegate)GetDelegate("SSEx_Close", typeof(Api.CloseDelegate));
                ResetPasswordCache =
                    (Api.ResetPasswordCacheDelegate)
                    GetDelegate("SSEx_ResetPasswordCache", typeof(Api.ResetPasswordCacheDelegate));
                OpenEncoder = (Api.OpenEncoderDelegate)GetDelegate("SSEx_OpenEncoder", typeof(Api.OpenEncoderDelegate));
                CloseEncoder = (Api.CloseEncoderDelegate)GetDelegate("SSEx_CloseEncoder", typeof(Api.CloseEncoderDelegate));
                ConfigExW = (Api.ConfigExWDelegate)GetDelegate("SSEx_ConfigExW", typeof(Api.ConfigExWDelegate));
                // Optional export: left null when the library lacks it, so callers must test for
                // null before calling.
                InitializeW = (Api.InitializeWDelegate)GetOptDelegate("SSEx_InitializeW", typeof(Api.InitializeWDelegate));
                GetOptionW = (Api.GetOptionWDelegate)GetDelegate("SSEx_GetOptionW", typeof(Api.GetOptionWDelegate));
                // Optional export, null when absent.
                SetOptionW = (Api.SetOptionWDelegate)GetOptDelegate("SSEx_SetOptionW", typeof(Api.SetOptionWDelegate));
                GetContainerInfoW =
                    (Api.GetContainerInfoWDelegate)
                    GetDelegate("SSEx_GetContainerInfoW", typeof(Api.GetContainerInfoWDelegate));
                GetSignInfoW = (Api.GetSignInfoWDelegate)GetDelegate("SSEx_GetSignInfoW", typeof(Api.GetSignInfoWDelegate));
                ParseSignatureW =
                    (Api.ParseSignatureWDelegate)
                    GetDelegate("SSEx_ParseSignatureW", typeof(Api.ParseSignatureWDelegate));
                EncodeFileW = (Api.EncodeFileWDelegate)GetDelegate("SSEx_EncodeFileW", typeof(Api.EncodeFileWDelegate));
                DecodeFileW = (Api.DecodeFileWDelegate)GetDelegate("SSEx_DecodeFileW", typeof(Api.DecodeFileWDelegate));
                CheckRecipientsW =
                    (Api.CheckRecipientsWDelegate)GetDelegate("SSEx_CheckRecipientsW", typeof(Api.CheckRecipientsWDelegate));
                RetrieveSessionKeysW =
                    (Api.RetrieveSessionKeysWDelegate)
                    GetDelegate("SSEx_RetrieveSessionKeysW", typeof(Api.RetrieveSessionKeysWDelegate));
                GetLastErrorDescriptionW =
                    (Api.GetLastErrorDescriptionWDelegate)
                    GetDelegate("SSEx_GetLastErrorDescriptionW", typeof(Api.GetLastErrorDescriptionWDelegate));
                FreeMemory = (Api.FreeMemoryDelegate)GetDelegate("SSEx_FreeMemory", typeof(Api.FreeMemoryDelegate));
                // Optional export, null when absent; SignObject below is treated the same way.
                Timestamp2 = (Api.Timestamp2Delegate)GetOptDelegate("SSEx_Timestamp2", typeof(Api.Timestamp2Delegate));
                SignObject = (Api.SignObjectDelegate)GetOptDelegate("SSEx_SignObject", typeof(Api.SignObjectDelegate));
                VerifyObjectSign =
                    (Api.VerifyObjectSignDelegate)
                    GetDelegate("SSEx_VerifyObjectSign", typeof(Api.VerifyObjectSignDelegate));


                // A result other than SS_RES_OK throws with that code. The module is then unloaded
                // without calling its FreeLibrary export.
                var ret = InitLibrary();
                if (ret != SecurityResult.SS_RES_OK)
                {
                    log.Error("InitLibrary: " + ret);
                    throw new SecurityConfigurationException(ret, log);
                }
            }
            catch (Exception)
            {
                // Unloads only if LoadLibrary succeeded; the bare throw keeps the original
                // exception and its stack trace.
                if (_dllHandle != IntPtr.Zero)
                    Win32.FreeLibrary(_dllHandle);

                throw;
            }
        }
       
        /// <summary>
        /// Private because only the constructor and Dispose call the init and free exports.
        /// </summary>
        private Api.InitLibraryDelegate InitLibrary { get; set; }
               
        private Api.FreeLibraryDelegate FreeLibrary { get; set; }

        /// <summary>
        /// Resolves a required export or throws SS_RES_CONTEXT_DYNALOAD. The Win32 error is read
        /// before logging so that later calls cannot overwrite the thread's last error.
        /// </summary>
        private Delegate GetDelegate(string procName, Type typeName)
        {
            log.DebugFormat("GetDelegate: {0}", procName);
            var handle = Win32.GetProcAddress(_dllHandle, procName);
            if (handle == IntPtr.Zero)
            {
                var lasterr = Marshal.GetLastWin32Error();
                log.ErrorFormat("GetDelegate: {0} not found", procName);
                throw new SecurityConfigurationException(SecurityResult.SS_RES_CONTEXT_DYNALOAD,
                    new Win32Exception(lasterr), log);
            }
            return Marshal.GetDelegateForFunctionPointer(handle, typeName);
        }

        /// <summary>
        /// Same lookup as GetDelegate, but a missing export is logged at Info level and yields null
        /// instead of throwing.
        /// </summary>
        private Delegate GetOptDelegate(string procName, Type typeName)
        {
            log.DebugFormat("GetOptDelegate: {0}", procName);
            var handle = Win32.GetProcAddress(_dllHandle, procName);
            if (handle == IntPtr.Zero)
            {
                log.InfoFormat("GetOptDelegate: {0} not found", procName);
                return null;
            }
            return Marshal.GetDelegateForFunctionPointer(handle, typeName);
        }

        /// <summary>
        /// Lets the library release its own state through its export before the module is unmapped;
        /// swapping the two calls would run code that is no longer loaded.
        /// </summary>
        public void Dispose()
        {
            FreeLibrary();
            Win32.FreeLibrary(_dllHandle);
        }

        public Api.CloseDelegate Close { get; private set; }

        public Api.ResetPasswordCacheDelegate ResetPasswordCache { get; private set; }

        public Api.OpenEncoderDelegate OpenEncoder { get; private set; }

        public Api.CloseEncoderDelegate CloseEncoder { get; private set; }

        public Api.ConfigExWDelegate ConfigExW { get; private set; }

        public Api.InitializeWDelegate InitializeW { get; private set; }

        public Api.GetOptionWDelegate GetOptionW { get; private set; }

        public Api.SetOptionWDelegate SetOptionW { get; private set; }

        public Api.GetContainerInfoWDelegate GetContainerInfoW { get; private set; }

        public Api.GetSignInfoWDelegate GetSignInfoW { get; private set; }

        public Api.ParseSignatureWDelegate ParseSignatureW { get; private set; }

        public Api.EncodeFileWDelegate EncodeFileW { get; private set; }

        public Api.DecodeFileWDelegate DecodeFileW { get; private set; }

        public Api.CheckRecipientsWDelegate CheckRecipientsW { get; private set; }

        public Api.RetrieveSessionKeysWDelegate RetrieveSessionKeysW { get; private set; }

        public Api.GetLastErrorDescriptionWDelegate GetLastErrorDescriptionW { get; private set; }

        public Api.FreeMemoryDelegate FreeMemory { get; private set; }

        public Api.Timestamp2Delegate Timestamp2 { get; private set; }

        public Api.SignObjectDelegate SignObject { get; private set; }

        public Api.VerifyObjectSignDelegate VerifyObjectSign { get; private set; }

        /// <summary>
        /// GetSystemInfo reports the architecture the process runs under, so a 32-bit process on
        /// 64-bit Windows gets Intel and loads the 32-bit library. Other architectures, such as
        /// ARM, throw NotSupportedException; in the constructor this happens before LoadLibrary, so
        /// nothing needs unloading.
        /// </summary>
        public static string GetSecurityLibraryName()
        {
            Win32.SYSTEM_INFO systemInfo = new Win32.SYSTEM_INFO();
            Win32.GetSystemInfo(ref systemInfo);
            switch (systemInfo.wProcessorArchitecture)
            {
                case Win32.PROCESSOR_ARCHITECTURE.Intel:
                    return SecurityServiceDllX86;
                case Win32.PROCESSOR_ARCHITECTURE.Amd64:
                    return SecurityServiceDllX64;
                default:
                    throw new NotSupportedException("Platform is not supported: " + systemInfo.wProcessorArchitecture);
            }
        }
    }
    #endregion
}
