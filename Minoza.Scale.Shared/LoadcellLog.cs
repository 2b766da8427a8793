using System;
using System.Collections.Generic;

namespace Minoza.Scale.Shared;

/// <summary>
/// Process-wide, bounded log of loadcell/firmware events. Producers just Add;
/// readers copy <see cref="Entries"/> when <see cref="Changed"/> fires.
/// Thread-safe and event-driven, not polled.
/// </summary>
public class LoadcellLog
{
    public const int MaxEntries = 500;

    public static LoadcellLog Instance { get; } = new LoadcellLog();

    private readonly LinkedList<LoadcellLogEntry> _entries = new();
    private readonly object _lock = new();

    /// <summary>Provider- and firmware-specific detail (raw frames, response text).</summary>
    public bool LogRawData { get; set; }

    public event Action? Changed;

    public void Add(string message, LoadcellLogLevel level = LoadcellLogLevel.Info)
    {
        lock (_lock)
        {
            _entries.AddFirst(new LoadcellLogEntry(DateTime.Now, level, message));
            while (_entries.Count > MaxEntries)
                _entries.RemoveLast();
        }
        Changed?.Invoke();
    }

    public void Warning(string message) => Add(message, LoadcellLogLevel.Warning);
    public void Error(string message) => Add(message, LoadcellLogLevel.Error);

    /// <summary>Newest first.</summary>
    public IReadOnlyList<LoadcellLogEntry> Entries
    {
        get { lock (_lock) return new List<LoadcellLogEntry>(_entries); }
    }

    public void Clear()
    {
        lock (_lock) _entries.Clear();
        Changed?.Invoke();
    }
}

public record LoadcellLogEntry(DateTime Time, LoadcellLogLevel Level, string Message)
{
    public override string ToString() =>
        $"{Time:HH:mm:ss}  {(Level == LoadcellLogLevel.Info ? "" : Level + ": ")}{Message}";
}
