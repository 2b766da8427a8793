/*
 * The date fields of a JIDA board info (manufacturing and repair date), laid out as a Windows SYSTEMTIME.
 */
using System.Runtime.InteropServices;

namespace Minoza.Scale.Hardware.Board;

[StructLayout(LayoutKind.Sequential)]
public struct JidaSystemTime
{
    public ushort Year;
    public ushort Month;
    public ushort DayOfWeek;
    public ushort Day;
    public ushort Hour;
    public ushort Minute;
    public ushort Second;
    public ushort Milliseconds;
}
