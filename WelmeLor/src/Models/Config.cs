using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;

namespace WelmeLor.Models
{
    /// <summary>
    /// One product entry sent to the scales.
    /// </summary>
    public class PluModel
    {
        public int Plu { get; set; }
        public string Naziv { get; set; }
        public decimal Cijena { get; set; }
        public bool Komadni { get; set; }
        /// <summary>
        /// Rok upotrebe u danima. Npr 30 znači da je rok upotrebe 30 dana od datuma proizvodnje.
        /// </summary>
        public int RokUpotrebeUDanima { get; set; }
        /// <summary>
        /// Defaults to group 1 when the source gives no group.
        /// </summary>
        public int ProizvodnaGrupa { get; set; } = 1;
    }
    public class VagaConfigModel
    {
        public TipVageEnum TipVage { get; set; } // 0= Bizerba, 1= Mettler Toledo
        public bool Active { get; set; } = true;
        public string Naziv { get; set; } = "Bizerba"; // Naziv vage, može bilo što

        /// <summary>
        /// Odjel u kojem su artikli, tj. maska vage.
        /// </summary>
        public int Odjel { get; set; } = 1;
        public int TestniPluArtikal { get; set; } = 55555;
        /// <summary>
        /// With PluDuzina 5 and prefix 28, PLU 1 is written as 28 followed by 00001.
        /// </summary>
        public int PluDuzina { get; set; } = 5; // Broj znamenki u pluu, 5 = 28 00001, 6 = 28 000001, 7 = 28 0000001
        public int PluTezinskiPrefix { get; set; } = 28; // Prefix za PLU tezinkih artikala, npr 28 znači da se za tezinsku robu koristi prefix 28 pa 4 znamenke za PLU
        public int PluKomadniPrefix { get; set; } = 28; // Prefix za PLU komadih artikala, npr 28 znači da se za komadnu robu koristi prefix 28 pa 4 znamenke za PLU
        public string WriteEncoding { get; set; } = "windows-1250"; // Encoding za upis već za PLU.txt, može biti windows-1250 ili utf-8. Konkretno mene naš program ne treba nikada

        public string ReadEncoding { get; set; } = "windows-1250"; // Encoding za čitanje, može biti windows-1250 ili utf-8

        /// <summary>
        /// Dodaju se testni artikli na početak i kraj PLU.txt datoteke, da se lakše utvrdi da je to Vegeov PLU jer aplikacija ne radi s defaultom bez testnih artikala.
        /// </summary>
        public bool InsertTestniArtikal { get; set; } = true;

        public string PluTxtLokacija { get; set; } = @"C:\VagaData\vagadata_plst.txt";
        public bool AutoRun { get; set; } = true;
        public bool UseBizerbaPlst { get; set; } = true;
        public bool RewritePluTxt { get; set; } = true;

        /// <summary>
        /// Koristimo prefix + plst_d.if, pa npr C:\VagaData\plst_d.if
        /// </summary>
        public string PlstDatoteka { get; set; } = "plst_d.if";

        public int SekundiZaCekanjeAplikacijeDaZavrsi { get; set; } = 120; // Koliko dugo čekati da se aplikacija za slanje PLU na vage završi

        /// <summary>
        /// Lower numbers log more; 5 turns logging off, 0 logs everything.
        /// </summary>
        public int LogLevel { get; set; } = 1;//"Razine: 5 - nema loga; 4 - greška; 3 - važne info; 2 - sve info; 1 - debug, 0 - verbose"

        /// <summary>
        /// Starts as an empty list, so code reading the scales never sees null unless it is set to
        /// null explicitly.
        /// </summary>
        public List<VagaModel> Vage { get; set; } = new List<VagaModel>();
    } // END OF CLASS
    public sealed class TipVageEnumTypeConverter : System.ComponentModel.EnumConverter
    {
        public TipVageEnumTypeConverter() : base(typeof(TipVageEnum)) { }

        /// <summary>
        /// Never throws for unrecognised input: non-string values and unmatched text both return
        /// Nepoznato instead of the base converter's exception.
        /// </summary>
        public override object? ConvertFrom(System.ComponentModel.ITypeDescriptorContext? context,
                                            System.Globalization.CultureInfo? culture,
                                            object? value)
        {
            // Ako je unesen string, pokušaj mapirati
            if (value is string s)
            {
                // Whitespace around the brand name is ignored, and matching is case-insensitive,
                // so " bizerba " maps to Bizerba.
                var v = s.Trim();

                if (v.Equals("Mettler", StringComparison.OrdinalIgnoreCase) ||
                    v.Equals("Mettler Toledo", StringComparison.OrdinalIgnoreCase) ||
                    v.Equals("MettlerToledo", StringComparison.OrdinalIgnoreCase))
                    return TipVageEnum.MettlerToledo;

                // The misspelling "Bizzerba" is accepted on purpose as Bizerba; any other text,
                // including an empty string, falls through to Nepoznato.
                if (v.Equals("Bizerba", StringComparison.OrdinalIgnoreCase) ||
                    v.Equals("Bizzerba", StringComparison.OrdinalIgnoreCase))
                    return TipVageEnum.Bizerba;
            }

            // Default kad nije "Bizerba" ni "Mettler...":
            return TipVageEnum.Nepoznato;
        }
    }

    /// <summary>
    /// The attribute makes TypeDescriptor-based readers use TipVageEnumTypeConverter, so scale
    /// brand text is turned into the enum through the name mapping above.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(TipVageEnumTypeConverter))]
    public enum TipVageEnum
    {
        /// <summary>
        /// The numeric values are fixed because TipVage documents 0 as Bizerba and 1 as Mettler
        /// Toledo; renumbering would change what stored numbers mean.
        /// </summary>
        Bizerba = 0, // 0= Bizerba
        MettlerToledo = 1, // Mettler Toledo
        Nepoznato = 2 // Nepoznato, default za sve ostalo, npr ako je unesen neki drugi tekst koji ne može mapirati na enum, defaultat će na ovaj
    }
    public class VagaModel
    {
        public int Rbr { get; set; }       // stari Tag VagaN
        public bool Active { get; set; }   // 1/0 ili true/false
        public bool Master { get; set; }   // ako treba (inače false)
        public string? Opis { get; set; }  // PC_VAGA_DESC
        public string? IpAdresa { get; set; } // 2018_07_17
    } // END OF CLASS
}
