/*
 * Tests the main form from end to end. Each test clears the shared scheduling state and sends
 * Serilog into a fresh in-memory store. It then opens the form over a list of configs and drives
 * it through its buttons, grid and checkbox, asserting on StateClass and on the newest log
 * message. The form's timer is stopped, so tests call PokreniSljedece themselves and wait on the
 * task it returns. Config names carry a per-test prefix because last-run times survive the reset.
 */
using CalraTor.Logging;
using CalraTor.Properties;
using Serilog;
using WelmeLor.Models;

namespace CalraTor.Tests;

public class GlavnaFormaTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test gets its own store and reads
    /// only its own entries.
    /// </summary>
    private readonly InMemoryLogStore _log = TestOkolina.PripremiLog();
    private GlavnaForma? _forma;

    public GlavnaFormaTests()
    {
        TestOkolina.ResetirajStanje();
        // Keeps global auto-run off so that opening the form leaves the queue empty; the auto-run
        // test switches it on through the checkbox instead.
        UserSettings.Default.GlobalAutoRunEnabled = false;
    }

    public void Dispose() => _forma?.Close();

    /// <summary>
    /// The tests call the timer's work themselves, so the form's own timer is stopped.
    /// </summary>
    private GlavnaForma Otvori(params VagaConfigModel[] configs)
    {
        _forma = new GlavnaForma(configs.ToList());
        _forma.Show();
        _forma.timer.Stop();
        return _forma;
    }

    private void Zakazi(int red)
    {
        // The schedule button acts on the selected row, so setting CurrentCell to that row's first
        // cell chooses which config PerformClick schedules.
        _forma!.gridKonfiguracije.CurrentCell = _forma.gridKonfiguracije.Rows[red].Cells[0];
        _forma.btnZakazi.PerformClick();
    }

    /// <summary>
    /// Newest entry's message; Last throws if nothing has been logged yet.
    /// </summary>
    private string ZadnjiZapis() => _log.GetSnapshot().Entries.Last().Message;

    [Fact]
    public void Zakazivanje_ZapisujeIshod()
    {
        var a = TestOkolina.Konfiguracija("F5-A", TipVageEnum.Bizerba);
        Otvori(a, TestOkolina.Konfiguracija("F5-B", TipVageEnum.Bizerba), TestOkolina.Konfiguracija("F5-N", TipVageEnum.Nepoznato));

        Zakazi(0);
        Assert.EndsWith("Konfiguracija F5-A je zakazana", ZadnjiZapis());
        // Scheduling the same config again is reported as a duplicate rather than queued twice.
        Zakazi(0);
        Assert.EndsWith("Konfiguracija F5-A je već zakazana ili se izvodi", ZadnjiZapis());
        // Starting F5-A takes the Bizerba slot, so F5-B, also Bizerba, is reported as scheduled
        // but waiting.
        StateClass.TryStartNext(TipVageEnum.Bizerba);
        Zakazi(1);
        Assert.Contains("Konfiguracija F5-B je zakazana i čeka", ZadnjiZapis());
        // A config of type Nepoznato is refused and logged at warning level, seen from the WRN tag
        // the sink writes.
        Zakazi(2);
        Assert.Contains("WRN] Konfiguracija F5-N nije zakazana", ZadnjiZapis());
    }

    [Fact]
    public void Izvodjenje_PingaVageZavrsavaIPokreceSljedecuIstogProizvodjaca()
    {
        var a = TestOkolina.Konfiguracija("F6-A", TipVageEnum.Bizerba);
        var forma = Otvori(a, TestOkolina.Konfiguracija("F6-B", TipVageEnum.Bizerba));
        Zakazi(0);
        Zakazi(1);

        // The next config starts at once, as the asserts right after show, while F6-B stays queued
        // because only one config per manufacturer runs at a time; the returned task covers the
        // ping work.
        var posao = forma.PokreniSljedece();
        Assert.Equal("F6-A", Assert.Single(StateClass.RunningConfigs).ConfigName);
        Assert.Equal("F6-B", Assert.Single(StateClass.ScheduledConfigs).ConfigName);
        TestOkolina.Cekaj(() => posao.IsCompleted);

        // Once finished, the Bizerba slot is free and F6-A has a start time; the loopback address
        // set by Konfiguracija answers, so every active scale is reported as reachable.
        Assert.False(StateClass.PunimBizerba);
        Assert.NotNull(StateClass.GetLastRunStartedUtc(a));
        Assert.Contains(_log.GetSnapshot().Entries, z => z.Message.Contains("Vaga IP: 127.0.0.1 na poziciji F6-A pingana"));
        Assert.EndsWith("Konfiguracija F6-A završena: sve aktivne vage se javljaju", ZadnjiZapis());

        posao = forma.PokreniSljedece();
        Assert.Equal("F6-B", Assert.Single(StateClass.RunningConfigs).ConfigName);
        // Row 0, which is F6-A, now shows a value in the last-run column.
        Assert.NotEqual("", forma.gridKonfiguracije.Rows[0].Cells[forma.colZadnjePokretanje.Index].Value);
        // Waiting for F6-B's run as well leaves no ping work running when the test ends.
        TestOkolina.Cekaj(() => posao.IsCompleted);
    }

    [Fact]
    public void CiscenjeReda_UklanjaCekajuceIOstavljaPokrenutu()
    {
        var forma = Otvori(TestOkolina.Konfiguracija("F8-A", TipVageEnum.Bizerba), TestOkolina.Konfiguracija("F8-B", TipVageEnum.Bizerba),
            TestOkolina.Konfiguracija("F8-C", TipVageEnum.MettlerToledo));
        Zakazi(0);
        Zakazi(1);
        Zakazi(2);
        StateClass.TryStartNext(TipVageEnum.Bizerba);

        // F8-A is running, and F8-B and F8-C are waiting, so clearing removes exactly those two.
        forma.btnOcistiRed.PerformClick();

        Assert.Empty(StateClass.ScheduledConfigs);
        Assert.Equal("F8-A", Assert.Single(StateClass.RunningConfigs).ConfigName);
        Assert.EndsWith("uklonjeno konfiguracija: 2", ZadnjiZapis());
    }

    [Fact]
    public void AutomatskoPokretanje_ZakazujeAktivneSAutoRunKojeJosNisuPokrenute()
    {
        // Saves the false value set in the constructor, so the later Reload can only read true if
        // checking the box saved it.
        UserSettings.Default.Save();
        var prva = TestOkolina.Konfiguracija("F9-Prva", TipVageEnum.Bizerba);
        var configs = new[]
        {
            prva, TestOkolina.Konfiguracija("F9-Druga", TipVageEnum.MettlerToledo),
            TestOkolina.Konfiguracija("F9-BezAutoRun", TipVageEnum.Bizerba, autoRun: false),
            TestOkolina.Konfiguracija("F9-Neaktivna", TipVageEnum.MettlerToledo, active: false)
        };
        var forma = Otvori(configs);
        Assert.Empty(StateClass.ScheduledConfigs);

        // Only active configs with AutoRun are scheduled, so F9-BezAutoRun and F9-Neaktivna stay
        // out; names are sorted because the order across manufacturers is not checked.
        forma.chkAutoRun.Checked = true;
        UserSettings.Default.Reload();
        Assert.True(UserSettings.Default.GlobalAutoRunEnabled);
        Assert.Equal(new[] { "F9-Druga", "F9-Prva" }, StateClass.ScheduledConfigs.Select(c => c.ConfigName).OrderBy(n => n));

        // A config that has run since the start is not scheduled again when the next form starts.
        Assert.Same(prva, StateClass.TryStartNext(TipVageEnum.Bizerba));
        StateClass.Complete(prva);
        StateClass.ClearScheduledConfigs();
        forma.Close();
        // Auto-run is still saved as on, so the new form schedules on opening and skips F9-Prva,
        // which has already run.
        Otvori(configs);
        Assert.Equal("F9-Druga", Assert.Single(StateClass.ScheduledConfigs).ConfigName);
    }

    [Fact]
    public void PreglednikLoga_PrikazujeZapiseIBriseIh()
    {
        var forma = Otvori();

        // The message reaches the store through the sink; the viewer shows it only after UI
        // messages are pumped, hence Cekaj.
        Log.Information("Poruka za preglednik");
        TestOkolina.Cekaj(() => forma.txtLog.Text.Contains("Poruka za preglednik"));

        forma.btnOcistiLog.PerformClick();
        TestOkolina.Cekaj(() => forma.txtLog.Text == "");
    }
}
