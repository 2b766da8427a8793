/*
 * One row of a background task, tied to its parent by BackgroundTaskId, with a per-row state and a
 * Data dictionary that MySqlContext stores as JSON.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("backgroundTaskItems")]
    public class BackgroundTaskItem
    {
        public Guid Id { get; set; }
        public Guid BackgroundTaskId { get; set; }
        public string Description { get; set; }
        public Dictionary<string, string> Data { get; set; }
        public BackgroundTaskRowState State { get; set; }
    }
}
