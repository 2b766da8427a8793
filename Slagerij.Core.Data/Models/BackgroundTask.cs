/*
 * Tracks a long-running job in table backgroundTask, with optional progress counts and a finish
 * time that stays null until it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("backgroundTask")]
    public class BackgroundTask
    {
        public Guid Id { get; set; }

        public int? UserId { get; set; }

        public string Name { get; set; }

        public int? Count { get; set; }

        public int? TotalCount { get; set; }

        public DateTime Createdon { get; set; }

        public DateTime? FinishedOn { get; set; }

        public TaskStatus Status { get; set; }

        /// <summary>
        /// Starts as an empty list, so new tasks never carry a null Rows; items link back through
        /// BackgroundTaskItem.BackgroundTaskId.
        /// </summary>
        public List<BackgroundTaskItem> Rows { get; set; } = new List<BackgroundTaskItem>();
    }
}
