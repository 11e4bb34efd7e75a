using System;
using System.Collections.Generic;
using System.Threading;
using Plugin.SailPlay.App.Helpers;
using Serilog;

namespace Plugin.SailPlay.App.Workers
{
    /// <summary>
    /// The plug-in's background work: an update check at start and then every hour.
    /// </summary>
    public static class Workers
    {
        private static readonly TimeSpan UpdateCheckPeriod = TimeSpan.FromHours(1);

        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(new Timer(_ => CheckUpdate(), null, TimeSpan.Zero, UpdateCheckPeriod));
        }

        /// <summary>
        /// Shows a notification when the update server names another version than the running one;
        /// no answer shows nothing.
        /// </summary>
        public static void CheckUpdate()
        {
            try
            {
                var lastVersion = PluginVersionHelper.GetLastVersion(PluginContext.Config.UpdateServer, Plugin.ProjectName, Plugin.ReleaseType);

                if (string.IsNullOrWhiteSpace(lastVersion) || lastVersion == Plugin.ReleaseVersion)
                {
                    return;
                }

                Log.Information("A new version {LastVersion} of the plugin is available, {ReleaseVersion} is running.", lastVersion, Plugin.ReleaseVersion);
                PluginContext.Operations.AddNotificationMessage(string.Format(CultureHelper.GetCultureString("string_new_plugin_version_available"), lastVersion));
            }
            catch (Exception e)
            {
                Log.Error(e, "The update check failed: {ErrorMessage}", e.Message);
            }
        }
    }
}
