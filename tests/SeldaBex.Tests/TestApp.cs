using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.Impls;
using Prism.Ioc;
using Prism.Modularity;
using Unity;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SeldaBex.Tests
{
    /// <summary>
    /// The container as the app joins it: the core services, the base URIs, then the modules'
    /// registrations. Linux has no registry and no WMI, so ISaverLoader and IDeviceInfoService are
    /// doubles. Each app works in a folder of its own.
    /// </summary>
    internal sealed class TestApp : IDisposable
    {
        public UnityContainerExtension Container { get; } = new UnityContainerExtension(new UnityContainer());
        public MemorySaverLoader Saver { get; } = new MemorySaverLoader();
        public FakeDeviceInfo Device { get; } = new FakeDeviceInfo();
        public string Folder { get; }
        private readonly string _previousFolder = Environment.CurrentDirectory;

        public TestApp(string apiBaseUri = "http://127.0.0.1:9", string contentBaseUri = "http://127.0.0.1:9/content",
            string folder = null)
        {
            // A folder given again is a second start of the same installation.
            Folder = folder ?? Path.Combine(Path.GetTempPath(), "seldabex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            Container.RegisterInstance(apiBaseUri, "ApiBaseUri");
            Container.RegisterInstance(contentBaseUri, "ContentBaseUri");
            Container.RegisterInstance(CultureInfo.GetCultureInfo("en-US"));
            Container.RegisterInstance<ISaverLoader>(Saver);
            Container.RegisterInstance<IDeviceInfoService>(Device);
            Container.RegisterSingleton<IEncriptionService, EncriptionService>();
        }

        public TestApp With(params IModule[] modules)
        {
            foreach (var module in modules)
                module.RegisterTypes(Container);
            return this;
        }

        public T Resolve<T>() => Container.Resolve<T>();

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousFolder;
        }
    }

    internal sealed class MemorySaverLoader : ISaverLoader
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public string GetKeyValue(string propertyKey) => Values.TryGetValue(propertyKey, out var value) ? value : null;
        public void SetKeyValue(string propertyKey, string value) => Values[propertyKey] = value;
    }

    internal sealed class FakeDeviceInfo : IDeviceInfoService
    {
        public string Id { get; set; } = "device-1";
        public string OldId { get; set; } = "old-device-1";
        public string GetDeviceUniqueIdentifier() => Id;
        public string GetOldUniqueIdentifier() => OldId;
        public string GetDeviceName() => "TEST-PC";
        public string GetProcessorName() => "Test CPU";
        public string GetGraphicDeviceName() => "Test GPU";
        public string GetMemSize() => "16 GB";
        public string GetOperSystem() => "Test OS";
    }
}
