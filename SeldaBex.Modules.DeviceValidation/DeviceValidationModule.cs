/*
 * Registers the device validation service and the validation view with its view model, so Prism
 * can build them when navigating to that view.
 */
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Views;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using SeldaBex.Modules.DeviceValidation.Services;
using SeldaBex.Modules.DeviceValidation.ViewModels;
using Serilog;
using Unity;

namespace SeldaBex.Modules.DeviceValidation
{
    public class DeviceValidationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // As a singleton, every resolution, including the view model's constructor, gets the
            // same service instance.
            containerRegistry.RegisterSingleton<DeviceValidationService>();
            containerRegistry.RegisterForNavigation<Views.ValidateDeviceView, ValidateDeviceViewModel>();
        }
    }
}
