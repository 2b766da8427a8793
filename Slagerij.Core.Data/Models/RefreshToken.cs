/*
 * Refresh token record for a user, with issue and expiry times, the token string and the
 * application it was issued for.
 */
using System;

namespace Slagerij.Core.Data.Models
{
    public class RefreshToken
    {        
        public int Id { get; set; }
        public int UserId { get; set; }
        public DateTime Issued { get; set; }
        public DateTime Expires { get; set; }
        public string Token { get; set; }        
        public string Application { get; set; }
    }
}
