/*
 * Checks InMemoryLogStore's capacity, message truncation and version counter, and the text
 * InMemoryLogSink builds from a Serilog event.
 */
using CalraTor.Logging;
using Serilog;
using Serilog.Events;

namespace CalraTor.Tests;

public class LogTests
{
    [Fact]
    public void Store_IzbacujeNajstarijiSkracujeDugeIPomičeVerziju()
    {
        // With capacity 2 and length 10, the third add evicts "prvi". The 12-character message is
        // cut to 7 characters plus "...", exactly 10.
        var store = new InMemoryLogStore(2, 10);
        store.Add(new LogViewerEntry(LogEventLevel.Information, "prvi"));
        store.Add(new LogViewerEntry(LogEventLevel.Information, "drugi"));
        store.Add(new LogViewerEntry(LogEventLevel.Information, "0123456789AB"));

        var (verzija, zapisi) = store.GetSnapshot();
        Assert.Equal(new[] { "drugi", "0123456..." }, zapisi.Select(z => z.Message));
        // The version rises by one per Add, giving 3, and Clear raises it once more to 4.
        Assert.Equal(3, verzija);

        store.Clear();
        Assert.Equal(4, store.GetSnapshot().Version);
        Assert.Empty(store.GetSnapshot().Entries);
    }

    [Theory]
    [InlineData(0, 10)]
    [InlineData(10, -1)]
    public void Store_OdbijaGraniceNulaIManje(int kapacitet, int duljina)
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => new InMemoryLogStore(kapacitet, duljina));
    }

    [Fact]
    public void Sink_ZapisujePoPredlosku()
    {
        var store = new InMemoryLogStore();
        using var logger = new LoggerConfiguration().WriteTo.Sink(new InMemoryLogSink(store)).CreateLogger();

        logger.Warning("Vaga {Naziv}", "Meso");

        var zapis = Assert.Single(store.GetSnapshot().Entries);
        Assert.Equal(LogEventLevel.Warning, zapis.Level);
        // The message is the rendered template, prefixed with the time and the three-letter level
        // in brackets.
        Assert.Matches(@"^\[\d\d:\d\d:\d\d WRN\] Vaga Meso$", zapis.Message);
    }
}
