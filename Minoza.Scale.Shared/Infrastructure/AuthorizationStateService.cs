/*
 * Keeps a one-minute authorization window in UTC, opened by SetExpirationDate.
 */
using System;

namespace Minoza.Scale.Shared.Infrastructure
{
    public class AuthorizationStateService
    {
        /// <summary>
        /// A null ExpirationDate compares false, so this stays unauthorized until it is set.
        /// </summary>
        public bool IsAuthorized => this.ExpirationDate > DateTime.UtcNow;
        public DateTime? ExpirationDate { get; set; }

        public void SetExpirationDate()
        {
            this.ExpirationDate = DateTime.UtcNow.AddMinutes(1);
        }
    }
}
