/*
 * Registers the languages service with the Prism container; initialization does nothing.
 */
using SeldaBex.Modules.Languages.Services;
using LauncherCoreLibrary.Services;
using Prism.Ioc;
using Prism.Modularity;

namespace SeldaBex.Modules.Languages
{
    public class LanguagesModule : IModule
    {
        // 模块初始化
        public void OnInitialized(IContainerProvider containerProvider)
        {

        }
        // 注册类型
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // As a singleton, every resolve of ILanguagesService shares one LanguagesService, so a
            // changed Language is seen by all consumers.
            containerRegistry.RegisterSingleton<ILanguagesService, LanguagesService>();
        }

    }
}
