/*
 * Carries the update state that UpdateFirmwareManager reports through its StateChanged event to
 * handlers.
 */
using System;

namespace SolvoZa.Update
{
    public class UpdateServiceStatusEventArgs : EventArgs
    {
        public UpdateServiceStatusEventArgs(UpdateServiceState state)
        {
            State = state;
        }

        public UpdateServiceState State { get; }
    }
}
