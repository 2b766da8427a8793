/*
 * Polls a scale over a fixed serial port every 20 ms after a successful start, and turns each
 * reply line into weight, tare and status on the shared WeightData. StartWeight opens the port,
 * loads the JIDA driver, opens a board, unlocks through it and sends the init bytes, then starts
 * two timers; when a step after opening the port fails, it stops again, so a later start retries.
 * StopWeight takes all of this down under the same lock. The poll timer runs one read at a time
 * and re-arms itself, while a second timer repeats the unlock every 30 seconds. Repeated timeouts,
 * unexpected lines and unlock results are logged only when they change, so the log does not grow
 * with every poll.
 */
using Minoza.Scale.Hardware.Board;
using Minoza.Scale.Hardware.Loadcell;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Timers;
using Minoza.Scale.Data;
using Microsoft.Extensions.Logging;

using System.IO.Ports;

namespace Minoza.Scale.Shared;

public class UcWeightService : WeightService
{
    private const string PortName = "COM2";

    private readonly ILogger<WeightService> _logger;
    /// <summary>
    /// Null when stopped or after a failed start; IsRunning and ReadWeight both depend on it being
    /// open.
    /// </summary>
    private SerialPort? _serialPort;
    private System.Timers.Timer? _timer;
    private System.Timers.Timer? _jidaTimer;
    private UcLoadcell? _ucLoadcell;
    private bool _jidaInitialized;
    /// <summary>
    /// Counts consecutive read timeouts: only the first one is logged, and the count is reported
    /// and reset when a reply arrives again.
    /// </summary>
    private int _timeouts;
    // Een onverwacht antwoord van de loadcell wordt alleen bij een nieuw patroon gemeld
    private string? _lastUnexpectedLine;
    /// <summary>
    /// Null means no unlock result has been logged yet, so the first result after each start is
    /// always logged.
    /// </summary>
    private bool? _lastUnlockOk;
    private readonly LoadcellLog _log = LoadcellLog.Instance;
    /// <summary>
    /// Serialises StartWeight and StopWeight only; polls, unlocks and commands run without taking
    /// it.
    /// </summary>
    private readonly object _lock = new();
    /// <summary>
    /// Held by a poll from its purge to its reply and by a zero or tare write, so neither cuts into
    /// the other.
    /// </summary>
    private readonly object _portLock = new();

    /// <summary>
    /// Matches signed integers or decimals; a reply is accepted only when it holds exactly three
    /// such numbers.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex WeightRegex = new("\\-?\\d+(\\.\\d+)?", RegexOptions.Compiled);
    /// <summary>
    /// Takes the run of word characters, plus, dot or minus that directly follows SX as the status
    /// token.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex StatusRegex = new(@"(?<=SX)[\w+.-]+", RegexOptions.Compiled);

    private static readonly byte[] InitCommand = { 0x16, 0x1B, 0x3F };
    private static readonly byte[] ReadCommand = { 0x06, 0x53, 0x58, 0x49, 0x0D, 0x0A };
    private static readonly byte[] ZeroCommand = { 0x06, 0x5A, 0x0D, 0x0A };
    private static readonly byte[] TareCommand = { 0x06, 0x54, 0x0D, 0x0A };

    public string BoardName { get; private set; } = string.Empty;

    public UcWeightService(ILogger<WeightService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Hides the base property but reads and writes the same base value, so settings set through
    /// either type are shared.
    /// </summary>
    public new DeviceSettings DeviceSettings
    {
        get => base.DeviceSettings;
        set => base.DeviceSettings = value;
    }

    public override event Action? OnChange;

    public bool IsRunning => _serialPort?.IsOpen == true;

    private bool IsDebug { get; set; }

    public override void StartWeight(bool isDebug)
    {
        IsDebug = isDebug;

        // In debug mode nothing is opened, and StopWeight also returns early, so no port or board
        // is ever touched.
        if (IsDebug)
        {
            return;
        }

        lock (_lock)
        {
            // A second call while the port is open does nothing, so a second poll timer is never
            // created.
            if (IsRunning)
            {
                return;
            }

            _log.Add($"Loadcell starten: {DeviceSettings.ScaleType}, poort {PortName}",
                LoadcellLogLevel.Info);

            try
            {
                // The 500 ms read timeout bounds how long one poll can block in ReadLine.
                _serialPort = new SerialPort(PortName, 9600, Parity.Even, 7, StopBits.Two)
                {
                    RtsEnable = false,
                    DtrEnable = false,
                    Handshake = Handshake.None,
                    ReadTimeout = 500,
                    WriteTimeout = 500
                };
                _serialPort.Open();
                _log.Add($"Seriële poort {PortName} geopend", LoadcellLogLevel.Info);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not open the loadcell port {Port}", PortName);
                _log.Error($"Seriële poort {PortName} openen mislukt: {ex.Message}");
                // Clearing the field keeps IsRunning false, so a later start tries to open the
                // port again.
                CloseSerialPort();
                return;
            }

            try
            {
                if (!JidaWrapper.JidaDllInitialize() || !JidaWrapper.JidaDllIsAvailable())
                {
                    _logger.LogError("JIDA driver not available, the loadcell will not report weights");
                    _log.Error("JIDA-driver niet beschikbaar, de loadcell geeft geen gewicht");
                    StopWeight();
                    return;
                }
                // Recorded so StopWeight uninitializes the driver only after it was initialized
                // here.
                _jidaInitialized = true;

                // Open yields a board number and name as a pair; when it returns null the
                // positional pattern fails and start stops again here.
                if (JidaBoardLocator.Open(DeviceSettings.JidaBoardName, _log) is not (var boardHandle, var boardName))
                {
                    _logger.LogError(
                        "No JIDA board found (configured: {Board}), the loadcell will not report weights",
                        string.IsNullOrWhiteSpace(DeviceSettings.JidaBoardName) ? "automatic" : DeviceSettings.JidaBoardName);
                    StopWeight();
                    return;
                }
                BoardName = boardName;
                _ucLoadcell = new UcLoadcell(boardHandle);
                _logger.LogInformation("JIDA board {Board} opened", boardName);

                // Unlock runs before the init bytes are written; its result is only logged, so
                // polling starts even after a failed unlock.
                Unlock();
                _serialPort.Write(InitCommand, 0, InitCommand.Length);
                _log.Add("Initialisatie naar de loadcell gestuurd, gewicht wordt gelezen", LoadcellLogLevel.Info);
                _timeouts = 0;
                _lastUnexpectedLine = null;

                // AutoReset is off and timer_Tick restarts the timer after each read, so reads
                // never overlap; the next poll starts 20 ms after the previous one ends, which is
                // up to 500 ms later after a timeout.
                _timer = new System.Timers.Timer(20) { AutoReset = false };
                _timer.Elapsed += timer_Tick;
                _timer.Start();

                // AutoReset keeps its default of true, so the unlock repeats every 30 seconds
                // until the timer is disposed.
                _jidaTimer = new System.Timers.Timer(30000);
                _jidaTimer.Elapsed += jidaTimer_Tick;
                _jidaTimer.Start();
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
            {
                _logger.LogError(ex, "jida.dll not available");
                _log.Error($"jida.dll niet beschikbaar: {ex.Message}");
                StopWeight();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not start the UC loadcell");
                _log.Error($"Loadcell starten mislukt: {ex.Message}");
                StopWeight();
            }
        }
    }

    public override void StopWeight()
    {
        if (IsDebug)
        {
            return;
        }

        lock (_lock)
        {
            // Captured before closing so that stopping is logged only when the port had been set.
            var wasOpen = _serialPort is not null;

            // A tick that is already running will next find the port null, and its restart attempt
            // meets a null or disposed timer.
            _timer?.Dispose();
            _timer = null;
            _jidaTimer?.Dispose();
            _jidaTimer = null;

            CloseSerialPort();

            try
            {
                _ucLoadcell?.CloseBoard();
                if (_jidaInitialized)
                {
                    JidaWrapper.JidaDllUninitialize();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Could not close the JIDA board");
            }

            _ucLoadcell = null;
            _jidaInitialized = false;
            // Reset so the next start logs its first unlock result again.
            _lastUnlockOk = null;
            BoardName = string.Empty;

            if (wasOpen)
            {
                _log.Add("Loadcell gestopt", LoadcellLogLevel.Info);
            }
        }
    }

    public override void SetNull()
    {
        _log.Add("Nulstellen", LoadcellLogLevel.Info);
        Write(ZeroCommand);
    }

    public override void SetTarra()
    {
        _log.Add("Tarreren", LoadcellLogLevel.Info);
        Write(TareCommand);
    }

    public override WeightData GetSerialValue()
    {
        // Returns the same WeightData instance that each poll updates, not a copy.
        return WeightData;
    }

    /// <summary>
    /// Does nothing when the port is null (not started, stopped or in debug mode); send errors are
    /// logged and never reach the caller. Never sent while a poll runs.
    /// </summary>
    private void Write(byte[] command)
    {
        try
        {
            // Flushed before the lock is released, so the next poll's purge cannot drop it
            lock (_portLock)
            {
                _serialPort?.Write(command, 0, command.Length);
                _serialPort?.BaseStream.Flush();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not send a command to the loadcell");
            _log.Error($"Commando versturen mislukt: {ex.Message}");
        }
    }

    private void CloseSerialPort()
    {
        var port = _serialPort;
        // Cleared before closing so other code sees no port even if Close throws; Dispose runs in
        // finally either way.
        _serialPort = null;

        if (port is null)
        {
            return;
        }

        try
        {
            if (port.IsOpen)
            {
                port.DiscardOutBuffer();
                port.DiscardInBuffer();
                port.Close();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not close the loadcell port");
        }
        finally
        {
            port.Dispose();
        }
    }

    private void Unlock()
    {
        // A local copy, so a StopWeight that clears the field during the call cannot null it here.
        var loadcell = _ucLoadcell;
        if (loadcell is null)
        {
            return;
        }

        var ok = loadcell.ReOpenBoardCommunication();
        // Logs only when the result differs from the previous one, so a failure that repeats every
        // 30 seconds is logged once.
        if (ok != _lastUnlockOk)
        {
            if (ok)
            {
                _log.Add("Loadcell vrijgegeven via I2C bus 0, adres 0xC0", LoadcellLogLevel.Info);
            }
            else
            {
                _log.Warning("Een of meer I2C-aanroepen mislukt op bus 0, adres 0xC0");
            }
            _lastUnlockOk = ok;
        }
    }

    private void timer_Tick(object? sender, ElapsedEventArgs e)
    {
        try
        {
            ReadWeight();
        }
        finally
        {
            try
            {
                // After StopWeight the field is null and the restart is skipped; if the timer is
                // disposed but not yet cleared, Start throws and the exception is ignored.
                _timer?.Start();
            }
            catch (ObjectDisposedException)
            {
                // Gestopt terwijl we aan het lezen waren
            }
        }
    }

    private void jidaTimer_Tick(object? sender, ElapsedEventArgs e)
    {
        try
        {
            // Exceptions are logged on every tick, unlike unlock results, which are logged only on
            // change.
            Unlock();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not unlock the loadcell");
            _log.Error($"Loadcell vrijgeven mislukt: {ex.Message}");
        }
    }

    private void ReadWeight()
    {
        if (_serialPort is not { IsOpen: true } port)
        {
            return;
        }

        try
        {
            string data;
            lock (_portLock)
            {
                // Both buffers are emptied first so that a late reply to an earlier poll is not read
                // as the answer to this request.
                port.DiscardOutBuffer();
                port.DiscardInBuffer();
                port.Write(ReadCommand, 0, ReadCommand.Length);

                // Blocks until the port's newline arrives or ReadTimeout passes, which throws
                // TimeoutException.
                data = port.ReadLine();
            }
            if (_timeouts > 0)
            {
                _log.Add($"Loadcell antwoordt weer, na {_timeouts} keer geen antwoord", LoadcellLogLevel.Info);
                _timeouts = 0;
            }
            if (_log.LogRawData)
            {
                _log.Add($"Ontvangen: {Clean(data)}", LoadcellLogLevel.Info);
            }

            // The status is taken from every line, including one that is rejected below.
            WeightData.LoadcellStatus = ParseStatus(data);

            var weightParts = WeightRegex.Matches(data);
            if (weightParts.Count == 3)
            {
                // Example for a three-number line with raw weight 12345: UcGeit gives Weight
                // 123.45 and NettWeight 123450; any other type gives Weight 12.345 and NettWeight
                // 12345. The first number is not used.
                var divisor = GetWeightDivisor();
                var factor = GetNettWeightFactor();
                // If TryParse fails, rawWeight stays 0, so Weight and NettWeight become 0; the
                // same holds for tare below.
                decimal.TryParse(weightParts[1].Value, out var rawWeight);
                WeightData.Weight = rawWeight / divisor;
                WeightData.NettWeight = rawWeight * factor;
                decimal.TryParse(weightParts[2].Value, out var rawTarra);
                WeightData.Tarra = rawTarra / divisor;
                // Reset so the same bad line is reported again after a good reading.
                _lastUnexpectedLine = null;
            }
            else
            {
                // Een melding per poll zou het logboek overstelpen
                var clean = Clean(data);
                if (clean != _lastUnexpectedLine)
                {
                    _log.Warning($"Onverwacht antwoord van de loadcell: {clean}");
                    _lastUnexpectedLine = clean;
                }
            }

            // Runs after good and bad lines alike, so status changes and the one-second heartbeat
            // still notify.
            if (ShouldNotify())
            {
                OnChange?.Invoke();
            }
        }
        catch (TimeoutException)
        {
            // Post-increment: the test sees the old count, so only the first timeout in a run is
            // logged.
            if (_timeouts++ == 0)
            {
                _logger.LogWarning("No response from loadcell");
                _log.Warning($"Geen antwoord van de loadcell op {PortName}");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not read the UC loadcell");
            _log.Error($"Gewicht lezen mislukt: {ex.Message}");
        }
    }

    /// <summary>
    /// No SX token and "-" both mean Stable; "I-" means Underloaded and "I+" Overloaded; any other
    /// token means Unstable.
    /// </summary>
    private static LoadcellStatus ParseStatus(string data)
    {
        var match = StatusRegex.Match(data);
        if (!match.Success)
        {
            return LoadcellStatus.Stable;
        }

        return match.Value switch
        {
            "-" => LoadcellStatus.Stable,
            "I-" => LoadcellStatus.Underloaded,
            "I+" => LoadcellStatus.Overloaded,
            _ => LoadcellStatus.Unstable
        };
    }

    private static string Clean(string data)
    {
        // Drops control characters, CR and LF included, then trims; the result is used both for
        // logging and for comparing unexpected lines.
        return new string(data.Where(c => !char.IsControl(c)).ToArray()).Trim();
    }

    /// <summary>
    /// Divisor for raw weight and tare: 100 for UcGeit, 1000 for every other type.
    /// </summary>
    internal int GetWeightDivisor()
    {
        if (DeviceSettings.ScaleType == ScaleType.UcGeit)
        {
            return 100;
        }

        return 1000;
    }

    /// <summary>
    /// Multiplier for raw weight into NettWeight: 10 for UcGeit, 1 for every other type.
    /// </summary>
    internal int GetNettWeightFactor()
    {
        if (DeviceSettings.ScaleType == ScaleType.UcGeit)
        {
            return 10;
        }

        return 1;
    }
}
