/*
 * Process bound to a client Guid, with desktop-interaction and host-suspension flags and Exit.
 */
using System;

namespace QuavoZa.Communication.Bumblebee
{
    public interface IProcess
    {
        Guid ClientId { get; }
        bool AllowDesktopInteraction { get; }

        void Exit();

        bool HostSuspended { get; }
    }
}
