using System;

namespace JalneTro.Core.Repository.DataTable
{
    /// <summary>
    /// Progress of a sync: Current of Total steps and a state text. An indeterminate progress has
    /// no meaningful Current.
    /// </summary>
    public class ProxyDataSyncProgressArgs : EventArgs
    {
        public ProxyDataSyncProgressArgs(int total, int current, string state, bool isIndeterminate, bool showStateText)
        {
            Total = total;
            Current = current;
            State = state;
            IsIndeterminate = isIndeterminate;
            ShowStateText = showStateText;
        }

        public int Total { get; }

        public int Current { get; }

        public string State { get; }

        public bool IsIndeterminate { get; }

        public bool ShowStateText { get; }
    }
}
