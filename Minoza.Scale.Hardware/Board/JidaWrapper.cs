/*
 * P/Invoke declarations for the Kontron JIDA board driver (jida.dll), written from the calls that Minoza.Scale.Hardware
 * UcWeightService and Minoza.Scale.Shared JidaBoardLocator, JidaBoardService and UcWeightService make. The driver returns
 * Windows BOOLs; names are ANSI, and with CharSet.Ansi the runtime also finds an entry point named with an A.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Minoza.Scale.Hardware.Board;

public static class JidaWrapper
{
    private const string JidaLib = "jida.dll";

    [DllImport(JidaLib)]
    public static extern bool JidaDllInitialize();

    [DllImport(JidaLib)]
    public static extern bool JidaDllUninitialize();

    [DllImport(JidaLib)]
    public static extern bool JidaDllIsAvailable();

    /// <summary>Major version in the high word, minor version in the low word.</summary>
    [DllImport(JidaLib)]
    public static extern uint JidaDllGetVersion();

    /// <summary>Number of boards of a class ("CPU", "VGA", "I2C"), or of all boards for null.</summary>
    [DllImport(JidaLib, CharSet = CharSet.Ansi)]
    public static extern int JidaBoardCount(string? pszClass, int dwFlags);

    [DllImport(JidaLib, CharSet = CharSet.Ansi)]
    public static extern bool JidaBoardOpen(string? pszClass, int dwNum, int dwFlags, ref IntPtr phJida);

    [DllImport(JidaLib, CharSet = CharSet.Ansi)]
    public static extern bool JidaBoardOpenByNameA(string pszName, ref IntPtr phJida);

    [DllImport(JidaLib)]
    public static extern bool JidaBoardClose(IntPtr hJida);

    [DllImport(JidaLib, CharSet = CharSet.Ansi)]
    public static extern bool JidaBoardGetNameA(IntPtr hJida, StringBuilder pszName, int dwSize);

    [DllImport(JidaLib, CharSet = CharSet.Ansi)]
    public static extern bool JidaBoardGetInfoA(IntPtr hJida, ref JidaBoardInfo pBoardInfo);

    [DllImport(JidaLib)]
    public static extern bool JidaBoardGetBootCounter(IntPtr hJida, ref int pdwCount);

    [DllImport(JidaLib)]
    public static extern bool JidaBoardGetRunningTimeMeter(IntPtr hJida, ref int pdwCount);

    [DllImport(JidaLib)]
    public static extern int JidaI2CCount(IntPtr hJida);

    [DllImport(JidaLib)]
    public static extern bool JidaVgaGetBacklight(IntPtr hJida, ref int pdwSetting);

    [DllImport(JidaLib, SetLastError = true)]
    public static extern bool JidaVgaSetBacklight(IntPtr hJida, int dwSetting);

    [DllImport(JidaLib)]
    public static extern bool JidaVgaGetBacklightEnable(IntPtr hJida, ref int pdwEnable);

    [DllImport(JidaLib, SetLastError = true)]
    public static extern bool JidaVgaSetBacklightEnable(IntPtr hJida, int dwEnable);
}
