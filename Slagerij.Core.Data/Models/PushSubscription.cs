/*
 * Stores a web push subscription keyed by a Guid. It holds the endpoint and the P256DH key and
 * auth secret that Web Push uses to encrypt messages, plus the owning user id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Slagerij.Core.Data.Models
{
    [Table("pushSubscription")]
    public class PushSubscription
    {
        [Key]
        public Guid Id { get; set; }

        public string Endpoint { get; set; }
        public string P256DH { get; set; }
        public string Auth { get; set; }
        public int UserId { get; set; }
        public bool IsAdmin { get; set; }
    }
}
