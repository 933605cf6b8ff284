/*
 * Event arguments carrying a readiness flag that is set once, in the constructor.
 */
using System;

namespace SmartBuy.Models
{
    public class CompletionEventArgs : EventArgs
    {
        public bool IsReady { get; }

        public CompletionEventArgs(bool isReady)
        {
            IsReady = isReady;
        }
    }
}
