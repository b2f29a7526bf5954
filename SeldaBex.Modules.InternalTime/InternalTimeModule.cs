using SeldaBex.Modules.InternalTime.Service;
using LauncherCoreLibrary.Services.InternalTime;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.InternalTime
{
    public class InternalTimeModule : IModule
    {

        #region Implementation of IModule

        /// <summary>
        /// Notifies the module that it has be initialized.
        /// </summary>
        /// 
        /// <param name="containerProvider"></param>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Registers the <see cref="T:Prism.Ioc.IContainerRegistry" /> types required by the Module.
        /// </summary>
        /// 
        /// <param name="containerRegistry"></param>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Registered as a singleton because each instance starts its own endless polling loop
            // and begins with a zero offset. A second instance would add a loop and report a
            // different corrected time.
            containerRegistry.RegisterSingleton<IInternalTimeService, InternalTimeService>();
        }

        #endregion

    }
}
