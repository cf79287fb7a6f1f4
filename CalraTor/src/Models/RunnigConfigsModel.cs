/*
 * Holds ConfigName, TipVage and PokrenutaU for display lists; the constructor treats a default
 * DateTime as unset and puts the current local time in its place.
 */
using WelmeLor.Models;

namespace CalraTor.Models
{
    public class RunnigConfigsModel
    {
        public DateTime PokrenutaU { get; set; } = DateTime.Now;
        public string ConfigName { get; set; }
        public TipVageEnum TipVage { get; set; }

        public RunnigConfigsModel(string configName, TipVageEnum tipVage, DateTime pokrenutaU = default)
        {
            ConfigName = configName;
            TipVage = tipVage;
            PokrenutaU = pokrenutaU == default ? DateTime.Now : pokrenutaU;
        }
    }
}
