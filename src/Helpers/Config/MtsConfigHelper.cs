/*
 * Loads the MTS Premium settings from an XML file in the host's config directory. If that file is
 * missing, it falls back to a base XML file beside the plugin assembly, and then to
 * MtsConfig.Default. Whenever a fallback is used, Save writes the result into the config
 * directory, so the next Load reads it from there. The value parsed from an existing file is
 * returned without a null fallback.
 */
using Plugin.SailPlay.App.Extensions;
using System.IO;
using System.Reflection;

namespace Plugin.SailPlay.App.Helpers.Config
{
    internal static class MtsConfigHelper
    {
        #region Private - Fields

        private const string BaseConfigFileName = "base.mts_config.xml";

        private const string MtsConfigFileName = "mts_config.xml";

        #endregion Private - Fields

        #region Public - Methods

        /// <summary>
        /// Загрузить конфиг
        /// </summary>
        /// <returns></returns>
        public static Clients.MtsPremium.Models.MtsConfig Load()
        {
            var mtsConfigPath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), MtsConfigFileName);
            var mtsConfig = Clients.MtsPremium.Models.MtsConfig.Default;

            if (File.Exists(mtsConfigPath))
            {
                mtsConfig = File.ReadAllText(mtsConfigPath).FromXml<Clients.MtsPremium.Models.MtsConfig>();

                return mtsConfig;
            }

            // The base file is looked up in the folder of the executing plugin assembly, not in
            // the host's config directory.
            mtsConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);

            if (File.Exists(mtsConfigPath))
            {
                mtsConfig = File.ReadAllText(mtsConfigPath).FromXml<Clients.MtsPremium.Models.MtsConfig>();

                Save(mtsConfig);

                return mtsConfig;
            }

            Save(mtsConfig);

            return mtsConfig;
        }

        /// <summary>
        /// Сохранить конфиг
        /// </summary>
        /// <param name="config"></param>
        public static void Save(Clients.MtsPremium.Models.MtsConfig config)
        {
            // Replaces any existing file of that name with the XML form of the given config.
            File.WriteAllText(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), MtsConfigFileName), config.ToXml());
        }

        #endregion Public - Methods
    }
}
