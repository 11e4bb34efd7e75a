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
            // A new kernel is built on every reset; the previous kernel is not disposed here.
            Kernel = new StandardKernel(Module);
        }

        /// <summary>
        /// The module passed in is not stored, so a later reset returns to the constructor's
        /// module.
        /// </summary>
        public void SetModule(NinjectModule ninjectModule)
        {
            Kernel = new StandardKernel(ninjectModule);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the module from the constructor is disposed, not the kernels built from it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Module?.Dispose();
            }
        }

        ~NinjectController()
        {
            Dispose(false);
        }
    }
}
