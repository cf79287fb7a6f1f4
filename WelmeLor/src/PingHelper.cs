/*
 * Checks whether scales answer an ICMP ping. PingajVage pings each active scale in a config one
 * after another through PingajVagu, which tries one address up to three times with a one-second
 * timeout. Results are logged with Serilog and returned as booleans.
 */
using System.Net.NetworkInformation;
using WelmeLor.Models;
using Serilog;


namespace WelmeLor
{
public class PingHelper
{
public async Task<bool> PingajVage(VagaConfigModel config)
{
Log.Information("Starting ping for vaga {VagaId}", config.Naziv);
try
{
// Every active scale is pinged; the config succeeds only when each one answered.
var sveSeJavljaju = true;
// The loop keeps going after a failure, so every scale that does not answer is logged.
foreach (var vaga in config.Vage.Where(v => v.Active))
{
if (!await PingajVagu(vaga))
sveSeJavljaju = false;
}
if (!sveSeJavljaju)
{
Log.Error("Ping failed for vaga {VagaId}", config.Naziv);
return false;
}
Log.Warning("Ping successful for vaga {VagaId}", config.Naziv);
return true;
}
catch (Exception ex)
{
Log.Error(ex, "Ping failed for vaga {VagaId}", config.Naziv);
return false;
}
}
public async Task<bool> PingajVagu(VagaModel? vaga)
{
System.Net.IPAddress? ipVage;

// An address that cannot be parsed returns false at once, with no ping sent.
if (!System.Net.IPAddress.TryParse(vaga.IpAdresa, out ipVage))
{
    Serilog.Log.Warning( $"Vaga na {vaga.Opis}  ima neispravni IP adresu: {vaga.IpAdresa} ");
    return false; // Neispravan IP addresa
}
int attempt = 1;
// A failed reply or a thrown exception both move on to the next attempt. The first success returns
// true, and three misses return false.
while (attempt <= 3)
{
try
{
using (Ping pingSender = new Ping())
{
PingReply reply = await pingSender.SendPingAsync(ipVage, 1000); // 1000ms


if (reply.Status != IPStatus.Success)
{
    Serilog.Log.Warning( $"Nisam propingao vagu na {vaga.Opis} IP adresa: {ipVage} {reply.Status}. Pokušaj {attempt}/3");
}
if (reply.Status == IPStatus.Success)
{
Serilog.Log.Information( $"Vaga IP: {vaga.IpAdresa} na poziciji {vaga.Opis} pingana RoundTripTime:{reply.RoundtripTime}");
return true;
}
}
}
catch (Exception ex)
{
Serilog.Log.Error(ex,  $"Excetpion kod pinganja vage na {vaga?.Opis}  IP: {vaga?.IpAdresa??"xxx"}. Pokušaj {attempt}/3");
}
attempt++;
}
return false;
}

}
}
