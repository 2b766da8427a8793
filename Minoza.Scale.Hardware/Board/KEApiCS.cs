/*
 * Declares the managed side of a native board-management library loaded under the name "keapi". It
 * holds the status codes and flag values the library uses, sequential structs that mirror its C
 * records, and Cdecl P/Invoke entry points for board, CPU, storage, sensor, bus, GPIO and watchdog
 * access. Every entry point returns a uint status that callers compare with KEAPI_RET_SUCCESS.
 * Results come back through out parameters, caller-allocated arrays or StringBuilder buffers.
 * Several collections use a count-then-list pair: a Get...Count call reports the number of
 * entries, and the matching list call takes an array plus that count. PrintError turns any status
 * into a readable line through KEApiGetErrorString.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Minoza.Scale.Hardware.Board
{
    /// <summary>
    /// Has no instance members or fields besides constants, so nothing in this class carries state
    /// between calls and everything is reached through the type name.
    /// </summary>
    public class KEApiCS
    {
        /// <summary>
        /// A bare library name with no prefix or extension. .NET native library probing adds the
        /// platform form, such as keapi.dll on Windows or libkeapi.so on Linux, when the first
        /// entry point is called.
        /// </summary>
        private const string KEApiLib = "keapi";
        
        //------------- Constants -------------
        public const int MAX_STR = 128;

        /// <summary>
        /// Status values returned by every entry point below. They are uint because the entry
        /// points return an unsigned 32-bit value, so KEAPI_RET_ERROR is all bits set rather than
        /// -1.
        /// </summary>
        public const uint KEAPI_RET_SUCCESS                 = 0x00000000;
        public const uint KEAPI_RET_ERROR                   = 0xFFFFFFFF;
        public const uint KEAPI_RET_PARAM_ERROR             = 0x00000001;
        public const uint KEAPI_RET_PARAM_NULL              = 0x00000002;
        public const uint KEAPI_RET_BUFFER_OVERFLOW         = 0x00000008;
        public const uint KEAPI_RET_SETTING_ERROR           = 0x00000009;
        public const uint KEAPI_RET_WRITE_ERROR             = 0x0000000a;
        public const uint KEAPI_RET_READ_ERROR              = 0x0000000b;
        public const uint KEAPI_RET_MALLOC_ERROR            = 0x0000000c;
        public const uint KEAPI_RET_LIBRARY_ERROR           = 0x0000000d;
        public const uint KEAPI_RET_WMI_ERROR               = 0x0000000e;
        public const uint KEAPI_RET_NOT_INITIALIZED         = 0x0000000f;
        /// <summary>
        /// This is a value distinct from KEAPI_RET_SUCCESS, so a plain equality test against
        /// success treats a partial result as a failure.
        /// </summary>
        public const uint KEAPI_RET_PARTIAL_SUCCESS         = 0x00000010;
        public const uint KEAPI_RET_FUNCTION_NOT_SUPPORTED  = 0x00000011;
        public const uint KEAPI_RET_RETRIEVAL_ERROR         = 0x00000012;
        public const uint KEAPI_RET_FUNCTION_NOT_IMPLEMENTED= 0x00000013;
        public const uint KEAPI_RET_BUSY_COLLISION          = 0x00000014;
        public const uint KEAPI_RET_HW_TIMEOUT              = 0x00000015;
        public const uint KEAPI_RET_BUS_ERROR               = 0x00000016;
        public const uint KEAPI_RET_CANCELLED               = 0x00000017;
        /// <summary>
        /// These three codes sit in a separate 0x0001xxxx range and are listed out of numeric
        /// order. Status checks use exact equality, so their order here has no effect.
        /// </summary>
        public const uint KEAPI_RET_PERMISSION_DENIED       = 0x00010009;
        public const uint KEAPI_RET_RMT_CON_ERROR           = 0x00010007;
        public const uint KEAPI_RET_UNAUTHORIZED            = 0x0001000a;
        /**********************************************************/
        /*  Intruder status intrusion case                        */
        /**********************************************************/
        public const int KEAPI_INTRUDER_STATUS_CASE_CLOSED		= 0x0000;
        /// <summary>
        /// Paired with CLOSED = 0 just above. These are two plain values, not bit flags, so they
        /// are compared by equality.
        /// </summary>
        public const int KEAPI_INTRUDER_STATUS_CASE_OPENED		= 0x0001;
        /**********************************************************/
        /*  Battery State                                         */
        /**********************************************************/
        public const int KEAPI_POWER_STATE_CHARGING = 0x00000000;
        /// <summary>
        /// CHARGING is 0, the same as a default int, so a zeroed state field cannot be told apart
        /// from a charging state by value alone.
        /// </summary>
        public const int KEAPI_POWER_STATE_CHARGED = 0x00000001;
        public const int KEAPI_POWER_STATE_DISCHARGING = 0x00000002;


        /**********************************************************/
        /*  Performance state caps                                */
        /**********************************************************/
        public const uint KEAPI_PM_P0				= 0x00000000;
        /// <summary>
        /// From P1 upward each state is one bit, P(n) = 1 &lt;&lt; (n - 1): P1 is 0x1, P3 is 0x4
        /// and P16 is 0x8000. This lets states be OR-ed into, or tested against, the mask from
        /// KEApiPerformanceStateCaps. P0 above is 0 and owns no bit, so (mask &amp; KEAPI_PM_P0) is
        /// always 0.
        /// </summary>
        public const uint KEAPI_PM_P1				= 0x00000001;
        public const uint KEAPI_PM_P2				= 0x00000002;
        public const uint KEAPI_PM_P3				= 0x00000004;
        public const uint KEAPI_PM_P4				= 0x00000008;
        public const uint KEAPI_PM_P5				= 0x00000010;
        public const uint KEAPI_PM_P6				= 0x00000020;
        public const uint KEAPI_PM_P7				= 0x00000040;
        public const uint KEAPI_PM_P8				= 0x00000080;
        public const uint KEAPI_PM_P9				= 0x00000100;
        public const uint KEAPI_PM_P10				= 0x00000200;
        public const uint KEAPI_PM_P11				= 0x00000400;
        public const uint KEAPI_PM_P12				= 0x00000800;
        public const uint KEAPI_PM_P13				= 0x00001000;
        public const uint KEAPI_PM_P14				= 0x00002000;
        public const uint KEAPI_PM_P15				= 0x00004000;
        /// <summary>
        /// Worked example: a mask of 0x0000000B has bits 0, 1 and 3 set, which is P1 | P2 | P4.
        /// </summary>
        public const uint KEAPI_PM_P16				= 0x00008000;
        
        /**********************************************************/
        /* Sensor status, needs to be consistent with driver side */
        /**********************************************************/
        public const int KEAPI_SENSOR_STATUS_ACTIVE			= 0x00000001;
        /// <summary>
        /// These are bit flags, together with ACTIVE = 1 above, and several can be set at once.
        /// Test each one with (status &amp; flag) != 0 rather than equality; for example, status
        /// 0x3 is both active and in alarm.
        /// </summary>
        public const int KEAPI_SENSOR_STATUS_ALARM			= 0x00000002;
        public const int KEAPI_SENSOR_STATUS_BROKEN			= 0x00000004;
        public const int KEAPI_SENSOR_STATUS_SHORTCIRCUIT   = 0x00000008;
        /// <summary>
        /// 0x7FFFFFFF equals int.MaxValue. Comparing an int struct field with this uint constant
        /// promotes both sides to long, so field == KEAPI_SENSOR_INFO_UNKNOWN holds exactly when
        /// the field is int.MaxValue.
        /// </summary>
        public const uint KEAPI_SENSOR_INFO_UNKNOWN			= 0x7FFFFFFF;
        
        /**********************************************************/
        /* Sensor Types                                           */
        /**********************************************************/
        public enum KeapiFanSensorType
        {
            /// <summary>
            /// Numbering starts at 1, so default(KeapiFanSensorType), which is 0, matches no
            /// member. Keapi_Sensor_Info.type is a plain int and needs a cast to or from this enum.
            /// </summary>
            KEAPI_FAN_CPU   = 1,
            KEAPI_FAN_BOX   = 2,
            KEAPI_FAN_ENV   = 3,
            KEAPI_FAN_CHIPSET = 4,
            KEAPI_FAN_VIDEO = 5,
            KEAPI_FAN_OTHER = 6
        };
        
        /// <summary>
        /// Uses the same 1-based scheme as the fan types, with eight members. The numbers overlap
        /// across the three sensor enums, so a type value only has meaning relative to the sensor
        /// family whose info call produced it.
        /// </summary>
        public enum KeapiTempSensorType
        {
            KEAPI_TEMP_CPU  = 1,
            KEAPI_TEMP_BOX  = 2,
            KEAPI_TEMP_ENV  = 3,
            KEAPI_TEMP_BOARD  = 4,
            KEAPI_TEMP_BACKPLANE = 5,
            KEAPI_TEMP_CHIPSET = 6,
            KEAPI_TEMP_VIDEO = 7,
            KEAPI_TEMP_OTHER = 8
        };

        /// <summary>
        /// Ten members numbered 1 through 10. A raw int names a known member only when 1 &lt;= type
        /// &lt;= 10.
        /// </summary>
        public enum KeapiVoltageSensorType
        {
            KEAPI_VOLTAGE_VCORE = 1,
            KEAPI_VOLTAGE_1V8   = 2,
            KEAPI_VOLTAGE_2V5   = 3,
            KEAPI_VOLTAGE_3V3   = 4,
            KEAPI_VOLTAGE_VBAT  = 5, 
            KEAPI_VOLTAGE_5V    = 6,
            KEAPI_VOLTAGE_5VSB  = 7,
            KEAPI_VOLTAGE_12V   = 8,
            KEAPI_VOLTAGE_AC    = 9, 
            KEAPI_VOLTAGE_OTHER = 10
        };
        
        /**********************************************************/
        /* Fan Methods                                            */
        /**********************************************************/
        public const int KEAPI_FAN_METHOD_MAX_SPEED     =	0x0;
        /// <summary>
        /// Sequential values 0 to 3 rather than flags, so a fan method is exactly one of them.
        /// </summary>
        public const int KEAPI_FAN_METHOD_MANUAL		=	0x1;
        public const int KEAPI_FAN_METHOD_THERMAL_CRUISE=	0x2;
        public const int KEAPI_FAN_METHOD_SPECIAL		=	0x3;
        
        /**********************************************************/
        /*  CpuFreq                                               */
        /**********************************************************/
        public const int KEAPI_CPU_FREQUENCY_MIN				= 0x0;
        /// <summary>
        /// Sequential selector values 0 to 3. The freqType parameter of KEApiGetCpuFreq is an
        /// sbyte, so these int constants must be narrowed with a cast such as
        /// (sbyte)KEAPI_CPU_FREQUENCY_MAX; all four fit in its range.
        /// </summary>
        public const int KEAPI_CPU_FREQUENCY_MAX				= 0x1;
        public const int KEAPI_CPU_FREQUENCY_CURRENT			= 0x2;
        public const int KEAPI_CPU_FREQUENCY_TURBO				= 0x3;
        
        /**********************************************************/
        /* Gpio Directions                                        */
        /**********************************************************/
        public const int KEAPI_GPIO_DIRECTION_IN				=	0x1;
        /// <summary>
        /// OUT is 0 and IN is 1, the two values a GPIO direction can take.
        /// </summary>
        public const int KEAPI_GPIO_DIRECTION_OUT				=	0x0;
        /// <summary>
        /// The SMBus pair follows the same numbering as the GPIO pair: write is 0 and read is 1.
        /// Both are int, while the operation parameter of KEApiSmbusQuickCommand is a byte, so they
        /// need a cast.
        /// </summary>
        public const int KEAPI_SMBUS_WRITE_OP                  = 0;
        public const int KEAPI_SMBUS_READ_OP                   = 1;
        /**********************************************************/
        /*  Watchdog Modes                                        */
        /**********************************************************/
        public const int KEAPI_WD_MODE_RESET			= 0;
        /// <summary>
        /// Mode values with RESET at 0 above. DISABLE is -1, and the signed I4 mode parameter of
        /// KEApiWatchdogSetup carries it unchanged.
        /// </summary>
        public const int KEAPI_WD_MODE_INTERRUPT		= 1;
        public const int KEAPI_WD_MODE_TIMER_ONLY		= 2;
        public const int KEAPI_WD_MODE_DISABLE			= -1;
        /// <summary>
        /// Has the same numeric value as KEAPI_WD_MODE_INTERRUPT but a separate meaning. Watchdog
        /// modes and this indicator must therefore be kept apart by name, not by value.
        /// </summary>
        public const int KEAPI_WD_EXPIRED               = 1;
        
        //-------------- Structures -----------------

        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_BatteryState
        {
            /// <summary>
            /// Seven 4-byte ints with no padding, so the native record is 28 bytes. Pack = 8 only
            /// caps alignment and adds nothing here.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)]
            public int powerState;
            [MarshalAs(UnmanagedType.I4)] 
            public int fullBatteryRemainingTime;
            [MarshalAs(UnmanagedType.I4)]
            public int remainingTime;
            [MarshalAs(UnmanagedType.I4)]
            public int remainingCapacity;
            [MarshalAs(UnmanagedType.I4)] 
            public int currentVoltage;
            [MarshalAs(UnmanagedType.I4)] 
            public int rate;
            [MarshalAs(UnmanagedType.I4)]
            public int chargeState;
        };

        /// <summary>
        /// Three inline 128-byte ANSI strings followed by four ints: 3 × 128 + 4 × 4 = 400 bytes.
        /// Each string is read out of its own fixed buffer rather than through a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Battery_Info {
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string	deviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string type;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string	serialNumber;
            [MarshalAs(UnmanagedType.I4)]
            public int designedVoltage;
            [MarshalAs(UnmanagedType.I4)]
            public int designedCapacity;
            [MarshalAs(UnmanagedType.I4)]
            public int fullyChargedCapacity;
            [MarshalAs(UnmanagedType.I4)]
            public int cycleCount;
        };

        /// <summary>
        /// Four 128-byte strings fill offsets 0 to 511, so manufacturingDate lands on 512, which is
        /// already 8-aligned. lastRepairDate follows at 520, the two strings at 528 and 656, and
        /// firmwareDate at 784, for 792 bytes in all. Reordering any field moves every offset after
        /// it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Board_Info
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string boardManufacturer;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string boardName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string boardSerialNumber; 
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string hardwareVersion;
            [MarshalAs(UnmanagedType.I8)]
            public long manufacturingDate;
            [MarshalAs(UnmanagedType.I8)]
            public long lastRepairDate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string carrierInfo;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string firmwareVersion;
            [MarshalAs(UnmanagedType.I8)]
            public long firmwareDate;
        };

        /// <summary>
        /// One 128-byte string and three ints make 140 bytes. The widest field is 4 bytes, so there
        /// is no tail padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Cpu_Info
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string cpuName; 
	        [MarshalAs(UnmanagedType.I4)]
	        public int cpuCount;
            [MarshalAs(UnmanagedType.I4)]
            public int cpuCoreCount; 
            [MarshalAs(UnmanagedType.I4)]
            public int cpuThreadCount;
        };

        /// <summary>
        /// Three strings and one int make 388 bytes. This is the element type of the array
        /// KEApiGetDiskDriveList fills, so each element occupies that stride in the native buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Disk_Drive
        { 
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string name; 
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string model;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string diskSerialNumber; 
            [MarshalAs(UnmanagedType.I4)]
            public int size;
        };
        
         /// <summary>
         /// The three ints come first and memType last: 12 + 128 = 140 bytes. Sequential layout
         /// maps fields by position, not name, so this order has to match the native record
         /// exactly.
         /// </summary>
         [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Memory_Info
        {
            [MarshalAs(UnmanagedType.I4)] 
            public int memTotal;
            [MarshalAs(UnmanagedType.I4)]
            public int memFree;
            [MarshalAs(UnmanagedType.I4)]
            public int memSpeed;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string memType;
        };
        
        /// <summary>
        /// Two strings and two ints make 264 bytes per element of the array KEApiGetMountPointList
        /// fills. size and freeSpace have the range of a 32-bit signed int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Mount_Point {
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string	name;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string	fsType;
	        [MarshalAs(UnmanagedType.I4)]
	        public int	size;
            [MarshalAs(UnmanagedType.I4)]
            public int freeSpace;
        }

        /// <summary>
        /// The ip, mac and deviceName strings surround a 4-byte speed: 128 + 128 + 4 + 128 = 388
        /// bytes per element of the KEApiGetNetworkDeviceList array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Network_Device {
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string ip;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string mac;
	        [MarshalAs(UnmanagedType.I4)]
	        public int speed;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string	deviceName; 
        }
        
        /// <summary>
        /// Seven ints (28 bytes) followed by three strings (384 bytes) make 412 bytes per element
        /// of the array KEApiGetPciDeviceList fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Pci_Device {
	        [MarshalAs(UnmanagedType.I4)]
	        public int domain;
            [MarshalAs(UnmanagedType.I4)]
            public int bus;
	        [MarshalAs(UnmanagedType.I4)]
	        public int slot;
            [MarshalAs(UnmanagedType.I4)]
            public int funct;
	        [MarshalAs(UnmanagedType.I4)]
	        public int deviceId;
            [MarshalAs(UnmanagedType.I4)]
            public int vendorId;
	        [MarshalAs(UnmanagedType.I4)]
	        public int classId;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string	deviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string	vendorName; 
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string className;
        };
        
        /// <summary>
        /// One name string followed by seven ints: 128 + 28 = 156 bytes. The temperature, voltage
        /// and fan info calls all share this record. type is a plain int, so it is mapped to the
        /// enum of whichever family was queried.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Sensor_Info {
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
	        public string	name;
	        [MarshalAs(UnmanagedType.I4)]
	        public int type;
            [MarshalAs(UnmanagedType.I4)] 
	        public int min;
            [MarshalAs(UnmanagedType.I4)]
            public int max; 
	        [MarshalAs(UnmanagedType.I4)]
	        public int alarmHi;
            [MarshalAs(UnmanagedType.I4)]
            public int hystHi;
 	        [MarshalAs(UnmanagedType.I4)]
	        public int alarmLo;
            [MarshalAs(UnmanagedType.I4)]
            public int hystLo;
        };

        /// <summary>
        /// Two ints make 8 bytes. This is the element type of all three ...SensorValueList arrays
        /// as well as the single-value reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Sensor_Value {
            [MarshalAs(UnmanagedType.I4)]
            public int value;
	        [MarshalAs(UnmanagedType.I4)]
	        public int status;
        };

        /// <summary>
        /// attrID sits at offset 0. One padding byte aligns statusFlags to 2, attrValue and
        /// worstValue take 4 and 5, and the six raw bytes fill 6 to 11. That gives 12 bytes with no
        /// tail padding, since the widest field is 2 bytes. rawValue is laid out inline, not as a
        /// pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Smart_Attr {
            [MarshalAs(UnmanagedType.U1)]
	        public byte attrID; 
            [MarshalAs(UnmanagedType.U2)]
            public ushort statusFlags;
            [MarshalAs(UnmanagedType.U1)]
            public byte attrValue; 
            [MarshalAs(UnmanagedType.U1)]
	        public byte worstValue;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)]
	        public byte[] rawValue; 
        };

        /// <summary>
        /// Returns an attribute whose rawValue already has the six elements its ByValArray layout
        /// declares. A plain new Keapi_Smart_Attr() leaves rawValue null.
        /// </summary>
        public static Keapi_Smart_Attr createKeapiSmartAttr()
        {
            Keapi_Smart_Attr attr = new Keapi_Smart_Attr();
            // Length 6 matches SizeConst on rawValue, so the managed array and the fixed inline
            // field have the same size.
            attr.rawValue = new byte[6];
            return attr;
        }
        
        /// <summary>
        /// The versionText string plus one uint make 132 bytes. KEApiGetLibVersion fills this
        /// record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Ansi)]
        public struct Keapi_Version_Data
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_STR)]
            public string versionText;
            [MarshalAs(UnmanagedType.U4)]
            public uint version;
        };

        //-------------- Functions -----------------

        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiLibInitialize();
        /// <summary>
        /// Counterpart of KEApiLibInitialize above. Neither takes arguments, so the status code is
        /// their only result.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiLibUnInitialize();
        /// <summary>
        /// For an out struct, the marshaler gives the native side a buffer of the struct's
        /// unmanaged size, here 132 bytes, and converts the inline string back after the call.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetLibVersion([MarshalAs(UnmanagedType.Struct)] out Keapi_Version_Data version);
        /// <summary>
        /// buffer is marshaled as an ANSI character buffer sized from the StringBuilder's capacity,
        /// and bufferLength reports that size to the native side. PrintError passes Capacity so the
        /// two always agree.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetErrorString([In] [MarshalAs(UnmanagedType.U4)] uint error, [Out] [MarshalAs(UnmanagedType.LPStr)] StringBuilder buffer, [In] [MarshalAs(UnmanagedType.U4)] uint bufferLength);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetBoardInfo([MarshalAs(UnmanagedType.Struct)] out Keapi_Board_Info boardInfo);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetBootCounter([MarshalAs(UnmanagedType.I4)] out int bootCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSystemUpTime([MarshalAs(UnmanagedType.I4)] out int systemUpTime);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetIntruderStatus([MarshalAs(UnmanagedType.I4)] out int intruderStatus);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiResetIntruderStatus();
        /// <summary>
        /// Two separate out values come back from one call; KEApiClearPBITResult below takes no
        /// arguments.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetPBITResult([MarshalAs(UnmanagedType.U4)] out uint result, [MarshalAs(UnmanagedType.U4)] out uint cumulativeResult);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiClearPBITResult();

        /// <summary>
        /// freqType crosses the boundary as one signed byte (I1). frequency comes back as a 32-bit
        /// int for the core chosen by coreNr.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetCpuFreq([In] [MarshalAs(UnmanagedType.I4)] int coreNr, [In] [MarshalAs(UnmanagedType.I1)] sbyte freqType, [MarshalAs(UnmanagedType.I4)] out int frequency);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetCpuInfo([MarshalAs(UnmanagedType.Struct)] out Keapi_Cpu_Info cpuInfo);
        /// <summary>
        /// performancePercentage is an sbyte with a range of -128 to 127, which covers 0 to 100.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetCpuPerformance([In] [MarshalAs(UnmanagedType.I4)] int coreNr, [MarshalAs(UnmanagedType.I1)] out sbyte performancePercentage);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetMemoryInfo([MarshalAs(UnmanagedType.Struct)] out Keapi_Memory_Info memoryInfo);

        /// <summary>
        /// Count-then-list order: read this count, allocate a Keapi_Disk_Drive array of that
        /// length, then pass both to KEApiGetDiskDriveList. An LPArray parameter passes only a
        /// pointer to the marshaled elements, so the array must be at least as long as the count
        /// argument.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetDiskDriveCount([MarshalAs(UnmanagedType.I4)] out int diskDriveCount);
        /// <summary>
        /// The [Out]-only array is marshaled back after the call. For example, a count of 3 means a
        /// native buffer of 3 × 388 = 1164 bytes.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetDiskDriveList([Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Disk_Drive[] diskDrives, [In] [MarshalAs(UnmanagedType.I4)] int diskDriveCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetMountPointCount([MarshalAs(UnmanagedType.I4)] out int count);
        /// <summary>
        /// Follows the same count-then-list order as the disk drives, with KEApiGetMountPointCount
        /// supplying mountPointCount.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetMountPointList([Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Mount_Point[] mountPointList, [In] [MarshalAs(UnmanagedType.I4)] int mountPointCount);
        /// <summary>
        /// diskNr selects one drive, so SMART attributes are counted and read per disk. The same
        /// diskNr belongs in this call and in KEApiGetDiskDriveSMARTAttrs.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetDiskDriveSMARTAttrCount([In] [MarshalAs(UnmanagedType.I4)] int diskNr, [MarshalAs(UnmanagedType.I4)] out int attrCount);
        /// <summary>
        /// attrs needs at least attrCount elements of 12 bytes each; for example, 30 attributes
        /// take a 360-byte native buffer. Elements can come from createKeapiSmartAttr.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetDiskDriveSMARTAttrs([In] [MarshalAs(UnmanagedType.I4)] int diskNr, [Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Smart_Attr[] attrs, [In] [MarshalAs(UnmanagedType.I4)] int attrCount);

        /// <summary>
        /// The slotNr argument of the two battery calls below selects one battery among those
        /// counted here.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetBatteryCount([MarshalAs(UnmanagedType.I4)] out int batteryCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetBatteryInfo([In] [MarshalAs(UnmanagedType.I4)] int slotNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_Battery_Info batteryInfo);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetBatteryState([In] [MarshalAs(UnmanagedType.I4)] int slotNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_BatteryState batteryState);

        /// <summary>
        /// statesMask is a uint that can be tested against the single-bit KEAPI_PM_P1..P16 values.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiPerformanceStateCaps([MarshalAs(UnmanagedType.U4)] out uint statesMask);
        /// <summary>
        /// Unlike KEApiGetErrorString, no length argument is passed here. The only size the native
        /// side receives is the buffer the marshaler allocates from the StringBuilder's capacity.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetPerformanceStateDescription([In] [MarshalAs(UnmanagedType.U4)] uint state, [Out] [MarshalAs(UnmanagedType.LPStr)] StringBuilder description);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetPerformanceState([MarshalAs(UnmanagedType.U4)] out uint state);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSetPerformanceState([In] [MarshalAs(UnmanagedType.U4)] uint state);

        /// <summary>
        /// Each sensor family offers four calls: a count, a single read by sensorNr, a bulk value
        /// list and a per-sensor info record. The list variant fills an array of Keapi_Sensor_Value
        /// of length sensorCount in one call.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetTempSensorCount([MarshalAs(UnmanagedType.I4)] out int tempSensorCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetTempSensorValue([In] [MarshalAs(UnmanagedType.I4)] int sensorNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_Sensor_Value sensorValue);
        /// <summary>
        /// The array needs at least sensorCount elements of 8 bytes each; for example, 4 sensors
        /// take a 32-byte native buffer.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetTempSensorValueList([Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Sensor_Value[] sensorValues, [In] [MarshalAs(UnmanagedType.I4)] int sensorCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetTempSensorInfo([In] [MarshalAs(UnmanagedType.I4)] int sensorNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_Sensor_Info sensorInfo);

        /// <summary>
        /// Uses the same four-call shape as the temperature sensors, with the voltage info records
        /// returned through the shared Keapi_Sensor_Info layout.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetVoltageSensorCount([MarshalAs(UnmanagedType.I4)] out int voltageSensorCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetVoltageSensorValue([In] [MarshalAs(UnmanagedType.I4)] int sensorNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_Sensor_Value sensorValue);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetVoltageSensorValueList([Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Sensor_Value[] sensorValues, [In] [MarshalAs(UnmanagedType.I4)] int sensorCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetVoltageSensorInfo([In] [MarshalAs(UnmanagedType.I4)] int sensorNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_Sensor_Info sensorInfo);

        /// <summary>
        /// Uses the same four-call shape again for fans, and the list call has the same sizing rule
        /// of at least fanSensorCount elements.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetFanSensorCount([MarshalAs(UnmanagedType.I4)] out int fanSensorCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetFanSensorValue([In] [MarshalAs(UnmanagedType.I4)] int sensorNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_Sensor_Value sensorValue);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetFanSensorValueList([Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Sensor_Value[] sensorValues, [In] [MarshalAs(UnmanagedType.I4)] int sensorCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetFanSensorInfo([In] [MarshalAs(UnmanagedType.I4)] int sensorNr, [MarshalAs(UnmanagedType.Struct)] out Keapi_Sensor_Info sensorInfo);

        /// <summary>
        /// displayNr selects one of the displays counted here. The backlight value is a plain int
        /// both when read and when written.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetDisplayCount([MarshalAs(UnmanagedType.I4)] out int displayCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetBacklightValue([In] [MarshalAs(UnmanagedType.I4)] int displayNr, [MarshalAs(UnmanagedType.I4)] out int value);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSetBacklightValue([In] [MarshalAs(UnmanagedType.I4)] int displayNr, [In] [MarshalAs(UnmanagedType.I4)] int value);

        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetNetworkDeviceCount([MarshalAs(UnmanagedType.I4)] out int networkDeviceCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetNetworkDeviceList([Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Network_Device[] networkDevices, [In] [MarshalAs(UnmanagedType.I4)] int networkDeviceCount);

        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetPciDeviceCount([MarshalAs(UnmanagedType.I4)] out int pciDeviceCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetPciDeviceList([Out] [MarshalAs(UnmanagedType.LPArray)] Keapi_Pci_Device[] pciDevices, [In] [MarshalAs(UnmanagedType.I4)] int pciDeviceCount);
        
        /// <summary>
        /// storageNr selects a storage area, and its size is reported as an int. The reported size
        /// is the natural bound for offset + dataLength in the read and write calls below.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetStorageCount([MarshalAs(UnmanagedType.I4)] out int storageCount);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetStorageSize([In] [MarshalAs(UnmanagedType.I4)] int storageNr, [MarshalAs(UnmanagedType.I4)] out int storageSize);
        /// <summary>
        /// A byte[] is blittable, so the array is pinned and the native side works on it in place.
        /// It must hold at least dataLength elements, because only a pointer crosses the call.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiStorageRead([In] [MarshalAs(UnmanagedType.I4)] int storageNr, [In] [MarshalAs(UnmanagedType.I4)] int offset, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] data, [In] [MarshalAs(UnmanagedType.I4)] int dataLength);
        /// <summary>
        /// dataLength, not data.Length, tells the native side how many bytes to take from the
        /// pinned array.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiStorageWrite([In] [MarshalAs(UnmanagedType.I4)] int storageNr, [In] [MarshalAs(UnmanagedType.I4)] int offset, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] data, [In] [MarshalAs(UnmanagedType.I4)] int dataLength);

        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetI2cBusCount([MarshalAs(UnmanagedType.I4)] out int i2cBusCount);
        /// <summary>
        /// writeData and readData travel as bare pointers with their own lengths. readLength is
        /// passed by reference in both directions, so it carries a value in and can hold a
        /// different value on return; it has to be read back after the call.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiI2cXfer([In] [MarshalAs(UnmanagedType.I4)] int i2cNr, [In] [MarshalAs(UnmanagedType.U1)] byte i2cAddress, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] writeData, [In] [MarshalAs(UnmanagedType.I4)] int writeLength, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] readData, [In] [Out] [MarshalAs(UnmanagedType.I4)] ref int readLength);
        /// <summary>
        /// i2cAddress, memoryAddress and memoryAddressUsed each cross the call as one unsigned
        /// byte, with a range of 0 to 255.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiI2cProbe([In] [MarshalAs(UnmanagedType.I4)] int i2cNr, [In] [MarshalAs(UnmanagedType.U1)] byte i2cAddress, [In] [MarshalAs(UnmanagedType.U1)] byte memoryAddress, [In] [MarshalAs(UnmanagedType.U1)] byte memoryAddressUsed);

        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetSpiBusCount([MarshalAs(UnmanagedType.I4)] out int spiBusCount);
        /// <summary>
        /// writeData and readData carry no lengths of their own; commandSize and numTransfers are
        /// the only counts passed. Both arrays are bare pointers, so they have to be allocated to
        /// full size before the call.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSpiXfer([In] [MarshalAs(UnmanagedType.I4)] int spiNr, [In] [MarshalAs(UnmanagedType.U2)] ushort deviceId, [In] [MarshalAs(UnmanagedType.U4)] uint command, [In] [MarshalAs(UnmanagedType.U1)] byte commandSize, [In] [MarshalAs(UnmanagedType.U4)] uint numTransfers, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] writeData, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] readData);

        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetSmbusCount([MarshalAs(UnmanagedType.I4)] out int smbusCount);
        /// <summary>
        /// operation is a single unsigned byte.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusQuickCommand([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte operation);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusSendByte([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte Byte);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusReceiveByte([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [MarshalAs(UnmanagedType.U1)] out byte Byte);
        /// <summary>
        /// Follows the SMBus write-byte shape: the device address, then a command code, then one
        /// data byte.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusWriteByte([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte command, [In] [MarshalAs(UnmanagedType.U1)] byte Byte);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusReadByte([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte command, [MarshalAs(UnmanagedType.U1)] out byte Byte);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusWriteWord([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte command, [In] [MarshalAs(UnmanagedType.U2)] ushort word);
        /// <summary>
        /// The word comes back as an unsigned 16-bit value, with a range of 0 to 65535.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusReadWord([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte command, [MarshalAs(UnmanagedType.U2)] out ushort Word);
        /// <summary>
        /// dataLength is a signed byte, so the largest length it can express is 127. SMBus block
        /// transfers carry at most 32 bytes, well inside that range.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusWriteBlock([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte command, [In] [MarshalAs(UnmanagedType.LPArray)] byte[] data, [In] [MarshalAs(UnmanagedType.I1)] sbyte dataLength);
        /// <summary>
        /// dataLength is a ref sbyte passed in both directions, so its value can differ after the
        /// call. data is pinned and written in place, so it must hold at least the length passed
        /// in.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSmbusReadBlock([In] [MarshalAs(UnmanagedType.I4)] int smbusNr, [In] [MarshalAs(UnmanagedType.U1)] byte smbusAddress, [In] [MarshalAs(UnmanagedType.U1)] byte command, [Out] [MarshalAs(UnmanagedType.LPArray)] byte[] data, [In] [Out] [MarshalAs(UnmanagedType.I1)] ref sbyte dataLength);

        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetGpioPortCount([MarshalAs(UnmanagedType.I4)] out int count);
        /// <summary>
        /// ins and outs are two separate 32-bit outputs for the same port.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetGpioPortDirectionCaps([In] [MarshalAs(UnmanagedType.I4)] int portNr, [MarshalAs(UnmanagedType.U4)] out uint ins, [MarshalAs(UnmanagedType.U4)] out uint outs);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetGpioPortDirections([In] [MarshalAs(UnmanagedType.I4)] int portNr, [MarshalAs(UnmanagedType.U4)] out uint directions);
        /// <summary>
        /// One uint covers the whole port in each Set call.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSetGpioPortDirections([In] [MarshalAs(UnmanagedType.I4)] int portNr, [In] [MarshalAs(UnmanagedType.U4)] uint directions);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiGetGpioPortLevels([In] [MarshalAs(UnmanagedType.I4)] int portNr, [MarshalAs(UnmanagedType.U4)] out uint levels);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiSetGpioPortLevels([In] [MarshalAs(UnmanagedType.I4)] int portNr, [In] [MarshalAs(UnmanagedType.U4)] uint levels);

        /// <summary>
        /// Three separate out ints come back from one call. The stage and timeout later given to
        /// KEApiWatchdogSetup are the values these figures describe.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogGetCaps([MarshalAs(UnmanagedType.I4)] out int maxTimeout, [MarshalAs(UnmanagedType.I4)] out int minTimeout, [MarshalAs(UnmanagedType.I4)] out int stagesNr);
        /// <summary>
        /// All three arguments are signed 32-bit ints, so KEAPI_WD_MODE_DISABLE (-1) passes through
        /// without a cast.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogSetup([In] [MarshalAs(UnmanagedType.I4)] int stage, [In] [MarshalAs(UnmanagedType.I4)] int timeout, [In] [MarshalAs(UnmanagedType.I4)] int mode);
        /// <summary>
        /// This call and the watchdog calls after it take no arguments except GetExpired's out int,
        /// so the returned status is the only sign of success.
        /// </summary>
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogEnable();
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogTrigger();
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogDisable();
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogGetExpired([MarshalAs(UnmanagedType.I4)] out int WTE);
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogClearExpired();
        [DllImport(KEApiLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint KEApiWatchdogWaitUntilExpired();

        /// <summary>
        /// Formats a status code as an eight-digit hex tag followed by the library's description.
        /// For example, PrintError(KEAPI_RET_READ_ERROR) yields "[0x0000000B] " followed by the
        /// text for that code.
        /// </summary>
        public static string PrintError(uint error)
        {
            // Capacity 128 becomes both the size of the marshaled buffer and the bufferLength
            // argument in the next call.
            StringBuilder stringBuilder = new StringBuilder(MAX_STR);

            // Any non-success status from the lookup, including KEAPI_RET_BUFFER_OVERFLOW, takes
            // the fallback branch, and the original error code is still printed.
            if (KEApiGetErrorString(error, stringBuilder, (uint)stringBuilder.Capacity) != KEAPI_RET_SUCCESS)
            {
                // This appends rather than replaces, so whatever the builder holds after the
                // failed lookup stays in front of the phrase.
                stringBuilder.Append("failed to get description ");
            }
            
            // The tag is inserted after the lookup so it lands at index 0 whichever branch ran. X8
            // pads to eight uppercase hex digits: KEAPI_RET_ERROR prints as [0xFFFFFFFF] and
            // 0x10009 as [0x00010009].
            stringBuilder.Insert(0, string.Format("[0x{0:X8}] ", error));
            
            // The inserted 13-character prefix can grow the builder past its initial 128, so the
            // returned string is not limited to MAX_STR.
            return stringBuilder.ToString();
        }
    }
}
