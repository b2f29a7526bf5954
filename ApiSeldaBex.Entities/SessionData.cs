/*
 * A play session record that keeps raw long timestamps and durations and exposes two computed
 * views of them.
 */
using System;

namespace ApiSeldaBex.Entities
{
    public class SessionData
    {
        public int Id { get; set; }
        public string GameTitle { get; set; }
        public string GameUnicName { get; set; }
        public long StartedOn { get; set; }
        public long? ClosedOn { get; set; }
        public decimal Payded { get; set; }
        public bool IsClosed { get; set; }
        public bool IsSended { get; set; }
        public long? LastPaydedTime { get; set; }
        public long GameTime { get; set; }
        /// <summary>
        /// Reads GameTime as milliseconds; for example, 90000 gives 1 minute 30 seconds.
        /// </summary>
        public TimeSpan Duration => TimeSpan.FromMilliseconds(GameTime);
        /// <summary>
        /// Reads StartedOn as DateTime ticks (100 ns units), not Unix time. A value outside
        /// DateTime's range throws.
        /// </summary>
        public DateTime StartedOnDateTime => new DateTime(StartedOn);
    }
}
