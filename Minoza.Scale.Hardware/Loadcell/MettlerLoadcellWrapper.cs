/*
 * Declares the native entry points of mtuposscale.dll. Direct_GetScaleDriver or
 * Direct_GetScaleSimulator returns a handle, and every other per-cell call takes that handle first
 * until Direct_freeScaleInstance releases it. Most calls use the platform's default calling
 * convention. The callback registration, the sealed check and the extended weight read are
 * declared Cdecl, which only makes a difference on 32-bit x86, where the two conventions differ.
 */
using System;
using System.Runtime.InteropServices;

namespace Minoza.Scale.Hardware.Loadcell
{
    public static class MettlerLoadcellWrapper
    {
        [DllImport("mtuposscale.dll")]
        public static extern IntPtr Direct_GetScaleDriver();

        [DllImport("mtuposscale.dll")]
        public static extern IntPtr Direct_GetScaleSimulator();

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetNumberOfDevices();

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetNumberOfLoadCells();

        /// <summary>
        /// Native code calls back through a marshaled function pointer, so the delegate passed in
        /// must stay referenced in managed code for as long as the driver may call it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void WeighingCallback();

        [DllImport("mtuposscale.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Direct_RegisterWeighingCallback(IntPtr handleOfLoadCell, WeighingCallback callbackPointer);

        [DllImport("mtuposscale.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern int Direct_IsLoadCellSealed([In] IntPtr handleOfLoadCell);

        /// <summary>
        /// Thirteen consecutive 32-bit ints in declaration order, 52 bytes with sequential layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DrarevexWeightData
        {
            public int signature_length1;
            public int signature_length2;
            public int signature_length3;
            public int signature_length4;
            public int signature_length5;
            public int signature_length6;
            public int signature_length7;
            public int signature_length8;
            public int signature_length9;
            public int signature_length10;
            public int signature_length11;
            public int signature_length12;
            public int signature_length13;
        }

        /// <summary>
        /// The int array goes in as a pointer to its first element, and the driver writes into it.
        /// DrarevexLoadcell passes 32 slots and reads up to index 12.
        /// </summary>
        [DllImport("mtuposscale.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Direct_GetMeasuredWeightExtended([In] IntPtr handleOfLoadCell, int[] weightData);

        /// <summary>
        /// Tare and clear-tare return a pointer-sized value while SetZero returns an int, and
        /// DrarevexLoadcell uses none of these results.
        /// </summary>
        [DllImport("mtuposscale.dll")]
        public static extern IntPtr Direct_SetTareCompensation([In] IntPtr handleOfLoadCell);

        [DllImport("mtuposscale.dll")]
        public static extern IntPtr Direct_ClearTare([In] IntPtr handleOfLoadCell);

        [DllImport("mtuposscale.dll")]
        public static extern IntPtr Direct_GetMeasuredWeightHighRes([In] IntPtr handleOfLoadCell);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_configurateWeighingProcess([In] IntPtr handleOfLoadCell, int timeSpan, int eventsOnly, int highRes);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_IsLoadCellInApprovedMode([In] IntPtr handleOfLoadCell);

        /// <summary>
        /// These calls write into byte buffers that the caller allocates, and the driver receives
        /// only pointers, so the buffer size is up to the caller.
        /// </summary>
        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetMultiRange(IntPtr handleOfLoadCell, byte[] data);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetError(IntPtr handleOfLoadCell, byte[] data);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetSealingCategory(IntPtr handleOfLoadCell, byte[] data);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetApprovalType(IntPtr handleOfLoadCell, byte[] data, byte[] lenght);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetCertificationNumber(IntPtr handleOfLoadCell, byte[] data, byte[] length);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_freeScaleInstance(IntPtr handleOfLoadCell);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_RestartCell(IntPtr handleOfLoadCell);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetSerialnumberOfLoadCell(IntPtr handleOfLoadCell, byte[] data, byte[] lenght);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetVersion(IntPtr handleOfLoadCell, byte[] data, byte[] lenght);

        /// <summary>
        /// ref lets the driver fill the authentication struct in place, and the algorithm name goes
        /// as whatever byte array the caller builds.
        /// </summary>
        [DllImport("mtuposscale.dll")]
        public static extern int Direct_DeviceAuthenticationDataRequest(IntPtr handleOfLoadCell, ref AuthenticationHelper.AuthenticationData data, byte[] Algorithmtype);

        /// <summary>
        /// The struct goes by address, marked [In], and the int result is the response code that
        /// Open prints.
        /// </summary>
        [DllImport("mtuposscale.dll")]
        public static extern int Direct_DeviceAuthenticationDataResponse(IntPtr driverHandle, [In] ref AuthenticationHelper.AuthenticationData data);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetGEOCodeAtPointOfCalibration(IntPtr handleOfLoadCell, byte[] data);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_SetZero(IntPtr handleOfLoadCell);

        /// <summary>
        /// Both arrays are marked [Out]. Open passes two 32-byte buffers and decodes the first one
        /// as the unit text.
        /// </summary>
        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetUnit(IntPtr handleOfLoadCell, [Out] byte[] data, [Out] byte[] lenght);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetMinWeight(IntPtr handleOfLoadCell);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetMaxWeight(IntPtr handleOfLoadCell);

        [DllImport("mtuposscale.dll")]
        public static extern int Direct_GetMinDivision(IntPtr handleOfLoadCell);
    }
}
