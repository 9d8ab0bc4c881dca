/*
 * Immutable event data carrying the online flag, set once through the constructor.
 */
using System;

namespace DalreZa.Contracts.Services
{
    public class OnlineStatusChangedEventArgs : EventArgs
    {
        public OnlineStatusChangedEventArgs(bool isOnline)
        {
            IsOnline = isOnline;
        }

        public bool IsOnline { get; }
    }
}
