/*
 * Static service locator for the plugin. One NinjectController, built from PluginContextModule
 * when the class's static fields are initialized, holds the kernel. Every property resolves its
 * service from that kernel on each access instead of caching it, so whether two reads return the
 * same instance depends on the bindings in the loaded module. SetModule and ResetModule pass
 * straight to the controller to change what the kernel resolves.
 */
using System;

using Awesome.Iiko.ViewSession;

using Clients.MtsPremium.Interfaces;
using Clients.SailPlay.Interfaces;

using LazyCache;

using Microsoft.Extensions.Caching.Memory;

using Plugin.SailPlay.App.DependencyInjection.Controllers;
using Plugin.SailPlay.App.DependencyInjection.Modules;
using Plugin.SailPlay.App.Interfaces;

using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

using Ninject;
using Ninject.Modules;

namespace Plugin.SailPlay
{
    public static class PluginContext
    {
        /// <summary>
        /// Created once per AppDomain. Because it is readonly, module changes go through the
        /// controller and never replace it.
        /// </summary>
        private static readonly NinjectController Controller = new NinjectController(new PluginContextModule());

        public static IKernel Kernel => Controller.Kernel;

        public static ILog IikoLogger => Kernel.Get<ILog>();

        public static IAppCache AppCache => Kernel.Get<IAppCache>();

        public static ICredentials Credentials => Kernel.Get<ICredentials>();

        public static IServiceProvider Services => Kernel.Get<IServiceProvider>();

        public static ILicensingService Licensing => Kernel.Get<ILicensingService>();

        public static IOperationService Operations => Kernel.Get<IOperationService>();

        public static INotificationService Notifications => Kernel.Get<INotificationService>();

        public static IPluginIntegrationService Integration => Kernel.Get<IPluginIntegrationService>();

        public static IViewSession ViewSession => Kernel.Get<IViewSession>();

        public static IUserClient UserClient => Kernel.Get<IUserClient>();

        public static ISenderClient SenderClient => Kernel.Get<ISenderClient>();

        public static IPurchaseClient PurchaseClient => Kernel.Get<IPurchaseClient>();

        public static IPromocodeClient PromocodeClient => Kernel.Get<IPromocodeClient>();

        public static IPremiumClient PremiumClient => Kernel.Get<IPremiumClient>();

        /// <summary>
        /// Resolved on every access, e.g. by Plugin.Run to decide whether the cheque processor is
        /// registered.
        /// </summary>
        public static IPluginConfig Config => Kernel.Get<IPluginConfig>();

        public static IMtsConfig MtsConfig => Kernel.Get<IMtsConfig>();

        public static void ResetModule() => Controller.ResetModule();

        public static void SetModule(NinjectModule module) => Controller.SetModule(module);

        public static void Initialize() { }
    }
}
