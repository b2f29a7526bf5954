using System;

namespace LauncherCoreLibrary.Entities
{
    /// <summary>
    /// Progress of a preparation or store update: Current of Total steps done.
    /// </summary>
    public class UpdateProgressEventArs : EventArgs
    {
        public int Current { get; }
        public int Total { get; }
        public string Text { get; }
        public double Percentage => Total == 0 ? 0 : 100.0 * Current / Total;

        public UpdateProgressEventArs(int current, int total, string text = null)
        {
            Current = current;
            Total = total;
            Text = text;
        }
    }
}
