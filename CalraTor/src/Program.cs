/*
 * Starts the desktop app: a named mutex blocks a second instance, and a per-user appsettings.json
 * is ensured and layered over the one beside the executable. The log store, Serilog logger, update
 * address and scale config list are built from that configuration before the main form runs.
 * StateClass is a shared scheduler guarded by one lock: configs queue per supported TipVage, at
 * most one per type runs, and callers go through TrySchedule, then TryStartNext, then Complete.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Serilog;
using System.Text;
using CalraTor.Logging;
 
namespace CalraTor;
 
static class Program
{
    private const string AppSettingsFileName = "appsettings.json";
    private const string UserDataFolderSuffix = ".UserData";
    /// <summary>
    /// Kept in a static field so the owned mutex stays referenced for the whole run.
    /// </summary>
    static Mutex? _mutex = null;
 
    // Konfiguracija je sada IConfiguration
    internal static IConfiguration Configuration { get; private set; }
    internal static InMemoryLogStore LogStore { get; private set; }
 
    [STAThread]
    static void Main()
    {
 
        // instanceCountOne is false when another process already holds the named mutex, and this
        // process then exits before touching configuration or logs.
        _mutex = new Mutex(true, "CalraTor", out bool instanceCountOne);
        if (!instanceCountOne)
        {
            Environment.Exit(0);
        }
 
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
 
        // 1) Osiguraj user posavke i dobavi putanju uređivane datoteke
        var appSettingsPath = EnsureUserAppSettings("CalraTor");
        // The user copy is added after the base-directory file, so its keys override the defaults,
        // and only the user copy reloads on change.
        var appSettingsDir = Path.GetDirectoryName(appSettingsPath)!;
 
        // 2) Učitaj konfiguraciju iz te datoteke
        Configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory) // osigurava da se appsettings.json učita iz foldera gdje je .exe
            .AddJsonFile(AppSettingsFileName, optional: false, reloadOnChange: false)
            .AddJsonFile(new PhysicalFileProvider(appSettingsDir), AppSettingsFileName, optional: false, reloadOnChange: true)
            .Build();
 
        // These fallbacks match the InMemoryLogStore defaults; zero or a negative value makes its
        // constructor throw before any logger exists.
        var maxLog = Configuration.GetValue<int?>("AppSettings:LogViewer:MaxDisplayedEntries") ?? 200;
        var maxLen = Configuration.GetValue<int?>("AppSettings:LogViewer:MaxEntryLength") ?? 4000;
        // A failed read ends in the same fallback address as a missing key.
        try
        {
            StateClass.AdresaZaUpdate = Configuration.GetValue<string>("AppSettings:UpdateServer") ?? "https://update-server.example";
        }
        catch (Exception)
        {
            StateClass.AdresaZaUpdate = "https://update-server.example";
        }
        LogStore = new InMemoryLogStore(maxLog, maxLen);
        // Sinks and levels come from configuration; the in-memory sink is added on top so the log
        // viewer sees the same events.
        Log.Logger = new LoggerConfiguration()
            .ReadFrom.Configuration(Configuration)
 
            .WriteTo.Sink(new InMemoryLogSink(LogStore))
            
            .CreateLogger();
 
        // (opcionalno, za jasnoću u log-u)
        Log.Information("Posavke mijenjate u datoteci: {AppSettingsPath}", appSettingsPath);
 
        // 3) Veži listu VagaConfigModel iz "VagaConfigs"
        var vagaConfigs = Configuration.GetSection("VagaConfigs").Get<List<WelmeLor.Models.VagaConfigModel>>() ?? new();
 
        Velopack.VelopackApp.Build().Run();
 
 
        try
        {
            Log.Information("Application starting v 20260610-2. Radni direktorij: " + AppContext.BaseDirectory);
            ApplicationConfiguration.Initialize();
 
            // Blocks until the main form closes; the VagaConfigs list passed in is empty when that
            // section is missing.
            Application.Run(new GlavnaForma(vagaConfigs));
            Log.Information("Application stopped");
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Application terminated unexpectedly");
            // Rethrown after logging, so the process still fails with the original error once the
            // finally block has flushed the log.
            throw;
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }
 
 
    /// <summary>
    /// Ako ne postoji posavke datoteka u LocalAppData, napravi je od default-a.
    /// </summary>
    internal static string EnsureUserAppSettings(string appName)
    {
        var defaultPath = Path.Combine(AppContext.BaseDirectory, AppSettingsFileName);
        if (!File.Exists(defaultPath))
            throw new FileNotFoundException("Default configuration file 'appsettings.json' was not found.", defaultPath);
 
        var localFolderRoot = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // legacyUserPath is the file directly under the app-named LocalAppData folder; the copy
        // that is used lives in the sibling folder with the .UserData suffix.
        var legacyUserPath = Path.Combine(localFolderRoot, appName, AppSettingsFileName);
        var userFolder = Path.Combine(localFolderRoot, appName + UserDataFolderSuffix);
        Directory.CreateDirectory(userFolder); // idempotentno
 
        var userPath = Path.Combine(userFolder, AppSettingsFileName);
        // An existing user file is never overwritten, so edits survive restarts.
        if (!File.Exists(userPath))
        {
            // The legacy file is copied only when it exists and is not the default file itself, as
            // happens when the executable sits in that same folder; otherwise the default is
            // copied.
            if (File.Exists(legacyUserPath) && 
                !string.Equals(legacyUserPath, defaultPath, StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(legacyUserPath, userPath);
            }
            else
            {
                File.Copy(defaultPath, userPath);   // prvi put: default -> user
            }
        }
        return userPath;
    }
}
 
 
 
 
 
 
public static class StateClass
{
    /// <summary>
    /// QueuedAt is the local time at enqueue and StartedAt is set by TryStartNext; MapToModel shows
    /// StartedAt when it is present.
    /// </summary>
    private sealed class QueuedConfigState
    {
        public QueuedConfigState(WelmeLor.Models.VagaConfigModel config)
        {
            Config = config;
            QueuedAt = DateTime.Now;
        }

        public WelmeLor.Models.VagaConfigModel Config { get; }
        public DateTime QueuedAt { get; }
        public DateTime? StartedAt { get; set; }
    }

    private static readonly object _syncRoot = new();
    private static readonly Queue<QueuedConfigState> _scheduledBizerba = new();
    private static readonly Queue<QueuedConfigState> _scheduledMettler = new();
    /// <summary>
    /// Keyed by GetConfigKey and mirrors the two queues, so duplicate checks and ScheduledConfigs
    /// do not have to scan them.
    /// </summary>
    private static readonly Dictionary<string, QueuedConfigState> _scheduledLookup = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<WelmeLor.Models.TipVageEnum, QueuedConfigState> _runningLookup = [];
    /// <summary>
    /// Records UtcNow at each start and is never cleared, so GetLastRunStartedUtc still answers
    /// after Complete and after ClearScheduledConfigs.
    /// </summary>
    private static readonly Dictionary<string, DateTime> _lastRunStartedUtcLookup = new(StringComparer.OrdinalIgnoreCase);

    public static string AdresaZaUpdate { get; set; } = "https://releases.example/updates";

    public static bool PunimBizerba
    {
        get
        {
            lock (_syncRoot)
            {
                return _runningLookup.ContainsKey(WelmeLor.Models.TipVageEnum.Bizerba);
            }
        }
    }

    public static bool PunimMettler
    {
        get
        {
            lock (_syncRoot)
            {
                return _runningLookup.ContainsKey(WelmeLor.Models.TipVageEnum.MettlerToledo);
            }
        }
    }

    public static List<CalraTor.Models.RunnigConfigsModel> RunningConfigs
    {
        get
        {
            lock (_syncRoot)
            {
                return _runningLookup.Values
                    .Select(MapToModel)
                    .OrderBy(x => x.PokrenutaU)
                    .ToList();
            }
        }
    }

    public static List<CalraTor.Models.RunnigConfigsModel> ScheduledConfigs
    {
        get
        {
            lock (_syncRoot)
            {
                return _scheduledLookup.Values
                    .Select(MapToModel)
                    .OrderBy(x => x.PokrenutaU)
                    .ToList();
            }
        }
    }

    /// <summary>
    /// Returns false only for a null config or an unsupported type. A duplicate returns true with
    /// alreadyScheduled set and queues nothing. vendorRunning reports whether any config of that
    /// type is running now, which means the new entry waits.
    /// </summary>
    public static bool TrySchedule(WelmeLor.Models.VagaConfigModel config, out bool alreadyScheduled, out bool vendorRunning)
    {
        alreadyScheduled = false;
        vendorRunning = false;

        if (config == null || !IsSupported(config.TipVage))
            return false;

        lock (_syncRoot)
        {
            vendorRunning = _runningLookup.ContainsKey(config.TipVage);

            var configKey = GetConfigKey(config);
            // Example: scheduling name "A" while "a" of the same type is running counts as already
            // scheduled, because keys compare case-insensitively.
            if (_scheduledLookup.ContainsKey(configKey) || IsSameConfigRunning(config, configKey))
            {
                alreadyScheduled = true;
                return true;
            }

            var queuedState = new QueuedConfigState(config);
            _scheduledLookup[configKey] = queuedState;
            GetQueue(config.TipVage).Enqueue(queuedState);
            return true;
        }
    }

    public static DateTime? GetLastRunStartedUtc(WelmeLor.Models.VagaConfigModel config)
    {
        if (config == null)
            return null;

        lock (_syncRoot)
        {
            if (!_lastRunStartedUtcLookup.TryGetValue(GetConfigKey(config), out var lastRunStartedUtc))
                return null;

            return lastRunStartedUtc;
        }
    }

    /// <summary>
    /// Returns null for an unsupported type, while that type is running, or when its queue is
    /// empty. Otherwise it dequeues the oldest entry, frees its key for rescheduling, stamps both
    /// start times and marks it running.
    /// </summary>
    public static WelmeLor.Models.VagaConfigModel TryStartNext(WelmeLor.Models.TipVageEnum tipVage)
    {
        if (!IsSupported(tipVage))
            return null;

        lock (_syncRoot)
        {
            if (_runningLookup.ContainsKey(tipVage))
                return null;

            var queue = GetQueue(tipVage);
            while (queue.Count > 0)
            {
                var nextConfig = queue.Dequeue();
                var configKey = GetConfigKey(nextConfig.Config);
                _scheduledLookup.Remove(configKey);

                nextConfig.StartedAt = DateTime.Now;
                _lastRunStartedUtcLookup[configKey] = DateTime.UtcNow;
                _runningLookup[tipVage] = nextConfig;
                return nextConfig.Config;
            }

            return null;
        }
    }

    /// <summary>
    /// Clears the running slot for the config's TipVage, which lets the next TryStartNext for that
    /// type proceed.
    /// </summary>
    public static void Complete(WelmeLor.Models.VagaConfigModel config)
    {
        if (config == null || !IsSupported(config.TipVage))
            return;

        lock (_syncRoot)
        {
            _runningLookup.Remove(config.TipVage);
        }
    }
 
    /// <summary>
    /// Empties both queues and the lookup but leaves running configs in place; the returned count
    /// comes from the lookup.
    /// </summary>
    public static int ClearScheduledConfigs()
    {
        lock (_syncRoot)
        {
            var removedCount = _scheduledLookup.Count;
            _scheduledLookup.Clear();
            _scheduledBizerba.Clear();
            _scheduledMettler.Clear();
            return removedCount;
        }
    }

    /// <summary>
    /// Any type other than the one compared here maps to the second queue, so callers check
    /// IsSupported first.
    /// </summary>
    private static Queue<QueuedConfigState> GetQueue(WelmeLor.Models.TipVageEnum tipVage)
    {
        return tipVage == WelmeLor.Models.TipVageEnum.Bizerba ? _scheduledBizerba : _scheduledMettler;
    }

    private static bool IsSupported(WelmeLor.Models.TipVageEnum tipVage)
    {
        return tipVage == WelmeLor.Models.TipVageEnum.Bizerba || tipVage == WelmeLor.Models.TipVageEnum.MettlerToledo;
    }

    private static bool IsSameConfigRunning(WelmeLor.Models.VagaConfigModel config, string configKey)
    {
        return _runningLookup.TryGetValue(config.TipVage, out var running) &&
               string.Equals(GetConfigKey(running.Config), configKey, StringComparison.OrdinalIgnoreCase);
    }

    private static string GetConfigKey(WelmeLor.Models.VagaConfigModel config)
    {
        return $"{config.TipVage}:{config.Naziv}";
    }

    private static CalraTor.Models.RunnigConfigsModel MapToModel(QueuedConfigState state)
    {
        return new CalraTor.Models.RunnigConfigsModel(
            state.Config.Naziv,
            state.Config.TipVage,
            state.StartedAt ?? state.QueuedAt);
    }
}
