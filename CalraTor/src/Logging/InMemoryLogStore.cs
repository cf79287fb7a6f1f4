/*
 * Keeps a bounded list of recent log entries for a viewer, with every access to the entries under
 * one lock. Add shortens long messages, appends the entry, and raises EntriesChanged after the
 * lock is released. GetSnapshot returns a copy together with a version number, which both Add and
 * Clear increase.
 */
using Serilog.Events;

namespace CalraTor.Logging;

internal sealed class InMemoryLogStore
{
    private readonly Queue<LogViewerEntry> _entries;
    private readonly int _capacity;
    private readonly int _maximumEntryLength;
    private readonly object _syncRoot = new();
    private long _version;

    public event EventHandler? EntriesChanged;

    public InMemoryLogStore(int capacity = 200, int maximumEntryLength = 4000)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(capacity);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(maximumEntryLength);

        _capacity = capacity;
        _maximumEntryLength = maximumEntryLength;
        _entries = new Queue<LogViewerEntry>(capacity);
    }

    public void Add(LogViewerEntry entry)
    {
        var normalizedEntry = entry with { Message = NormalizeEntry(entry.Message) };

        lock (_syncRoot)
        {
            // Removing the oldest entry first keeps Count at or below capacity; with capacity 200,
            // the 201st Add drops the first entry.
            if (_entries.Count == _capacity)
            {
                _entries.Dequeue();
            }

            _entries.Enqueue(normalizedEntry);
            _version++;
        }

        EntriesChanged?.Invoke(this, EventArgs.Empty);
    }

    public (long Version, IReadOnlyList<LogViewerEntry> Entries) GetSnapshot()
    {
        lock (_syncRoot)
        {
            return (_version, _entries.ToList());
        }
    }

    public void Clear()
    {
        lock (_syncRoot)
        {
            _entries.Clear();
            _version++;
        }

        EntriesChanged?.Invoke(this, EventArgs.Empty);
    }

    private string NormalizeEntry(string entry)
    {
        if (entry.Length <= _maximumEntryLength)
        {
            return entry;
        }

        // Leaves room for the ellipsis: with a limit of 4000, a 4500-character message becomes its
        // first 3997 characters plus "...", which is 4000 in total.
        return entry.Substring(0, _maximumEntryLength - 3) + "...";
    }
}

internal sealed record LogViewerEntry(LogEventLevel Level, string Message);
