/*
 * Collects what the agent is told about this scale: the app and its version (Velopack's installed
 * version, else the assembly version), the department and scale type from the local device
 * settings, the board, and where the local VNC server listens.
 */
using System.Reflection;
using Minoza.Scale.Core.RemoteSessions;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Hardware.Board;
using MediatR;
using Velopack;

namespace Minoza.Scale.Shared.Infrastructure.Devices;

public record GetDeviceInfo : IRequest<DeviceInfo>;

public class DeviceInfo
{
    public string AppName { get; set; } = string.Empty;
    public string AppVersion { get; set; } = string.Empty;
    public string Architecture { get; set; } = string.Empty;
    public string DepartmentName { get; set; } = string.Empty;
    public int? DepartmentId { get; set; }
    public ScaleType? ScaleType { get; set; }
    public string? BoardName { get; set; }
    public string? BoardSerial { get; set; }
    public string? VncHost { get; set; }
    public int? VncPort { get; set; }
}

public class GetDeviceInfoHandler : IRequestHandler<GetDeviceInfo, DeviceInfo>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;
    private readonly IBoardService? _boardService;

    public GetDeviceInfoHandler(IDbConnectionFactory dbConnectionFactory, IBoardService? boardService = null)
    {
        _dbConnectionFactory = dbConnectionFactory;
        _boardService = boardService;
    }

    public async Task<DeviceInfo> Handle(GetDeviceInfo request, CancellationToken cancellationToken)
    {
        var assembly = Assembly.GetEntryAssembly() ?? typeof(GetDeviceInfo).Assembly;
        var info = new DeviceInfo
        {
            AppName = assembly.GetName().Name ?? string.Empty,
            AppVersion = GetVersion(assembly),
            Architecture = Environment.Is64BitProcess ? "x64" : "x86",
            VncHost = RemoteSessionBridge.DefaultVncHost,
            VncPort = RemoteSessionBridge.DefaultVncPort
        };

        var con = await _dbConnectionFactory.GetLocalDbAsync();
        var settings = await con.Table<DeviceSettings>().FirstOrDefaultAsync();
        if (settings != null)
        {
            info.ScaleType = settings.ScaleType;
            info.DepartmentId = settings.ScaleDepartment;
            var department = await con.Table<Department>().Where(i => i.Id == settings.ScaleDepartment).FirstOrDefaultAsync();
            info.DepartmentName = department?.Name ?? string.Empty;
        }

        var board = _boardService?.GetBoardDetails();
        info.BoardName = board?.Board;
        info.BoardSerial = board?.SerialNumber;

        return info;
    }

    private static string GetVersion(Assembly assembly)
    {
        try
        {
            // Same feed choice as GetCurrentVersionHandler; only the installed version is read.
            var repository = Environment.Is64BitProcess ? "https://updates.example/scale_x64/" : "https://updates.example/scale/";
            var installed = new UpdateManager(repository).CurrentVersion;
            if (installed != null)
            {
                return installed.ToString();
            }
        }
        catch (Exception)
        {
            // Not installed through Velopack: the assembly version below.
        }

        return assembly.GetName().Version?.ToString() ?? string.Empty;
    }
}
