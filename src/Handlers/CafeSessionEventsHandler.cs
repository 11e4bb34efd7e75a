using System;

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
            _subscription = PluginContext.Notifications.SubscribeOnCafeSessionOpened(PluginContext.ResetModule);
        }

        public void Dispose() => _subscription?.Dispose();
    }
}
