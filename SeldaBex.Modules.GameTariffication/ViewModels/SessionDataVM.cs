/*
 * Wraps a stored session for the grid, with read-only fields and a SumInRub figure worked out
 * once, at construction.
 */
using ApiSeldaBex.Entities;
using Prism.Mvvm;
using System;
using System.Security.Policy;

namespace SeldaBex.Modules.GameTariffication.ViewModels
{
    public class SessionDataVM
    {
        private SessionData _base;

        public int Id => _base.Id;
        public string GameTitle => _base.GameTitle;
        public string GameUnicName => _base.GameUnicName;
        public long StartedOn => _base.StartedOn;
        public long? ClosedOn => _base.ClosedOn;
        public decimal Payded => _base.Payded;
        public bool IsClosed => _base.IsClosed;
        public bool IsSended => _base.IsSended;
        public long? LastPaydedTime => _base.LastPaydedTime;
        public TimeSpan Duration => _base.Duration;
        public DateTime StartedOnDateTime => _base.StartedOnDateTime;
        public SessionDataVM(SessionData sessionData, double regionDiscount, double selfRating)
        {
            _base = sessionData;
            // The divisor reduces to regionDiscount plus selfRating. For example, Payded 120 with
            // discount 0.2 and rating 1 gives 120 / 1.2 = 100. A zero divisor throws
            // DivideByZeroException.
            SumInRub = sessionData.Payded / (1 + (decimal)regionDiscount + ((decimal)selfRating - 1));
        }
        public decimal? SumInRub
        {
            get; set;
        }
    }
}
