/*
 * Feeds the sessions grid with sessions started after a cutoff that begins two days before
 * construction. The constructor loads that list. A background loop then opens a fresh
 * SessionsDatabase each second, adds newly started rows, and swaps each open session's wrapper for
 * one built from its current row, so running sums change. List changes are posted to the UI
 * dispatcher. The cutoff moves to the newest listed start, so later queries skip older rows.
 */
using ApiSeldaBex.Entities;
using ApiSeldaBex.Entities.Responses;
using SeldaBex.Modules.GameTariffication.Services;
using SeldaBex.Modules.UserInfo.Services;
using LauncherCoreLibrary.Attributes;
using LauncherCoreLibrary.Services;
using LauncherCoreLibrary.Services.InternalTime;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SeldaBex.Modules.GameTariffication.ViewModels
{
    public class SessionsGridViewModel : BindableBase
    {
        private ObservableCollection<SessionDataVM> _sessions;
        private readonly IInternalTimeService _internalTimeService;
        private readonly Dispatcher _dispatcher;
        private DateTime _lastDate;
        private UserInfoService _userInfoService;

        public ObservableCollection<SessionDataVM> Sessions
        {
            get => _sessions;
            set => SetProperty(ref _sessions, value);
        }

        [InjectionConstructor]
        public SessionsGridViewModel(IInternalTimeService internalTimeService, Dispatcher dispatcher, UserInfoService userInfoService)
        {
            _internalTimeService = internalTimeService;
            _dispatcher = dispatcher;
            _lastDate = _internalTimeService.FixedNow - TimeSpan.FromDays(2);
            _userInfoService = userInfoService;
            _userInfoService.UserInfoLoaded += OnUserInfoLoaded;

            LoadSessions();
            Task.Run(ListUpdating);
        }

        private void OnUserInfoLoaded(UserInfoResponse response)
        {

        }

        private void LoadSessions()
        {
            // Each load opens and disposes its own context, so it reads the rows the services have
            // saved.
            using (var db = new SessionsDatabase())
            {
                // ToList runs the query before the wrappers are built, so SessionDataVM
                // construction happens in memory.
                Sessions = new ObservableCollection<SessionDataVM>(
                           db.Sessions.OrderByDescending(x => x.Id).Where(x => x.StartedOn > _lastDate.Ticks).ToList().Select(session => new SessionDataVM(session, _userInfoService.RegionDiscont, _userInfoService.Rating)));
            }

            if(Sessions.Count > 0)
                _lastDate = Sessions.OrderByDescending(x=>x.StartedOnDateTime).First().StartedOnDateTime;
        }

        private void ListUpdating()
        {
            while (true)
            {
                Task.Delay(1000).Wait();
                using (var db = new SessionsDatabase())
                {
                    UpdateList(db);

                    foreach(var session in Sessions.ToArray())
                    {
                        if(session.IsClosed == false)
                        {
                            // A fresh context is used each pass, so Find returns the row as last
                            // saved rather than a cached copy.
                            var sessionInDb = db.Find<SessionData>(session.Id);
                            // The row is found when the update runs: a list rebuild queued before it
                            // may have moved it.
                            _dispatcher.BeginInvoke(() =>
                            {
                                int index = Sessions.ToList().FindIndex(x => x.Id == session.Id);
                                // A new wrapper is put in because SessionDataVM raises no change
                                // notifications; setting through the indexer makes the collection
                                // report a replacement.
                                Sessions[index] = new SessionDataVM(sessionInDb, _userInfoService.RegionDiscont, _userInfoService.Rating);
                            });
                        }
                    }
                    RaisePropertyChanged(nameof(Sessions));
                }
            }
        }

        private void UpdateList(SessionsDatabase db)
        {
            // The cutoff is moved using the current list before these rows are added, so a row can
            // come back on the next pass. The Id check below keeps it from being listed twice.
            var newItems = db.Sessions.OrderByDescending(x => x.StartedOn).Where(x => x.StartedOn > _lastDate.Ticks).ToList();
            // With no sessions listed yet the cutoff stays where it was.
            _lastDate = Sessions.OrderByDescending(x => x.StartedOnDateTime).FirstOrDefault()?.StartedOnDateTime ?? _lastDate;

            _dispatcher.BeginInvoke(() =>
            {
                var oldItems = Sessions.ToList();
                foreach (var item in newItems)
                    if (!oldItems.Any(x => x.Id == item.Id))
                        oldItems.Add(new SessionDataVM(item, _userInfoService.RegionDiscont, _userInfoService.Rating));

                // The list is rebuilt newest first and set through the property, which raises the
                // change for the grid.
                Sessions = new ObservableCollection<SessionDataVM>(oldItems.OrderByDescending(x => x.StartedOn));
            });
        }
    }
}
