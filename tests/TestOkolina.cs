using System.Reflection;
using CalraTor;
using CalraTor.Logging;
using Serilog;
using WelmeLor.Models;

// StateClass, Log.Logger and Program.LogStore are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalraTor.Tests;

internal static class TestOkolina
{
    /// <summary>
    /// Gives Program.LogStore (private setter) a fresh store and routes Serilog into it, as
    /// Program.Main does.
    /// </summary>
    public static InMemoryLogStore PripremiLog()
    {
        var store = new InMemoryLogStore();
        typeof(Program).GetProperty(nameof(Program.LogStore), BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, store);
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(new InMemoryLogSink(store)).CreateLogger();
        return store;
    }

    public static void ResetirajStanje()
    {
        StateClass.ClearScheduledConfigs();
        StateClass.Complete(new VagaConfigModel { TipVage = TipVageEnum.Bizerba });
        StateClass.Complete(new VagaConfigModel { TipVage = TipVageEnum.MettlerToledo });
    }

    /// <summary>
    /// Last-run times outlive ResetirajStanje, so each test uses its own config names.
    /// </summary>
    public static VagaConfigModel Konfiguracija(string naziv, TipVageEnum tipVage, bool active = true, bool autoRun = true) =>
        new() { Naziv = naziv, TipVage = tipVage, Active = active, AutoRun = autoRun, Vage = { new VagaModel { Active = true, Opis = naziv, IpAdresa = "127.0.0.1" } } };

    /// <summary>
    /// Pumps the UI thread's messages until the condition holds, for at most 15 seconds.
    /// </summary>
    public static void Cekaj(Func<bool> uvjet)
    {
        var rok = DateTime.UtcNow.AddSeconds(15);
        while (!uvjet())
        {
            Assert.True(DateTime.UtcNow < rok, "Uvjet nije ispunjen na vrijeme.");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
