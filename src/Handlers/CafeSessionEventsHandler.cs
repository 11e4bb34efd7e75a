using System;
using Clients.MtsPremium.Models;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// A new cafe session starts the plug-in's module afresh, so the shift reads fresh settings and
    /// clients.
    /// </summary>
    public sealed class CafeSessionEventsHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        public CafeSessionEventsHandler()
        {
            _subscription = PluginContext.Notifications.SubscribeOnCafeSessionOpened(OnCafeSessionOpened);
        }

        /// <summary>
        /// The settings are cached apart from the module (every cache service shares one store), so
        /// they are dropped before the module is started afresh.
        /// </summary>
        private static void OnCafeSessionOpened()
        {
            PluginContext.AppCache.Remove(nameof(PluginConfig));
            PluginContext.AppCache.Remove(nameof(MtsConfig));
            PluginContext.ResetModule();
        }

        public void Dispose() => _subscription?.Dispose();
    }
}
