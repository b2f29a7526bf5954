using System;
using System.Threading;
using System.Threading.Tasks;
using LauncherCoreLibrary.Services.InternalTime;

namespace SeldaBex.Modules.InternalTime.Service
{
    /// <summary>
    /// This class exists because the user can change the system time, and thereby change the time the system uses for anything time related.<br/>
    /// This class detects if the system time has changed, and fixes the update times by the difference.
    /// </summary>
    public class InternalTimeService : IInternalTimeService
    {

        /// <summary>
        /// Time that fixes time changes.
        /// </summary>
        public DateTime FixedNow => DateTime.Now - _offset;

        /// <summary>
        /// Time change offset.
        /// </summary>
        private TimeSpan _offset;

        /// <summary>
        /// Stores previous known time
        /// </summary>
        private DateTime _prevNow;

        #region Constructor

        /// <inheritdoc />
        public InternalTimeService()
        {
            _prevNow = DateTime.Now;
            _offset  = TimeSpan.Zero;
            
            // The polling loop is started without being awaited and runs for as long as the
            // process lives.
            Task.Run(()=>PollWorker());
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Continuously detects time changes and fixes update offset times, by adjusting offset value with time change amount.
        /// </summary>
        private Task PollWorker()
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "Worker(Internal time)";
            }

            // This loop never exits, so the returned task never completes.
            while (true)
            {
                var delta = DateTime.Now - _prevNow;
                
                // Polls run about 100 ms apart, so normal elapsed time stays under the one-second
                // threshold. Only larger jumps in either direction count as clock changes.
                // Example: setting the clock one hour ahead gives a delta of about +1 h, the
                // offset grows by that amount, and FixedNow moves back by it.
                if (Math.Abs(delta.TotalMilliseconds) > 1000)
                {
                    _offset += delta;
                    Console.WriteLine($"time changed. Delta: {delta}. Offset: {_offset}");
                }
                // Re-read after the check so the next delta measures from this poll.
                _prevNow = DateTime.Now;
                
                Thread.Sleep(100);
            }
        }

        #endregion

    }
}
