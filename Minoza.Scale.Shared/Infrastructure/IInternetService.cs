using System;

namespace Minoza.Scale.Shared.Infrastructure
{
    /// <summary>
    /// Service to monitor and query internet connectivity state.
    /// </summary>
    public interface IInternetService
    {
        /// <summary>
        /// Start connectivity checks.
        /// </summary>
        void CheckConnection();

        /// <summary>
        /// Stop connectivity checks.
        /// </summary>
        void StopCheckConnection();

        /// <summary>
        /// Check whether the Internet is reachable.
        /// </summary>
        bool IsConnected();

        /// <summary>
        /// Raised when connection state changes (true = connected, false = disconnected).
        /// </summary>
        event Action<bool> ConnectionChanged;

        /// <summary>
        /// Last known state (nullable if never checked).
        /// </summary>
        bool? LastKnownState { get; }
    }
}
