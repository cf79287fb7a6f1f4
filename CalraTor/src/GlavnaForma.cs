/*
 * Lists scale configurations, queues them through StateClass and runs them at most one per
 * manufacturer, while mirroring the shared log store in a text box. The constructor fills the grid
 * with one row per config and, if global auto-run is saved as on, queues the eligible configs. A
 * one-second timer asks StateClass for the next config of each manufacturer and pings its scales
 * asynchronously. Every finished job calls Complete, which frees its manufacturer for later ticks.
 * The log box is redrawn only when the store's version changes.
 */
using CalraTor.Properties;
using Serilog;
using WelmeLor;
using WelmeLor.Models;

namespace CalraTor;

/// <summary>
/// Glavni prozor: popis konfiguracija vaga, zakazivanje i izvođenje poslova (jedan posao po
/// proizvođaču) te pregled zadnjih zapisa loga.
/// </summary>
public partial class GlavnaForma : Form
{
    /// <summary>
    /// Only these types are polled on each tick, so a config of any other type is never started
    /// here.
    /// </summary>
    private static readonly TipVageEnum[] TipoviVaga = { TipVageEnum.Bizerba, TipVageEnum.MettlerToledo };

    private readonly List<VagaConfigModel> _vagaConfigs;
    /// <summary>
    /// Version last drawn in txtLog; OsvjeziLog skips redrawing while the snapshot's version equals
    /// it.
    /// </summary>
    private long _prikazanaVerzijaLoga = -1;

    public GlavnaForma(List<VagaConfigModel> vagaConfigs)
    {
        _vagaConfigs = vagaConfigs;
        InitializeComponent();

        foreach (var config in vagaConfigs)
        {
            var red = gridKonfiguracije.Rows.Add(config.Naziv, config.TipVage, config.Active ? "Da" : "Ne",
                config.AutoRun ? "Da" : "Ne", config.Vage?.Count ?? 0, "");
            // The row's Tag keeps the config so the schedule button and OsvjeziStanje can read it
            // back.
            gridKonfiguracije.Rows[red].Tag = config;
        }

        chkAutoRun.Checked = UserSettings.Default.GlobalAutoRunEnabled;
        // The handler is attached only after the saved value is loaded, so loading it neither
        // saves settings again nor schedules twice; the schedule is done explicitly below.
        chkAutoRun.CheckedChanged += chkAutoRun_CheckedChanged;
        if (chkAutoRun.Checked)
            ZakaziAutomatske();
        OsvjeziStanje();
    }

    private void GlavnaForma_Load(object? sender, EventArgs e)
    {
        // Subscribed on Load because the handler calls BeginInvoke, which needs the window handle;
        // FormClosed unsubscribes.
        Program.LogStore.EntriesChanged += LogStore_EntriesChanged;
        OsvjeziLog();
        timer.Start();
    }

    private void GlavnaForma_FormClosed(object? sender, FormClosedEventArgs e)
    {
        timer.Stop();
        Program.LogStore.EntriesChanged -= LogStore_EntriesChanged;
    }

    private void btnZakazi_Click(object? sender, EventArgs e)
    {
        if (gridKonfiguracije.CurrentRow?.Tag is VagaConfigModel config)
            Zakazi(config);
        OsvjeziStanje();
    }

    private void btnOcistiRed_Click(object? sender, EventArgs e)
    {
        var uklonjeno = StateClass.ClearScheduledConfigs();
        Log.Information("Red čekanja očišćen, uklonjeno konfiguracija: {Uklonjeno}", uklonjeno);
        OsvjeziStanje();
    }

    private void btnOcistiLog_Click(object? sender, EventArgs e) => Program.LogStore.Clear();

    private void chkAutoRun_CheckedChanged(object? sender, EventArgs e)
    {
        UserSettings.Default.GlobalAutoRunEnabled = chkAutoRun.Checked;
        UserSettings.Default.Save();
        if (chkAutoRun.Checked)
            ZakaziAutomatske();
        OsvjeziStanje();
    }

    /// <summary>
    /// The task is discarded, so ticks never wait for running jobs.
    /// </summary>
    private void timer_Tick(object? sender, EventArgs e) => _ = PokreniSljedece();

    /// <summary>
    /// Pokreće prvu zakazanu konfiguraciju svakog slobodnog proizvođača. Vraća zadatak koji završava
    /// kad završe svi tada pokrenuti poslovi.
    /// </summary>
    internal Task PokreniSljedece()
    {
        var poslovi = new List<Task>();
        foreach (var tipVage in TipoviVaga)
        {
            // Null means nothing is started for this manufacturer on this tick.
            var config = StateClass.TryStartNext(tipVage);
            if (config != null)
                poslovi.Add(IzvediAsync(config));
        }
        OsvjeziStanje();
        // With both manufacturers free and queued, two jobs run and this completes when both
        // finish; with none it completes at once.
        return Task.WhenAll(poslovi);
    }

    private static async Task IzvediAsync(VagaConfigModel config)
    {
        try
        {
            Log.Information("Pokrenuta konfiguracija {Naziv}", config.Naziv);
            var uspjeh = await new PingHelper().PingajVage(config);
            Log.Information("Konfiguracija {Naziv} završena: {Rezultat}", config.Naziv,
                uspjeh ? "sve aktivne vage se javljaju" : "neke vage se ne javljaju");
        }
        finally
        {
            // Runs even if pinging throws, so the manufacturer never stays marked busy.
            StateClass.Complete(config);
        }
    }

    private void ZakaziAutomatske()
    {
        // Only configs never started so far are queued, so turning auto-run on again skips ones
        // that already ran.
        foreach (var config in _vagaConfigs.Where(c => c.Active && c.AutoRun && StateClass.GetLastRunStartedUtc(c) == null))
            Zakazi(config);
    }

    private static void Zakazi(VagaConfigModel config)
    {
        if (!StateClass.TrySchedule(config, out var vecZakazana, out var proizvodjacRadi))
            Log.Warning("Konfiguracija {Naziv} nije zakazana: tip vage {TipVage} nije podržan", config.Naziv, config.TipVage);
        else if (vecZakazana)
            Log.Information("Konfiguracija {Naziv} je već zakazana ili se izvodi", config.Naziv);
        else if (proizvodjacRadi)
            Log.Information("Konfiguracija {Naziv} je zakazana i čeka da završi posao koji se izvodi za {TipVage}", config.Naziv, config.TipVage);
        else
            Log.Information("Konfiguracija {Naziv} je zakazana", config.Naziv);
    }

    private void OsvjeziStanje()
    {
        // Rebinding on every refresh makes the grids show StateClass's current lists.
        gridIzvodiSe.DataSource = StateClass.RunningConfigs;
        gridNaCekanju.DataSource = StateClass.ScheduledConfigs;
        lblStanje.Text = $"Bizerba: {(StateClass.PunimBizerba ? "radi" : "slobodna")}   Mettler: {(StateClass.PunimMettler ? "radi" : "slobodna")}";
        foreach (DataGridViewRow red in gridKonfiguracije.Rows)
        {
            var zadnje = StateClass.GetLastRunStartedUtc((VagaConfigModel)red.Tag);
            // The start time is kept in UTC and shown in local time; the cell is empty when the
            // config never started.
            red.Cells[colZadnjePokretanje.Index].Value = zadnje?.ToLocalTime().ToString("dd.MM.yyyy. HH:mm:ss") ?? "";
        }
    }

    // Store javlja promjene s niti koja logira, pa se prikaz osvježava na niti prozora.
    private void LogStore_EntriesChanged(object? sender, EventArgs e) => BeginInvoke(new Action(OsvjeziLog));

    private void OsvjeziLog()
    {
        var (verzija, zapisi) = Program.LogStore.GetSnapshot();
        // Several queued change events redraw only once per new version.
        if (verzija == _prikazanaVerzijaLoga)
            return;

        _prikazanaVerzijaLoga = verzija;
        txtLog.Text = string.Join(Environment.NewLine, zapisi.Select(z => z.Message));
        // Moving the caret to the end scrolls the box to the newest entry.
        txtLog.SelectionStart = txtLog.TextLength;
        txtLog.ScrollToCaret();
    }
}
