/*
 * Starts a program in the interactive console session from a service by borrowing the logged-on
 * user's token. StartInConsoleSession finds the console session, takes its user token, switches to
 * the linked token when the user's token is the limited one, and copies the chosen token into a
 * primary token. It then builds that user's environment block and calls CreateProcessAsUser on the
 * interactive desktop. Every token and environment handle it opens is released before it returns,
 * and only the process handle survives, owned by the returned LaunchedProcess. LaunchedProcess
 * waits on that handle and closes it when disposed.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Minoza.Scale.Agent;

/// <summary>
/// Launches a process as the user logged on at the scale, which is what the service (running as LocalSystem in
/// session 0) has to do to put UI on the user's screen.
/// </summary>
public static class SessionLauncher
{
    /// <summary>
    /// Value WTSGetActiveConsoleSessionId returns when no session is attached to the physical
    /// console.
    /// </summary>
    private const uint NoSession = 0xFFFFFFFF;

    /// <summary>
    /// Token information classes passed to GetTokenInformation: the elevation type, and the other
    /// half of a split token.
    /// </summary>
    private const int TokenElevationType = 18;
    private const int TokenLinkedToken = 19;

    // TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited
    private const int TokenElevationTypeLimited = 3;

    /// <summary>
    /// Win32 constants for DuplicateTokenEx and CreateProcessAsUser: the access mask, the
    /// impersonation level, the token type to create, and the flag that marks the environment block
    /// as UTF-16.
    /// </summary>
    private const uint MaximumAllowed = 0x02000000;
    private const int SecurityImpersonation = 2;
    private const int TokenPrimary = 1;
    private const uint CreateUnicodeEnvironment = 0x00000400;

    [DllImport("kernel32.dll")]
    private static extern uint WTSGetActiveConsoleSessionId();

    [DllImport("wtsapi32.dll", SetLastError = true)]
    private static extern bool WTSQueryUserToken(uint sessionId, out nint token);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool GetTokenInformation(nint token, int infoClass, out int info, int length,
        out int returnLength);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool GetTokenInformation(nint token, int infoClass, out nint info, int length,
        out int returnLength);

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool DuplicateTokenEx(nint token, uint access, nint attributes,
        int impersonationLevel, int tokenType, out nint newToken);

    [DllImport("userenv.dll", SetLastError = true)]
    private static extern bool CreateEnvironmentBlock(out nint environment, nint token, bool inherit);

    [DllImport("userenv.dll", SetLastError = true)]
    private static extern bool DestroyEnvironmentBlock(nint environment);

    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool CreateProcessAsUser(nint token, string? applicationName, string commandLine,
        nint processAttributes, nint threadAttributes, bool inheritHandles, uint creationFlags,
        nint environment, string? currentDirectory, ref StartupInfo startupInfo,
        out ProcessInformation processInformation);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool CloseHandle(nint handle);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern uint WaitForSingleObject(nint handle, uint milliseconds);

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool GetExitCodeProcess(nint process, out int exitCode);

    [StructLayout(LayoutKind.Sequential)]
    private struct ProcessInformation
    {
        public nint hProcess;
        public nint hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct StartupInfo
    {
        public int cb;
        public string? lpReserved;
        public string? lpDesktop;
        public string? lpTitle;
        public int dwX;
        public int dwY;
        public int dwXSize;
        public int dwYSize;
        public int dwXCountChars;
        public int dwYCountChars;
        public int dwFillAttribute;
        public int dwFlags;
        public short wShowWindow;
        public short cbReserved2;
        public nint lpReserved2;
        public nint hStdInput;
        public nint hStdOutput;
        public nint hStdError;
    }

    /// <summary>
    /// Starts a process with the desktop of the user logged on at the scale. Returns the process handle so the
    /// agent can watch it and bring it back up when it dies.
    /// </summary>
    public static LaunchedProcess StartInConsoleSession(string exePath, string arguments, string? workingDirectory)
    {
        var sessionId = WTSGetActiveConsoleSessionId();

        // The short-circuit skips WTSQueryUserToken when there is no console session, so both
        // cases end in the same exception.
        if (sessionId == NoSession || !WTSQueryUserToken(sessionId, out var userToken))
        {
            throw new InvalidOperationException("No user is logged on at the scale.");
        }

        // Zero means the handle was never acquired, which lets the finally block tell what to
        // release; userToken is acquired before the try and is closed unconditionally.
        var linkedToken = nint.Zero;
        var primaryToken = nint.Zero;
        var environment = nint.Zero;

        try
        {
            var tokenForChild = userToken;

            // Over UAC the user's token only runs filtered programs without the scale app's manifest
            // requirements; swap to the unfiltered half of the split token when there is one.
            if (GetTokenInformation(userToken, TokenElevationType, out int elevationType, sizeof(int), out _)
                && elevationType == TokenElevationTypeLimited
                && GetTokenInformation(userToken, TokenLinkedToken, out linkedToken, nint.Size, out _))
            {
                // linkedToken is set only when the elevation type is limited and the second query
                // succeeds; otherwise it stays zero and is never closed.
                tokenForChild = linkedToken;
            }

            // CreateProcessAsUser needs a primary token, so whichever token was chosen is copied
            // into a new primary one.
            if (!DuplicateTokenEx(tokenForChild, MaximumAllowed, nint.Zero, SecurityImpersonation,
                    TokenPrimary, out primaryToken))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // On failure the handle is reset to zero, so CreateProcessAsUser gets no block and the
            // child inherits this service's environment instead of the user's.
            if (!CreateEnvironmentBlock(out environment, primaryToken, false))
            {
                environment = nint.Zero;
            }

            // cb must hold the struct's own marshalled size; winsta0\default names the interactive
            // window station and desktop, so the child's windows appear on the user's screen.
            var startupInfo = new StartupInfo
            {
                cb = Marshal.SizeOf<StartupInfo>(),
                lpDesktop = "winsta0\\default",
            };

            // Quoting keeps a path with spaces as one argument; TrimEnd drops the trailing space
            // when arguments is empty, e.g. C:\App\scale.exe with "" gives "\"C:\App\scale.exe\"".
            var commandLine = $"\"{exePath}\" {arguments}".TrimEnd();

            if (!CreateProcessAsUser(primaryToken, null, commandLine, nint.Zero, nint.Zero,
                    false, CreateUnicodeEnvironment, environment, workingDirectory, ref startupInfo,
                    out var processInformation))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            // Only the process handle is kept; the primary thread handle is not needed after
            // creation.
            CloseHandle(processInformation.hThread);

            return new LaunchedProcess(processInformation.hProcess, processInformation.dwProcessId);
        }
        finally
        {
            // Runs on success and on every throw after the token was obtained, so none of these
            // handles outlive the call.
            if (environment != nint.Zero) DestroyEnvironmentBlock(environment);
            if (primaryToken != nint.Zero) CloseHandle(primaryToken);
            if (linkedToken != nint.Zero) CloseHandle(linkedToken);
            CloseHandle(userToken);
        }
    }
}

/// <summary>A process the agent launched into the user's session. Disposing closes the handle.</summary>
public sealed class LaunchedProcess : IDisposable
{
    /// <summary>
    /// Owned process handle; Dispose resets it to zero, so a second Dispose does nothing.
    /// </summary>
    private nint _handle;

    internal LaunchedProcess(nint handle, int processId)
    {
        _handle = handle;
        ProcessId = processId;
    }

    public int ProcessId { get; }

    /// <summary>
    /// Blocks a thread-pool thread for up to the timeout, e.g. 20 seconds becomes 20000 ms; returns
    /// the exit code, or null if the wait did not end with the process exiting or the code could
    /// not be read.
    /// </summary>
    public Task<int?> WaitForExitAsync(TimeSpan timeout) => Task.Run(() =>
    {
        if (SessionLauncher.WaitForSingleObject(_handle, (uint)timeout.TotalMilliseconds) != 0)
        {
            return null; // timed out
        }

        return SessionLauncher.GetExitCodeProcess(_handle, out var exitCode) ? exitCode : (int?)null;
    });

    public void Dispose()
    {
        if (_handle != nint.Zero)
        {
            SessionLauncher.CloseHandle(_handle);
            _handle = nint.Zero;
        }
    }
}
