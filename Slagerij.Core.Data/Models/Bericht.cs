/*
 * A message with a title, text and link, which can be flagged to show at login.
 */
using System;

namespace Slagerij.Core.Data.Models
{
    public class Bericht
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public string Url { get; set; }

        public bool ShowOnLogin { get; set; }

        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Not nullable, so it holds DateTime.MinValue until set, never null.
        /// </summary>
        public DateTime DeletedOn { get; set; }
    }
}
