/*
 * Keeps two boolean flags, both starting false, and an address string in static properties that
 * any caller can read or replace.
 */
namespace CalraTor
{
    public static class KlazaZaStanje
    {
        public static bool PunimBizerba { get; set; } = false;

        public static bool PunimMettler { get; set; } = false;
        public static string AdresaZaUpdate { get; set; } = "https://scale-updates.example/updates";
    }
}
