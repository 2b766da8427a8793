/*
 * User account with identity fields, role, status, creation and login dates, an application value
 * and an optional customer link.
 */
using Slagerij.Core.Data.Models.Enums;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    public class User
    {
        public int Id { get; set; }
        /// <summary>
        /// A Guid kept apart from the integer Id.
        /// </summary>
        public Guid ExternalId { get; set; }
        public string FullName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public bool IsAccapted { get; set; }
        public string ImageUrl { get; set; }
        public UserRole Role { get; set; }
        public DateTime CreatedDate { get; set; }
        /// <summary>
        /// Nullable: null means no last login time is stored.
        /// </summary>
        public DateTime? LastLoginDate { get; set; }
        public DateTime? DeletedOn { get; set; }
        public Application Application { get; set; }
        /// <summary>
        /// Nullable, so an account need not belong to a customer.
        /// </summary>
        public int? CustomerId { get; set; }
        public string ResetKey { get; set; }
        public UserStatus Status { get; set; }
    }
}
