using System;
using System.Diagnostics;
using System.IO;
using LauncherCoreLibrary.Services.SelfUpdating;
using SeldaBex.Modules.SelfUpdating.Models;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// The launcher package fetched from the content server and installed over the old files.
    /// </summary>
    public class SelfUpdateTests
    {
        [Fact]
        public void DownloadsTheLauncherPackageAndInstallsItKeepingReplacedFilesInOld()
        {
            using var server = Backend.Start();
            using var app = new TestApp(server.ApiBaseUri, server.ContentBaseUri);
            var info = app.Resolve<IUpdateInfoProvider>();
            var target = Path.Combine(app.Folder, "Launcher");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "SeldaBex.exe"), "old launcher");
            File.WriteAllText(Path.Combine(target, "settings.txt"), "mine");

            // The link as AppUpdater builds it; the classes SelfUpdatingModule registers.
            var downloader = new HttpUpdateDownloader();
            var package = downloader.DownloadPackage(string.Join("/", server.ContentBaseUri, info.PackageLink));
            Assert.True(downloader.IsCompleted);
            Assert.Equal(100, downloader.ProgessPercentage);
            new ZipUpdateInstaller().InstallUpdate(package, target);

            var built = Path.Combine(server.DataFolder, "content/Launcher/Package/1.0.0.0");
            Assert.Equal(File.ReadAllText(Path.Combine(built, "SeldaBex.exe")), File.ReadAllText(Path.Combine(target, "SeldaBex.exe")));
            Assert.True(File.Exists(Path.Combine(target, "version.txt")));
            Assert.Equal("old launcher", File.ReadAllText(Path.Combine(target, "Old", "SeldaBex.exe")));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(target, "settings.txt")));
            Assert.False(File.Exists(Path.Combine(target, "Old", "version.txt")));

            // A package that cannot be fetched is no finished package.
            Assert.Throws<AggregateException>(() => downloader.DownloadPackage(server.ContentBaseUri + "/Launcher/Package/9.9.9.9/launcher.zip"));
            Assert.False(downloader.IsCompleted);

            // An old files folder that cannot be cleared (a file in it that cannot be deleted) stops
            // the install before any file is moved.
            var locked = Path.Combine(target, "Old", "locked.txt");
            File.WriteAllText(locked, "");
            Process.Start("chattr", new[] { "+i", locked }).WaitForExit();
            try
            {
                Assert.Throws<IOException>(() => new ZipUpdateInstaller().InstallUpdate(package, target));
                Assert.Equal(File.ReadAllText(Path.Combine(built, "SeldaBex.exe")), File.ReadAllText(Path.Combine(target, "SeldaBex.exe")));
            }
            finally
            {
                Process.Start("chattr", new[] { "-i", locked }).WaitForExit();
            }
        }
    }
}
