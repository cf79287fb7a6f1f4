/*
 * Tests StateClass's queue and its one-running-config-per-manufacturer slot; the constructor
 * clears state left over by other tests.
 */
using WelmeLor.Models;

namespace CalraTor.Tests;

public class StateClassTests
{
    public StateClassTests() => TestOkolina.ResetirajStanje();

    [Fact]
    public void PokrenutaKonfiguracijaJeDuplikat()
    {
        var a = TestOkolina.Konfiguracija("S1-A", TipVageEnum.Bizerba);
        StateClass.TrySchedule(a, out _, out _);
        Assert.Same(a, StateClass.TryStartNext(TipVageEnum.Bizerba));

        // Scheduling a config that is already running still returns true, but sets the duplicate
        // flag and adds nothing to the queue.
        Assert.True(StateClass.TrySchedule(a, out var vecZakazana, out _));
        Assert.True(vecZakazana);
        Assert.Empty(StateClass.ScheduledConfigs);
    }

    [Fact]
    public void RedProizvodjacaIdePoRedu_JedanPoJedan_ICompleteOslobadjaProizvodjaca()
    {
        var a = TestOkolina.Konfiguracija("S2-A", TipVageEnum.MettlerToledo);
        var b = TestOkolina.Konfiguracija("S2-B", TipVageEnum.MettlerToledo);
        var c = TestOkolina.Konfiguracija("S2-C", TipVageEnum.Bizerba);
        foreach (var config in new[] { a, b, c })
            StateClass.TrySchedule(config, out _, out _);

        // While A runs, TryStartNext for MettlerToledo returns null even though B waits, yet
        // Bizerba's C starts on its own.
        Assert.Same(a, StateClass.TryStartNext(TipVageEnum.MettlerToledo));
        Assert.True(StateClass.PunimMettler);
        Assert.Null(StateClass.TryStartNext(TipVageEnum.MettlerToledo));
        Assert.Same(c, StateClass.TryStartNext(TipVageEnum.Bizerba));

        // Complete clears the flag and frees the slot, so B, next in order, starts.
        StateClass.Complete(a);
        Assert.False(StateClass.PunimMettler);
        Assert.Same(b, StateClass.TryStartNext(TipVageEnum.MettlerToledo));
    }
}
