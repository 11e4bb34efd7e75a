/*
 * Checks where plugin settings come from by deleting one source at a time and reading again. The
 * order is the saved XML in the fixture's configs directory, then config.json beside the assembly,
 * then the bundled base XML, then built-in defaults. Any fallback is written back as the saved
 * XML. Other tests check the same for MTS settings, and that a non-Russian UI culture turns
 * premium off when settings are read.
 */
using System.IO;
using Clients.MtsPremium.Models;
using Plugin.SailPlay.App.Models;
using Xunit;

namespace Plugin.SailPlay.Tests
{
    public class SettingsTests
    {
        private static readonly string PluginDirectory = Path.GetDirectoryName(typeof(PluginContext).Assembly.Location);

        [Fact]
        public void SettingsComeFromSavedXmlThenOldJsonThenBundledBaseThenDefaults()
        {
            // The fixture saves PinCode 1111, so each later value shows which source was read.
            using var fixture = new PluginFixture(config => config.PinCode = 1111);
            var saved = Path.Combine(fixture.ConfigsDirectory, "sail_play_plugin_config.xml");
            var oldJson = Path.Combine(PluginDirectory, "config.json");
            var bundledBase = Path.Combine(PluginDirectory, "base.sail_play_plugin_config.xml");
            try
            {
                File.WriteAllText(oldJson, "{ \"PinCode\": 2222 }");
                // The old JSON now holds 2222, yet the saved XML still wins.
                Assert.Equal(1111, ReadConfig().PinCode);

                File.Delete(saved);
                Assert.Equal(2222, ReadConfig().PinCode);
                Assert.Contains("<PinCode>2222</PinCode>", File.ReadAllText(saved));

                File.Delete(saved);
                File.Delete(oldJson);
                File.WriteAllText(bundledBase, "<PluginConfig><PinCode>3333</PinCode></PluginConfig>");
                Assert.Equal(3333, ReadConfig().PinCode);
                Assert.Contains("<PinCode>3333</PinCode>", File.ReadAllText(saved));

                File.Delete(saved);
                File.Delete(bundledBase);
                var defaults = ReadConfig();
                Assert.Equal(0, defaults.PinCode);
                Assert.False(defaults.EnabledBonusWriteOff);
                // With no source left, the defaults are still saved as a file.
                Assert.True(File.Exists(saved));
            }
            finally
            {
                // Both files sit beside the test assembly, outside the fixture, so they are
                // removed even when an assertion fails.
                File.Delete(oldJson);
                File.Delete(bundledBase);
            }
        }

        [Fact]
        public void MtsSettingsWithoutAFileAreTheDefaultsWrittenOut()
        {
            using var fixture = new PluginFixture();
            var saved = Path.Combine(fixture.ConfigsDirectory, "mts_config.xml");
            Assert.Equal("cafe-1", PluginContext.MtsConfig.LocationId);

            File.Delete(saved);
            PluginContext.AppCache.Remove(nameof(MtsConfig));

            Assert.Equal(MtsConfig.Default.Server, PluginContext.MtsConfig.Server);
            Assert.True(File.Exists(saved));
        }

        [Fact]
        public void PremiumIsSwitchedOffOutsideRuRu()
        {
            using var fixture = new PluginFixture(uiCulture: "en-US");

            Assert.False(PluginContext.Config.EnabledMtsPremium);
            // The saved file still says true, so the culture switch is applied when settings are
            // read and is not written back.
            Assert.Contains("<EnabledMtsPremium>true</EnabledMtsPremium>", File.ReadAllText(Path.Combine(fixture.ConfigsDirectory, "sail_play_plugin_config.xml")));
        }

        private static App.Interfaces.IPluginConfig ReadConfig()
        {
            // The test relies on dropping the cached entry so that the next Config read goes back
            // to the files.
            PluginContext.AppCache.Remove(nameof(PluginConfig));
            return PluginContext.Config;
        }
    }
}
