using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ApiServer;
using LauncherCoreLibrary.Services;
using SeldaBex.Modules.Authorizaton.ViewModels;
using SeldaBex.Modules.Authorizaton.ViewModels.Errors;
using SeldaBex.Modules.Authorizaton.ViewModels.Stages;
using SeldaBex.Modules.DeviceValidation.Services;
using SeldaBex.Modules.DeviceValidation.ViewModels;
using Xunit;

namespace SeldaBex.Tests
{
    /// <summary>
    /// Sign-in by phone and code, and the blocked-device screen.
    /// </summary>
    public class AuthorizationTests
    {
        /// <summary>
        /// TrySetResult keeps a second Completed from throwing; only the first token is kept.
        /// </summary>
        private static (TestApp App, IAuthorizationService Auth, TaskCompletionSource<string> Completed) Start(string apiBaseUri = "http://127.0.0.1:9")
        {
            var app = new TestApp(apiBaseUri);
            var auth = app.Resolve<IAuthorizationService>();
            var completed = new TaskCompletionSource<string>();
            auth.Completed += (s, token) => completed.TrySetResult(token);
            return (app, auth, completed);
        }

        /// <summary>
        /// The network log's newest file: NetworkService opens it once, under the folder that was
        /// current then, which is some test app's folder.
        /// </summary>
        private static string NetworkLog()
        {
            // Last throws if no network log exists yet. Sorting by write time picks the file most
            // recently written.
            var file = Directory.GetDirectories(Path.GetTempPath(), "seldabex-*")
                .Select(d => Path.Combine(d, "logs")).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, "network*.log")).OrderBy(File.GetLastWriteTimeUtc).Last();
            // FileShare.ReadWrite lets the log be read while its writer still holds it open.
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            return reader.ReadToEnd();
        }

        [Fact]
        public async Task SignInByPhoneAndCodeSavesTheTokenThatSignsInTheNextStart()
        {
            using var server = Backend.Start();
            var (app, auth, completed) = Start(server.ApiBaseUri);
            using (app)
            {
                auth.BeginAuthorize();
                // WaitUntil polls, because navigation can come from another thread after
                // BeginAuthorize returns.
                TestApp.WaitUntil(() => app.Regions.Navigations.Count == 1);
                Assert.Equal(("Main", "AuthorizationView"), app.Regions.Navigations[0]);

                var vm = app.Resolve<AuthorizationViewModel>();
                var login = Assert.IsType<LoginViewModel>(vm.CurrentViewModel);
                var send = login.SendCodeCommand;
                // The number is typed with spaces, brackets and dashes, and is still expected to
                // reach the code stage.
                login.PhoneNumber = "8 (912) 345-67-89";
                send.Execute(null);
                TestApp.WaitUntil(() => vm.CurrentViewModel is ConfirmCodeViewModel);
                // The device details the server recorded are those of the test device.
                Assert.Equal("device-1", server.LastDeviceInfo.DeviceUnicId);
                Assert.Equal("Test CPU", server.LastDeviceInfo.CPU);

                ((ConfirmCodeViewModel)vm.CurrentViewModel).Code = "6789";
                var token = await completed.Task.WaitAsync(TimeSpan.FromSeconds(5));
                // The token must be one the server actually issued.
                Assert.Contains(token, server.Tokens);
                Assert.False(auth.IsBlocked);
                // The code is kept out of the network log.
                var log = NetworkLog();
                // Both spacings are checked, so the code is masked however the request is logged.
                Assert.Contains("code=***", log);
                Assert.DoesNotContain("code=6789", log);
                Assert.DoesNotContain("code = 6789", log);

                var (next, nextAuth, nextCompleted) = Start(server.ApiBaseUri);
                using (next)
                {
                    // Copying the saved values stands for what a real launcher keeps between runs.
                    foreach (var saved in app.Saver.Values)
                        next.Saver.Values[saved.Key] = saved.Value;
                    nextAuth.BeginAuthorize();
                    Assert.Equal(token, await nextCompleted.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                    // With the saved token the next start signs in without showing the sign-in
                    // view.
                    Assert.Empty(next.Regions.Navigations);
                }
            }
        }

        [Fact]
        public async Task SignInErrorsShowOnTheirStage()
        {
            using var server = Backend.Start();
            var (app, auth, _) = Start(server.ApiBaseUri);
            using (app)
            {
                var vm = app.Resolve<AuthorizationViewModel>();
                var login = (LoginViewModel)vm.CurrentViewModel;
                var send = login.SendCodeCommand;
                // A number the backend does not know gives UnknownPhoneError and keeps the login
                // stage.
                login.PhoneNumber = "9000000000";
                send.Execute(null);
                TestApp.WaitUntil(() => !login.IsBusy);
                Assert.IsType<UnknownPhoneError>(login.Error);
                Assert.Same(login, vm.CurrentViewModel);

                login.PhoneNumber = "79123456789";
                send.Execute(null);
                TestApp.WaitUntil(() => vm.CurrentViewModel is ConfirmCodeViewModel && !login.IsBusy);
                var confirm = (ConfirmCodeViewModel)vm.CurrentViewModel;
                // A wrong code is expected to clear the field, allow typing again, and issue no
                // token.
                confirm.Code = "12-34";
                TestApp.WaitUntil(() => !confirm.IsBusy);
                Assert.IsType<InvalideCodeError>(confirm.Error);
                Assert.Equal("", confirm.Code);
                Assert.True(confirm.CanWriteCode);
                Assert.Empty(server.Tokens);

                // Back returns to the same login view model, so the captured command sends the
                // last number again, now for a blocked device.
                confirm.BackCommand.Execute(null);
                server.BlockDevice(app.Device.Id);
                send.Execute(null);
                TestApp.WaitUntil(() => !login.IsBusy);
                Assert.IsType<DeviceForbiddenError>(login.Error);
                // The refusal for the device also marks the whole service as blocked.
                Assert.True(auth.IsBlocked);
            }

            // No answer at all: the server cannot be reached.
            var (offline, _, _) = Start();
            using (offline)
            {
                var login = (LoginViewModel)offline.Resolve<AuthorizationViewModel>().CurrentViewModel;
                var send = login.SendCodeCommand;
                login.PhoneNumber = "9123456789";
                send.Execute(null);
                TestApp.WaitUntil(() => !login.IsBusy);
                // The message is matched by substring, so only that phrase is fixed.
                Assert.Contains("cannot be reached", login.Error.Message);
            }
        }

        [Fact]
        public async Task SavedTokenTheServerRefusesShowsSignInAndOneItCannotCheckIsKept()
        {
            using var server = Backend.Start();
            var (app, auth, completed) = Start(server.ApiBaseUri);
            using (app)
            {
                // A token the server does not know is refused, which brings up the sign-in view.
                app.Saver.Values["token"] = "unknown";
                auth.BeginAuthorize();
                TestApp.WaitUntil(() => app.Regions.Navigations.Count == 1);
                // Checked right after the navigation; Completed must not have been raised by then.
                Assert.False(completed.Task.IsCompleted);
            }

            var (offline, _, offlineCompleted) = Start();
            using (offline)
            {
                // Offline the token cannot be checked, so it is kept and Completed gives it back
                // without navigating.
                offline.Saver.Values["token"] = "kept";
                offline.Resolve<IAuthorizationService>().BeginAuthorize();
                Assert.Equal("kept", await offlineCompleted.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                Assert.Empty(offline.Regions.Navigations);
            }
        }

        [Fact]
        public async Task BlockedDeviceScreenShowsTheDevice()
        {
            using var server = Backend.Start();
            var (app, auth, completed) = Start(server.ApiBaseUri);
            using (app)
            {
                // The token is valid but its device is blocked: sign-in still completes, and
                // IsBlocked is set.
                server.AddToken("issued", app.Device.Id);
                server.BlockDevice(app.Device.Id);
                app.Saver.Values["token"] = "issued";
                auth.BeginAuthorize();
                Assert.Equal("issued", await completed.Task.WaitAsync(TimeSpan.FromSeconds(5)));
                Assert.True(auth.IsBlocked);
                Assert.Empty(app.Regions.Navigations);

                var vm = app.Resolve<ValidateDeviceViewModel>();
                // Called by hand, since the region recorder only records navigation and never
                // creates the view model's view.
                vm.OnNavigatedTo(null);
                Assert.True(vm.IsBlocked);
                Assert.Contains("ID: device-1", vm.DeviceInfo);
                Assert.Contains("CPU: Test CPU", vm.DeviceInfo);
            }
        }

        [Fact]
        public async Task DeviceValidationAnswersWhatTheServerKnowsAndTrueOffline()
        {
            using var server = Backend.Start();
            using (var app = new TestApp(server.ApiBaseUri))
            {
                var validation = app.Resolve<DeviceValidationService>();
                // Validate is true while the device is known, false once it is blocked, and true
                // offline.
                Assert.True(await validation.Validate());
                server.BlockDevice(app.Device.Id);
                Assert.False(await validation.Validate());
            }
            using (var offline = new TestApp())
                Assert.True(await offline.Resolve<DeviceValidationService>().Validate());
        }
    }
}
