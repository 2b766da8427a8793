/*
 * Mirrors a native board-information record for P/Invoke. Fields are laid out sequentially in
 * declaration order, strings are marshalled as ANSI text in fixed inline buffers, and two nested
 * JidaSystemTime values hold the dates.
 */
using System;
using System.Runtime.InteropServices;

namespace Minoza.Scale.Hardware.Board
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct JidaBoardInfo
    {
        public int Size;
        public int Flags;

        /// <summary>
        /// Each ByValTStr buffer is 16 ANSI characters including the terminator, so longer text is
        /// cut short. Resizing or reordering any field moves the native offset of every field after
        /// it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string PrimaryClass;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Board;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string BoardSub;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Manufacturer;

        public JidaSystemTime ManufacturingDate;
        public JidaSystemTime LastRepairDate;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string SerialNumber;

        public ushort HardwareRevision;
        public ushort FirmwareRevision;
        public ushort JidaRevision;
        public ushort FeatureNumber;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string Classes;
    }
}
