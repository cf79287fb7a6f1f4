/*
 * Serilog sink that renders each event with a fixed text template and passes the text to an
 * InMemoryLogStore along with the event's level. TrimEnd removes the trailing newline that the
 * template always appends.
 */
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting.Display;
 
namespace CalraTor.Logging;
 
internal sealed class InMemoryLogSink : ILogEventSink
{
    private const string OutputTemplate = "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}";
    private static readonly MessageTemplateTextFormatter Formatter = new(OutputTemplate);
 
    private readonly InMemoryLogStore _logStore;
 
    public InMemoryLogSink(InMemoryLogStore logStore)
    {
        _logStore = logStore;
    }
 
    public void Emit(LogEvent logEvent)
    {
        using var writer = new StringWriter();
        Formatter.Format(logEvent, writer);
        _logStore.Add(new LogViewerEntry(logEvent.Level, writer.ToString().TrimEnd()));
    }
}
