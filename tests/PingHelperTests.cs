/*
 * Tests PingHelper: the loopback address answers, while a string that is not an address gives
 * false rather than an exception.
 */
using WelmeLor;
using WelmeLor.Models;

namespace CalraTor.Tests;

public class PingHelperTests
{
    [Fact]
    public async Task PingajVagu_LokalnaAdresaSeJavljaNeispravanTekstNe()
    {
        var ping = new PingHelper();
        Assert.True(await ping.PingajVagu(new VagaModel { Opis = "lokalna", IpAdresa = "127.0.0.1" }));
        Assert.False(await ping.PingajVagu(new VagaModel { Opis = "kriva", IpAdresa = "nije.adresa" }));
    }

    [Fact]
    public async Task PingajVage_IstinaSamoKadSeJaveSveAktivneVage()
    {
        var config = new VagaConfigModel
        {
            Naziv = "Ping",
            Vage = { new VagaModel { Active = true, IpAdresa = "127.0.0.1" }, new VagaModel { Active = false, IpAdresa = "nije.adresa" } }
        };
        Assert.True(await new PingHelper().PingajVage(config));

        // PingajVage checks only active scales, so the bad address fails the config only once it
        // is made active.
        config.Vage[1].Active = true;
        Assert.False(await new PingHelper().PingajVage(config));
    }
}
