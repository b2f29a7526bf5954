using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SeldaBex.Modules.Launcher.ViewModels
{
    /// <summary>
    /// VM для вьюхи о программе
    /// </summary>
    public class AboutViewModel: BindableBase
    {
        private string _version;
        public string Version
        {
            get => _version;
            set { SetProperty(ref _version, value); }
        }

        public AboutViewModel()
        {
            // Read once at construction; the property never changes afterwards.
            Version = GetLauncherVersion();
        }

        /// <summary>
        /// Возвращает версию запущенного лаунчера
        /// </summary>
        private string GetLauncherVersion()
        {
            //берем версию из запущенного приложения, а не из библиотеки LauncherCoreLibrary
            //иначе версия может быть неправильно стянута если лаунчер обновился до более новой версии
            //но запущен процесс из старого запущенного ранее процесса
            try
            {
                var assembly = Assembly.GetEntryAssembly();
                if (assembly == null)
                    return "1.0.0.0";

                // Location may point to a .dll host; ChangeExtension switches it to the matching
                // .exe so the file version of the running launcher is read.
                return FileVersionInfo
                    .GetVersionInfo(Path.ChangeExtension(assembly.Location, "exe"))
                    .FileVersion;
            }
            catch
            {
                // Any failure reading the file version, such as a missing .exe, yields the same
                // fallback rather than failing construction.
                return "1.0.0.0";
            }
        }
    }
}
