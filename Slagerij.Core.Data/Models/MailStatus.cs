/*
 * One mail status event with a subject, an address and a time, tied to a Guid MailIdentifier and
 * optionally to a customer; with no [Table] attribute, its table takes the DbSet name MailStatus.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Slagerij.Core.Data.Models
{
    public class MailStatus
    {
        [Key]
        public int Id { get; set; }
        public Guid MailIdentifier { get; set; }
        public string Status { get; set; }
        public DateTime Time { get; set; }
        public int? KlantId { get; set; }
        public string Subject { get; set; }
        public string MailAddress { get; set; }
        public virtual Klant Klant { get; set; }
    }
}
