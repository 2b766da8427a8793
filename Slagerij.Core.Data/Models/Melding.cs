/*
 * A notification in table meldingen with a title, text, type, read flag and AdminOnly flag;
 * Bericht here is a string property, not the Bericht entity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("meldingen")]
    public class Melding
    {
        [Key]
        public int Id { get; set; }
        public DateTime CreatedOn { get; set; }
        public string Titel { get; set; }
        public string Bericht { get; set; }
        public bool IsRead { get; set; }
        public MeldingType Type { get; set; }

        public bool AdminOnly { get; set; }
    }
}
