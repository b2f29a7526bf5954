/*
 * A fluent builder for a key activation's outcome: each With method sets fields on the same
 * instance and returns it so calls chain, and Amount is set only through the success method.
 */
namespace LauncherCoreLibrary.Entities.Wallet
{
    /// <summary>
    /// The outcome of a balance key activation, shown to the user.
    /// </summary>
    public class RefillReport
    {
        public string Key { get; private set; }
        public int Amount { get; private set; }
        public RefillReportStatus Status { get; private set; }

        public RefillReport WithKey(string key)
        {
            Key = key;
            return this;
        }

        public RefillReport WithStatusSuccess(int amount)
        {
            Amount = amount;
            return WithStatus(RefillReportStatus.Success);
        }

        public RefillReport WithStatus(RefillReportStatus status)
        {
            Status = status;
            return this;
        }
    }

    public enum RefillReportStatus
    {
        /// <summary>
        /// This is the default value, so a report built without any status call reads as Success.
        /// </summary>
        Success,
        NotFound,
        RerunFailed
    }
}
