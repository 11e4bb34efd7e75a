/*
 * Builds a separate environment for each test. This covers a fresh configs directory under the
 * temp path, copies of the SailPlay and MTS data files, plug-in and MTS settings written as XML, a
 * host with a plug-in user and two products, and a reset plug-in module. Tests create one per test
 * with using, so Dispose resets the module again and deletes the directory.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Clients.MtsPremium.Models;
using Plugin.SailPlay;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.SailPlay.Tests
{
    /// <summary>
    /// A stand-in host with a configs directory of its own, settings pointing at fresh copies of the
    /// stand-in services' data, and the plug-in's module started afresh.
    /// </summary>
    public sealed class PluginFixture : IDisposable
    {
        public const string Phone = "79001234567";
        public const string Card = "1234567890";
        public static readonly Guid CappuccinoId = Guid.Parse("6f1c1a52-8b0e-4c55-9c36-3c6e2f0e6a01");
        public static readonly Guid CheesecakeId = Guid.Parse("6f1c1a52-8b0e-4c55-9c36-3c6e2f0e6a02");

        public PluginFixture(Action<PluginConfig> configure = null, string uiCulture = "ru-RU")
        {
            // A new Guid per fixture keeps each test's configs and data copies apart.
            ConfigsDirectory = Path.Combine(Path.GetTempPath(), "sailplay-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigsDirectory);
            SailPlayData = CopyData("sailplay-data.json");
            MtsData = CopyData("mts-data.json");

            // Defaults are set first and the caller's configure action runs last, so it can
            // override any of them before the file is written.
            var config = PluginConfig.Default;
            config.SailPlayServer = SailPlayData;
            config.UpdateServer = "http://127.0.0.1:9/";
            config.EnabledBonusWriteOff = true;
            config.PinCode = 1234;
            configure?.Invoke(config);
            WritePluginConfig(config);
            WriteXml("mts_config.xml", new MtsConfig { Server = MtsData, AuthorizationToken = "cafe-1-token", LocationId = "cafe-1" });

            Host = new FrontHost(ConfigsDirectory, uiCulture) { PrintToConsole = false }.Install();
            Host.AddUser("plugin", Consts.IikoUserPin);
            Host.AddProduct("Cappuccino", 200m, id: CappuccinoId);
            Host.AddProduct("Cheesecake", 300m, id: CheesecakeId);
            // Runs last, so the module is reset only once this fixture's settings and host are in
            // place.
            PluginContext.ResetModule();
        }

        public FrontHost Host { get; }

        public string ConfigsDirectory { get; }

        public string SailPlayData { get; }

        public string MtsData { get; }

        public Resto.Front.Api.Data.Orders.IOrder CreateOrder()
            => Host.CreateOrder((Host.TryGetProductById(CappuccinoId), 2m), (Host.TryGetProductById(CheesecakeId), 1m));

        public void WritePluginConfig(PluginConfig config) => WriteXml("sail_play_plugin_config.xml", config);

        private void WriteXml<T>(string fileName, T value)
        {
            using var writer = new StreamWriter(Path.Combine(ConfigsDirectory, fileName));
            new XmlSerializer(typeof(T)).Serialize(writer, value);
        }

        private string CopyData(string fileName)
        {
            var path = Path.Combine(ConfigsDirectory, fileName);
            // Tests that change service data change only this copy, not the files under the
            // output's data folder.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "data", fileName), path);
            return path;
        }

        public void Dispose()
        {
            PluginContext.ResetModule();
            Directory.Delete(ConfigsDirectory, true);
        }
    }
}
