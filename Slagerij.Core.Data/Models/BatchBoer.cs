/*
 * Join row linking one batch to one farmer; MySqlContext keys it on the BatchId and BoerId pair,
 * so each pair can appear only once.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("BatchBoer")]
    public class BatchBoer
    {        
        public int BatchId { get; set; }
        public virtual Batch Batch { get; set; }
        public int BoerId { get; set; }
        public virtual Boer Boer { get; set; }
    }
}
