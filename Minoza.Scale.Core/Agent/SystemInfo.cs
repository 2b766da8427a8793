/*
 * Gathers host facts for the agent: uptime in seconds, a readable OS name, and the IPv4 and MAC
 * address of the primary network interface. The network lookup tries three strategies in order. It
 * first uses the source address the OS routes outbound traffic through, then the fastest up
 * interface with an IPv4 gateway, then any IPv4 and MAC found. Helpers read interface properties
 * without throwing.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Minoza.Scale.Core.Agent;

public static class SystemInfo
{
    /// <summary>
    /// TickCount64 counts milliseconds since system start; the cast drops the fraction, so 90500 ms
    /// gives 90.
    /// </summary>
    public static long GetUptimeSeconds()
    {
        var uptime = TimeSpan.FromMilliseconds(Environment.TickCount64);
        return (long)uptime.TotalSeconds;
    }

    /// <summary>
    /// On Windows, maps the version numbers to a family name and appends the raw numbers;
    /// elsewhere, returns the runtime OS description unchanged.
    /// </summary>
    public static string GetOsFriendlyName()
    {
        if (OperatingSystem.IsWindows())
        {
            var v = Environment.OSVersion.Version;

            // Major 10 covers both Windows 10 and 11, split at build 22000; unmatched versions
            // become plain "Windows".
            string family = v.Major switch
            {
                10 => v.Build >= 22000 ? "Windows 11" : "Windows 10",
                6 when v.Minor == 3 => "Windows 8.1",
                6 when v.Minor == 2 => "Windows 8",
                6 when v.Minor == 1 => "Windows 7",
                5 when v.Minor == 1 => "Windows XP",
                _ => "Windows"
            };

            return $"{family} ({v.Major}.{v.Minor}.{v.Build})";
        }

        return RuntimeInformation.OSDescription;
    }

    public static (string? ip, string? mac) GetPrimaryNetworkInfo()
    {
        // 1) Определяем IPv4, с которого реально уходит трафик (без отправки пакетов)
        IPAddress? selectedIp = null;
        try
        {
            // Connecting a UDP socket sends nothing; it only makes the OS pick a route, so
            // LocalEndPoint shows the local IPv4 used for outbound traffic. The probe host can be
            // overridden by an environment variable, and any failure leaves selectedIp null.
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Connect(Environment.GetEnvironmentVariable("MINOZA_ROUTE_PROBE_HOST") ?? "1.1.1.1", 80);
            if (socket.LocalEndPoint is IPEndPoint ep)
                selectedIp = ep.Address;
        }
        catch
        {
            // игнорируем — попробуем фолбэк ниже
        }

        var nics = NetworkInterface.GetAllNetworkInterfaces();

        // 2) Если получилось — берём именно тот NIC, которому принадлежит этот IP
        if (selectedIp != null)
        {
            // Finds the interface owning that exact IPv4 and skips interfaces whose properties
            // throw. If none matches, the IP is still returned with a null MAC.
            var nic = nics.FirstOrDefault(n =>
            {
                try
                {
                    return n.GetIPProperties().UnicastAddresses
                        .Any(u => u.Address.AddressFamily == AddressFamily.InterNetwork
                               && Equals(u.Address, selectedIp));
                }
                catch { return false; }
            });

            var mac = nic?.GetPhysicalAddress()?.ToString();
            return (selectedIp.ToString(), string.IsNullOrWhiteSpace(mac) ? null : mac);
        }

        // 3) Нет маршрутов/шлюзов — выбираем разумный NIC с фиксированной логикой
        var candidate = nics
            .Where(n =>
                n.OperationalStatus == OperationalStatus.Up &&
                n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                n.NetworkInterfaceType != NetworkInterfaceType.Tunnel
            )
            .Select(n => new { Nic = n, Props = SafeGetProps(n) })
            // есть IPv4-шлюз?
            .Where(x => x.Props != null && x.Props.GatewayAddresses.Any(g =>
                g.Address.AddressFamily == AddressFamily.InterNetwork &&
                !IPAddress.Any.Equals(g.Address)))
            // самый быстрый линк
            .OrderByDescending(x => x.Nic.Speed)
            .Select(x => x.Nic)
            .FirstOrDefault();

        // A chosen candidate returns here even when it has no usable IPv4 and ip is null; only an
        // exception falls through to the last fallback.
        if (candidate != null)
        {
            try
            {
                var ip = candidate.GetIPProperties().UnicastAddresses
                    .Select(u => u.Address)
                    .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IsLinkLocal(a));

                var mac = candidate.GetPhysicalAddress()?.ToString();
                return (ip?.ToString(), string.IsNullOrWhiteSpace(mac) ? null : mac);
            }
            catch { }
        }

        // 4) Последний фолбэк — любой NIC
        var ipFallback = nics
            .SelectMany(n => GetUnicastAddresses(n))
            .Select(u => u.Address?.ToString())
            .FirstOrDefault(s => !string.IsNullOrWhiteSpace(s) && !s.Contains(':')); // только IPv4

        // The IP and MAC are picked independently here, so they may come from different
        // interfaces.
        var macFallback = nics
            .Select(n => n.GetPhysicalAddress()?.ToString())
            .FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));

        return (ipFallback, macFallback);
    }

    /// <summary>
    /// Turns a throwing GetIPProperties into null, so the filters above can test for it instead of
    /// aborting.
    /// </summary>
    private static IPInterfaceProperties? SafeGetProps(NetworkInterface n)
    {
        try { return n.GetIPProperties(); } catch { return null; }
    }

    /// <summary>
    /// Gives an empty sequence when properties are unavailable, so one bad interface cannot break
    /// SelectMany.
    /// </summary>
    private static IEnumerable<UnicastIPAddressInformation> GetUnicastAddresses(NetworkInterface n)
    {
        var props = SafeGetProps(n);
        // Приводим коллекцию к IEnumerable безопасно
        return props?.UnicastAddresses?.Cast<UnicastIPAddressInformation>() 
               ?? Enumerable.Empty<UnicastIPAddressInformation>();
    }

    /// <summary>
    /// True only for IPv4 addresses whose first two octets are 169 and 254; IPv6 always gives
    /// false.
    /// </summary>
    private static bool IsLinkLocal(IPAddress a)
    {
        if (a.AddressFamily != AddressFamily.InterNetwork)
            return false;

        var bytes = a.GetAddressBytes();
        return bytes.Length >= 2 && bytes[0] == 169 && bytes[1] == 254;
    }
}
