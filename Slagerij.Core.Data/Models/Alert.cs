/*
 * Holds one in-app alert with a Guid sequence value, a read flag, a type and a level. Its Data
 * dictionary is stored through the JSON conversion that MySqlContext sets on it.
 */
using System;
using System.Collections.Generic;

namespace Slagerij.Core.Data.Models
{
    public class Alert
    {
        public int Id { get; set; }
        public Guid VolgNummer { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime Aangemaakt { get; set; }
        public bool IsRead { get; set; }
        public AlertType Type { get; set; }
        public AlertLevel Level { get; set; }
        public Dictionary<string, string> Data { get; set; }
    }
}
