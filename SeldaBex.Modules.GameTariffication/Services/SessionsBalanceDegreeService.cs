/*
 * Charges the wallet every second for each open session in the sessions database. The constructor
 * starts a loop that reads the time service once per pass and bills each open session older than
 * the one-minute free time. All changes are saved with one call at the end of the pass. Each
 * charge takes the game's hourly tariff from TarifsService, debits the wallet, and advances the
 * session's paid sum, played time and last-paid mark.
 */
using ApiSeldaBex.Entities;
using LauncherCoreLibrary.Attributes;
using LauncherCoreLibrary.Services.InternalTime;
using LauncherCoreLibrary.Services.Wallet;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeldaBex.Modules.GameTariffication.Services
{
    public class SessionsBalanceDegreeService
    {
        private readonly SessionsDatabase _sessionsDatabase;
        private readonly IInternalTimeService _internalTimeService;
        private readonly IWalletService _walletService;
        private readonly TarifsService _tarifsService;

        /// <summary>
        /// This is the unbilled start of each session. The check is strict, so billing begins on
        /// the first pass after StartedOn plus one minute.
        /// </summary>
        private readonly TimeSpan _freeTime = TimeSpan.FromMinutes(1);

        [InjectionConstructor]
        public SessionsBalanceDegreeService(SessionsDatabase sessionsDatabase, IInternalTimeService internalTimeService, IWalletService walletService, TarifsService tarifsService)
        {
            _sessionsDatabase = sessionsDatabase;
            _internalTimeService = internalTimeService;
            _walletService = walletService;
            _tarifsService = tarifsService;

            Task.Run(Paymenting);
        }

        private void Paymenting()
        {
            if (Thread.CurrentThread.Name == null) Thread.CurrentThread.Name = "Worker(Paymenting)";

            while (true)
            {
                Task.Delay(1000).Wait();
                try
                {
                    DateTime time = _internalTimeService.FixedNow;
                    foreach (SessionData session in _sessionsDatabase.Sessions.Where(x => !x.IsClosed))
                    {
                        if (new DateTime(session.StartedOn) + _freeTime < time)
                        {
                            try
                            {
                                Payment(session, time);
                            }
                            catch (KeyNotFoundException ex)
                            {
                                // A game with no tariff is not charged; the other sessions still are.
                                Log.Warning(ex, "Paymenting: no tariff for {Game}.", session.GameUnicName);
                            }
                        }
                    }
                    _sessionsDatabase.SaveChanges();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Paymenting failed.");
                }
            }
        }

        private void Payment(SessionData session, DateTime time)
        {
            if(session.LastPaydedTime is null)
            {
                // The first charge covers only the second before now, so the free minute is never
                // billed.
                session.LastPaydedTime = (time - TimeSpan.FromSeconds(1)).Ticks;
            }

            // The hourly cost is turned into a cost per second: a tariff of 90 gives 0.025, and
            // 1.2 seconds since the last mark charges 0.03.
            decimal tariff = _tarifsService.GetTariff(session.GameUnicName) / 60 / 60;
            TimeSpan paymentTime = time - new DateTime(session.LastPaydedTime.Value);

            decimal payment = tariff * (decimal)paymentTime.TotalSeconds;

            _walletService.ChangeBalance(-payment);
            session.Payded += payment;
            session.LastPaydedTime = time.Ticks;
            // Only the billed milliseconds are added, so played time leaves out the free minute.
            session.GameTime += (long)paymentTime.TotalMilliseconds;
        }
    }
}
