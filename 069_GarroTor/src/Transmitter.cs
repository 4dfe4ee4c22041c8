/*
 * Exposes the exports of LDImport.dll to managed code through P/Invoke and forwards each
 * ITransmitter instance method to one of them unchanged. Every import uses stdcall with ANSI
 * string marshalling. Done calls into the library only when the caller's flag is set, and Comments
 * turns the native result into a string.
 */
namespace GarroTor
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public class Transmitter : ITransmitter
    {
        /// <summary>
        /// The managed signatures must match the DLL's exports in type and order, because a
        /// mismatch under stdcall corrupts the call stack.
        /// </summary>
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern int TLIInit(out int AResult, out object ParamsStringIn, string FullFilePath);
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern long TLIDone();
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern long TLIOpenImportParamDlg(string Comments);
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        private static extern long TLIExportDocument(string Comments, out long DocumentID, out long Params, out long JournalID, out long PageCount, out long ARes, DateTime CreateDate, bool Note, long FileSize);
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern long TLIGetComments(long FolderID, long JournalID, object Res);
        public string GetJournalName()
        {
            return TLIGetJournalName();
        }

        [MethodImpl(MethodImplOptions.PreserveSig)]
        public int GetTalbeviaParametrs(ref int DefJournalID, ref int MaxFileSize, ref object DefJournalName)
        {
            return TLGetTalbeviaParametrs(ref DefJournalID, ref MaxFileSize, ref DefJournalName);
        }

        public int InitLibrary(out int AResult, out object ParamsStringIn, string FullFilePath)
        {
            return TLIInit(out AResult, out ParamsStringIn, FullFilePath);
        }

        public long OpenImportParamDlg(string Comments)
        {
            return TLIOpenImportParamDlg(Comments);
        }

        /// <summary>
        /// Every out argument is filled by the native call, and its return code is handed back
        /// unchanged.
        /// </summary>
        public long ExportDocument(string Comments, out long DocumentID, out long Params, out long JournalID, out long PageCount, out long ARes, DateTime CreateDate, bool Note, long FileSize)
        {
            return TLIExportDocument(Comments, out DocumentID, out Params, out JournalID, out PageCount, out ARes, CreateDate, Note, FileSize);
        }

        public int SetMode(int DossierMode)
        {
            return TLSetMode(DossierMode);
        }
        
        /// <summary>
        /// TLIDone runs only when ConnectFlag is true, so Done with false leaves the library
        /// untouched; the flag itself is not changed here.
        /// </summary>
        public void Done(ref bool ConnectFlag)
        {
            if (ConnectFlag)
            {
                TLIDone();
            }
        }

        public static string Comments(long FolderID, long JournalID)
        {
            object res = null;
            string str = "";
            TLIGetComments(FolderID, JournalID, res);
            // Convert.ToString maps a null object to an empty string, so the method returns an
            // empty string, not null, when no text is obtained.
            str = Convert.ToString(res);
            if (str != "")
            {
                return str;
            }
            return "";
        }
        
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern int TLSetMode(int DossierMode);
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern int TLGetTalbeviaParametrs(ref int DefJournalID, ref int MaxFileSize, ref object DefJournalName);
        [DllImport("LDImport.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
        public static extern string TLIGetJournalName();
    }
}
