/*
 * Registers the plugin's services in a Ninject kernel: front API objects taken from
 * Resto.Front.Api.PluginContext, a per-kernel cache and view session, and the SailPlay and MTS
 * clients. The config bindings look up a one-minute cache on every resolve, while the clients are
 * singletons that read config once, at their first resolve in a kernel.
 */
using Awesome.Iiko.ViewSession;
using Awesome.Iiko.ViewSession.Enums;
using Clients.MtsPremium.Clients;
using Clients.MtsPremium.Interfaces;
using Clients.MtsPremium.Models;
using Clients.SailPlay.Clients;
using Clients.SailPlay.Interfaces;
using LazyCache;
using Ninject.Modules;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Interfaces;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using System;

namespace Plugin.SailPlay.App.DependencyInjection.Modules
{
    public class PluginContextModule : NinjectModule
    {
        public override void Load()
        {
            // Each kernel gets a store of its own; the parameterless CachingService shares one static
            // store, which would keep cached settings across a module reset.
            Bind<LazyCache.IAppCache>().ToMethod(context => new LazyCache.CachingService(new LazyCache.Providers.MemoryCacheProvider(new Microsoft.Extensions.Caching.Memory.MemoryCache(new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions())))).InSingletonScope();
            // No scope is given, so these bindings are transient and read the PluginContext
            // property anew on each resolve.
            Bind<ILog>().ToMethod(context => Resto.Front.Api.PluginContext.Log);
            // Being transient, every resolve of ICredentials runs a new PIN authentication.
            Bind<Resto.Front.Api.Data.Security.ICredentials>().ToMethod(context => Resto.Front.Api.PluginContext.Operations.AuthenticateByPin(Consts.IikoUserPin));
            Bind<IServiceProvider>().ToMethod(context => Resto.Front.Api.PluginContext.Services);
            Bind<IOperationService>().ToMethod(context => Resto.Front.Api.PluginContext.Operations);
            Bind<INotificationService>().ToMethod(context => Resto.Front.Api.PluginContext.Notifications);
            Bind<IPluginIntegrationService>().ToMethod(context => Resto.Front.Api.PluginContext.Integration);
            // Singleton, so every consumer within one kernel shares the same session.
            Kernel.Bind<IViewSession>().ToMethod(context => new ViewSession(ProcessAttachingType.None)).InSingletonScope();

            SailPlayClientsLoad();
            MtsClientsLoad();
        }

        private void SailPlayClientsLoad()
        {
            Kernel.Bind<IPluginConfig>().ToMethod(context =>
            {
                // PluginConfigHelper.Load runs only when the entry is missing or more than one
                // minute old; otherwise the cached object comes back.
                var config = PluginContext.AppCache.GetOrAdd(nameof(PluginConfig), PluginConfigHelper.Load, DateTimeOffset.Now.AddMinutes(1));
                // Outside the ru-RU UI culture, MTS Premium is forced off on the returned config,
                // whatever the loaded setting says.
                if (CultureHelper.GetUICultureKey() != "ru-RU")
                {
                    config.EnabledMtsPremium = false;
                }
                return config;
            });
            // Built once per kernel from the config current at first resolve; later config changes
            // reach these clients only after the kernel is rebuilt.
            Kernel.Bind<IUserClient>().ToMethod(context => new UserClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
            Kernel.Bind<ISenderClient>().ToMethod(context => new SenderClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
            Kernel.Bind<IPurchaseClient>().ToMethod(context => new PurchaseClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
            Kernel.Bind<IPromocodeClient>().ToMethod(context => new PromocodeClient(PluginContext.Config.ToSailPlayConfig())).InSingletonScope();
        }

        private void MtsClientsLoad()
        {
            // Same one-minute caching as the plugin config, under its own key.
            Kernel.Bind<IMtsConfig>().ToMethod(context => PluginContext.AppCache.GetOrAdd(nameof(MtsConfig), MtsConfigHelper.Load, DateTimeOffset.Now.AddMinutes(1)));
            Kernel.Bind<IPremiumClient>().ToMethod(context => new PremiumClient(PluginContext.MtsConfig, PluginContext.AppCache)).InSingletonScope();
        }
    }
}
