/*
 * Groups Verzendlabel records under one bulk shipment with a shared description, contact email,
 * phone number and a weight kept as text.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    public class VerzendBulk   
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public string Email { get; set; }
        public string Phonenumber { get; set; }
        public string Weight { get; set; }
        public List<Verzendlabel> VerzendLabels { get; set; }
    }
}
