using Ninject;
using Ninject.Modules;
using System;

namespace Plugin.SailPlay.App.DependencyInjection.Controllers
{
    public class NinjectController : IDisposable
    {
        private readonly NinjectModule Module;

        public IKernel Kernel { get; private set; }

        public NinjectController(NinjectModule modul)
        {
            Module = modul;
            ResetModule();
        }

        public void ResetModule()
        {
            // A new kernel is built on every reset; the previous kernel and its singletons are
            // disposed.
            Kernel?.Dispose();
            Kernel = new StandardKernel(Module);
        }

        /// <summary>
        /// The module passed in is not stored, so a later reset returns to the constructor's
        /// module.
        /// </summary>
        public void SetModule(NinjectModule ninjectModule)
        {
            Kernel?.Dispose();
            Kernel = new StandardKernel(ninjectModule);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the current kernel and the module from the constructor.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Kernel?.Dispose();
                Module?.Dispose();
            }
        }

        ~NinjectController()
        {
            Dispose(false);
        }
    }
}
