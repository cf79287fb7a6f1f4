/*
 * Covers how Program sets up the per-user settings file and how TipVage strings in configuration
 * map to TipVageEnum.
 */
using System.Text;
using Microsoft.Extensions.Configuration;
using WelmeLor.Models;

namespace CalraTor.Tests;

public class ProgramTests
{
    [Fact]
    public void EnsureUserAppSettings_KopiraDefaultIliStaruDatotekuINePrepisujePostojecu()
    {
        // Under Mono, LocalApplicationData follows XDG_DATA_HOME.
        var korijen = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        // Kept so the finally block can restore the variable for the tests that follow.
        var staroXdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        var defaultPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", korijen);
        try
        {
            // The first call copies the default appsettings.json from the app folder into
            // "<name>.UserData" under the data folder.
            var userPath = Program.EnsureUserAppSettings("Prvi");
            Assert.Equal(Path.Combine(korijen, "Prvi.UserData", "appsettings.json"), userPath);
            Assert.Equal(File.ReadAllText(defaultPath), File.ReadAllText(userPath));

            File.WriteAllText(userPath, "{\"korisnik\":1}");
            // An existing user file is kept and not overwritten.
            Program.EnsureUserAppSettings("Prvi");
            Assert.Equal("{\"korisnik\":1}", File.ReadAllText(userPath));

            // A file in a folder named just after the app is copied in place of the default.
            Directory.CreateDirectory(Path.Combine(korijen, "Stari"));
            File.WriteAllText(Path.Combine(korijen, "Stari", "appsettings.json"), "{\"stara\":1}");
            Assert.Equal("{\"stara\":1}", File.ReadAllText(Program.EnsureUserAppSettings("Stari")));

            // With the default moved aside and no older file, a new name throws
            // FileNotFoundException; the inner finally puts the default back so other tests still
            // find it.
            File.Move(defaultPath, defaultPath + ".bak");
            try
            {
                Assert.Throws<FileNotFoundException>(() => Program.EnsureUserAppSettings("Treci"));
            }
            finally
            {
                File.Move(defaultPath + ".bak", defaultPath);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", staroXdg);
            Directory.Delete(korijen, true);
        }
    }

    [Fact]
    public void VagaConfigs_TipVageSeMapiraKrozTypeConverter()
    {
        // The mapping ignores surrounding spaces and case and accepts the spelling "Bizzerba",
        // while an unknown name such as "Avery" becomes Nepoznato.
        const string json = "{\"VagaConfigs\":[{\"Naziv\":\"A\",\"TipVage\":\"Mettler Toledo\"},{\"Naziv\":\"B\",\"TipVage\":\" bizerba \"}," +
                            "{\"Naziv\":\"C\",\"TipVage\":\"Bizzerba\"},{\"Naziv\":\"D\",\"TipVage\":\"Avery\"}]}";
        var configuration = new ConfigurationBuilder().AddJsonStream(new MemoryStream(Encoding.UTF8.GetBytes(json))).Build();

        var configs = configuration.GetSection("VagaConfigs").Get<List<VagaConfigModel>>();

        Assert.Equal(new[] { TipVageEnum.MettlerToledo, TipVageEnum.Bizerba, TipVageEnum.Bizerba, TipVageEnum.Nepoznato },
            configs!.Select(c => c.TipVage).ToArray());
    }
}
