/*
 * Reads a UC loadcell over a serial port by polling: 20 ms after each read ends it sends a read
 * command, reads one answer line and parses status, weight and tarra into WeightData. StartWeight
 * opens the port, then the JIDA board, sends the init command, and starts the poll timer plus a 30
 * s timer that reopens the board communication. When the JIDA board is unavailable or the start
 * fails after the port opened, it closes the port again, so a later StartWeight retries. Zero and
 * tare are single writes on the same port, never sent during a poll. StopWeight disposes both
 * timers before closing the port and uninitializing JIDA.
 */
using Microsoft.Extensions.Logging;
using Minoza.Scale.Hardware.Board;
using System.Globalization;
using System.IO.Ports;
using System.Text.RegularExpressions;

namespace Minoza.Scale.Hardware.Loadcell;

/// <summary>
/// Weight service for ScaleType.UcHttM, ScaleType.UcCddtM and ScaleType.UC_CDDT_S.
///
/// Talks to the loadcell over a serial port and keeps the JIDA
/// board communication open.
/// </summary>
public class UcWeightService : WeightService
{
    /// <summary>SYN ESC ? - command sent when the cell is opened.</summary>
    private static readonly byte[] InitCommand = { 0x16, 0x1B, 0x3F };

    /// <summary>ACK SX I - read the weight and the internal status.</summary>
    private static readonly byte[] ReadCommand = { 0x06, 0x53, 0x58, 0x49, 0x0D, 0x0A };

    /// <summary>ACK Z - zero the cell scale.</summary>
    private static readonly byte[] ZeroCommand = { 0x06, 0x5A, 0x0D, 0x0A };

    /// <summary>ACK T - tare the cell scale.</summary>
    private static readonly byte[] TareCommand = { 0x06, 0x54, 0x0D, 0x0A };

    /// <summary>Matches the numbers in an answer of the cell scale.</summary>
    private static readonly Regex WeightRegex = new(@"\-?\d+(\.\d+)?", RegexOptions.Compiled);

    /// <summary>Matches the status code in an answer of the cell scale, eg. I+ or I-.</summary>
    private static readonly Regex StatusRegex = new(@"(?<=SX)[\w+.-]+", RegexOptions.Compiled);

    /// <summary>Culture used to parse the numbers.</summary>
    private static readonly CultureInfo DutchCulture = CultureInfo.GetCultureInfo("nl-NL");

    private readonly ILogger<UcWeightService> _logger;
    private readonly ScaleHardwareOptions _options;

    private SerialPort? _serialPort = null;
    private System.Timers.Timer? _timer = null;
    private System.Timers.Timer? _jidaTimer = null;
    private UcLoadcell? _ucLoadcell;

    /// <summary>Held by a poll from its purge to its answer and by a zero or tare write.</summary>
    private readonly object _portLock = new();

    public UcWeightService(ILogger<UcWeightService> logger, ScaleHardwareOptions options)
    {
        _logger = logger;
        _options = options;
    }

    public override event Action? OnChange;

    public override void StartWeight()
    {
        // Only an open port counts as started, so after a failed open a later call tries again and
        // replaces the port.
        if (_serialPort?.IsOpen == true)
            return;

        try
        {
            // The port runs at 9600 baud with 7 data bits, even parity, two stop bits and no
            // handshake; reads and writes time out after 500 ms.
            _serialPort = new SerialPort(
                _options.UcSerialPort,
                9600,
                Parity.Even,
                7,
                StopBits.Two)
            {
                RtsEnable = false,
                DtrEnable = false,
                Handshake = Handshake.None,
                ReadTimeout = 500,
                WriteTimeout = 500,
            };

            _serialPort.Open();

            // Without the board nothing can be read, so the port is closed again and a later call
            // retries.
            if (!JidaWrapper.JidaDllInitialize() || !JidaWrapper.JidaDllIsAvailable())
            {
                _logger.LogError("JIDA board not available, the loadcell will not report weights");
                _serialPort.Close();
                return;
            }

            var handle = IntPtr.Zero;
            // The board handle is filled in through the ref argument and then given to UcLoadcell.
            JidaWrapper.JidaBoardOpenByNameA("UUP6", ref handle);

            _ucLoadcell = new UcLoadcell(handle);
            _ucLoadcell.ReOpenBoardCommunication();
            _logger.LogInformation("JIDA board opened");

            _serialPort.Write(InitCommand, 0, InitCommand.Length);

            // This one-shot timer is re-armed by OnTimerTick, so the next poll starts 20 ms after
            // the previous read finishes.
            _timer = new System.Timers.Timer(20) { AutoReset = false };
            _timer.Elapsed += (_, _) => OnTimerTick();
            _timer.Start();

            // This timer repeats, reopening the board communication every 30 s for as long as the
            // service runs.
            _jidaTimer = new System.Timers.Timer(30_000);
            _jidaTimer.Elapsed += (_, _) => _ucLoadcell?.ReOpenBoardCommunication();
            _jidaTimer.Start();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not open the UC loadcell on {Port}", _options.UcSerialPort);
            _serialPort?.Close();
        }
    }

    public override void StopWeight()
    {
        try
        {
            // The timers are stopped first so that no poll or board reopen runs against a port
            // that is closing.
            _timer?.Dispose();
            _timer = null;

            _jidaTimer?.Dispose();
            _jidaTimer = null;

            if (_serialPort != null)
            {
                if (_serialPort.IsOpen)
                {
                    _serialPort.DiscardOutBuffer();
                    _serialPort.DiscardInBuffer();
                    _serialPort.Close();
                }

                _serialPort.Dispose();
                _serialPort = null;
            }

            JidaWrapper.JidaDllUninitialize();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not close the UC loadcell");
        }
    }

    /// <summary>
    /// Sent on the same port as the polls, but never while a poll runs, and flushed to the port before
    /// a poll can purge it; the cell's answer is not read here, and the next poll discards it.
    /// </summary>
    public override void SetNull()
        => Write(ZeroCommand);

    public override void SetTarra()
        => Write(TareCommand);

    private void Write(byte[] command)
    {
        try
        {
            // Does nothing when the port was never opened; write failures, including a 500 ms
            // timeout, are only logged.
            lock (_portLock)
            {
                _serialPort?.Write(command, 0, command.Length);
                _serialPort?.BaseStream.Flush();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not send command to the UC loadcell");
        }
    }

    private void OnTimerTick()
    {
        try
        {
            ReadWeight();
        }
        finally
        {
            try
            {
                // The poll is re-armed even if ReadWeight threw; a timer disposed by StopWeight in
                // the meantime throws here, and that is ignored.
                _timer?.Start();
            }
            catch (ObjectDisposedException)
            {
                // closed while the tick was running
            }
        }
    }

    private void ReadWeight()
    {
        // The local copy keeps using one port object even if StopWeight clears the field during
        // the read.
        var port = _serialPort;
        if (port == null || !port.IsOpen)
            return;

        try
        {
            string data;
            lock (_portLock)
            {
                // Clearing both buffers first drops stale bytes, such as answers to zero or tare, so
                // the line read next answers this request.
                port.DiscardOutBuffer();
                port.DiscardInBuffer();
                port.Write(ReadCommand, 0, ReadCommand.Length);

                // Blocks until a newline arrives or throws TimeoutException after 500 ms, which is
                // logged as a warning below.
                data = port.ReadLine();
            }

            // The status is updated even when the numbers below don't parse.
            WeightData.LoadcellStatus = ParseStatus(data);

            var matches = WeightRegex.Matches(data);
            // The answer must hold exactly three numbers, and matches[0] is not used; otherwise
            // weight and tarra keep their last values.
            if (matches.Count == 3)
            {
                // matches[1] is the weight, matches[2] the tarra weight
                var divider = _options.ScaleType == ScaleType.UcCddtM ? 100 : 1000;
                var nettFactor = _options.ScaleType == ScaleType.UcCddtM ? 10 : 1;

                // nl-NL uses the comma as decimal sign and the dot as group separator, so a dot
                // matched by WeightRegex does not act as a decimal point; a failed parse leaves 0.
                decimal.TryParse(matches[1].Value, NumberStyles.Number, DutchCulture, out var weight);
                decimal.TryParse(matches[2].Value, NumberStyles.Number, DutchCulture, out var tarra);

                WeightData.Weight = weight / divider;
                WeightData.NettWeight = weight * nettFactor;
                WeightData.Tarra = tarra / divider;
            }

            // Runs even when the numbers were not parsed, so a status change alone can raise
            // OnChange.
            if (ShouldNotify())
                OnChange?.Invoke();
        }
        catch (TimeoutException)
        {
            _logger.LogWarning("No response from loadcell");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Could not read the UC loadcell");
        }
    }

    private static LoadcellStatus ParseStatus(string data)
    {
        var match = StatusRegex.Match(data);

        // An answer without a status code counts as stable; the lookbehind captures the code after
        // SX without SX itself, and any code other than "-", "I-" or "I+" reads as unstable.
        return !match.Success ? LoadcellStatus.Stable : match.Value switch
        {
            "-" => LoadcellStatus.Stable,
            "I-" => LoadcellStatus.Underloaded,
            "I+" => LoadcellStatus.Overloaded,
            _ => LoadcellStatus.Unstable
        };
    }
}
