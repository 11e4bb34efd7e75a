/*
 * Loads the plugin settings from the first source that exists: the XML file in the host's config
 * directory, an older JSON config beside the plugin assembly, a base XML file beside the assembly,
 * or PluginConfig.Default. A config read from a fallback source is written into the config
 * directory as XML by Save. This way a JSON config becomes XML on first load, and later loads read
 * only that file. A file that deserializes to null is replaced by the defaults.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Models;
using System.IO;
using System.Reflection;

namespace Plugin.SailPlay.App.Helpers.Config
{
    internal static class PluginConfigHelper
    {
        #region Private - Fields

        private const string BaseOldConfigFileName = "config.json";
        private const string BaseConfigFileName = "base.sail_play_plugin_config.xml";

        private const string PluginConfigFileName = "sail_play_plugin_config.xml";

        #endregion Private - Fields

        #region Public - Methods

        /// <summary>
        /// Загрузить конфиг
        /// </summary>
        /// <returns></returns>
        public static PluginConfig Load()
        {
            var pluginConfigPath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), PluginConfigFileName);
            var pluginConfig = PluginConfig.Default;

            if (File.Exists(pluginConfigPath))
            {
                pluginConfig = File.ReadAllText(pluginConfigPath).FromXml<PluginConfig>() ?? PluginConfig.Default;

                return pluginConfig;
            }

            // The JSON file is checked before the base XML file, so when both sit beside the
            // assembly the JSON settings are used.
            pluginConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseOldConfigFileName);

            if (File.Exists(pluginConfigPath))
            {
                pluginConfig = File.ReadAllText(pluginConfigPath).FromJson<PluginConfig>() ?? PluginConfig.Default;

                Save(pluginConfig);

                return pluginConfig;
            }

            pluginConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);

            if (File.Exists(pluginConfigPath))
            {
                pluginConfig = File.ReadAllText(pluginConfigPath).FromXml<PluginConfig>() ?? PluginConfig.Default;

                Save(pluginConfig);

                return pluginConfig;
            }

            // With no file found anywhere, the defaults are saved as they are, for example with
            // bonus write-off off and MTS Premium on.
            Save(pluginConfig);

            return pluginConfig;
        }

        /// <summary>
        /// Сохранить конфиг
        /// </summary>
        /// <param name="config"></param>
        private static void Save(PluginConfig config)
        {
            // Overwrites the config file in the host's config directory; Load calls it for every
            // fallback source.
            File.WriteAllText(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), PluginConfigFileName), config.ToXml());
        }

        #endregion Public - Methods
    }
}
