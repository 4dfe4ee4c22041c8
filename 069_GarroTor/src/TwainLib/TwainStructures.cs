/*
 * Declares TWAIN protocol codes and the event record used when calling a scanner driver natively:
 * capability identifiers, data groups, container types and a command result enum.
 */
using System;
using System.Runtime.InteropServices;

namespace TwainLib
{
    #region Enums

    internal enum TwCap : short
    {
        XferCount = 0x0001,
        ICompression = 0x0100,
        IPixelType = 0x0101,
        IUnits = 0x0102,
        IXferMech = 0x0103
    }

    [Flags()]
    internal enum TwDG : short
    {
        Control = 0x0001,
        Image = 0x0002,
        Audio = 0x0004
    }

    public enum TwainCommand
    {
        Not = -1,
        Null = 0,
        TransferReady = 1,
        CloseRequest = 2,
        CloseOk = 3,
        DeviceEvent = 4
    }

    #endregion

    #region Structs

    /// <summary>
    /// Pack = 2 gives the two-byte packing the TWAIN headers use, so the layout matches the native
    /// event record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TwEvent
    {
        public IntPtr EventPtr;
        public Int16 Message;
    }

    #endregion

    internal enum TwOn : short
    {
        Array = 0x0003,
        Enum = 0x0004,
        One = 0x0005,
        Range = 0x0006,
        DontCare = -1
    }
}
