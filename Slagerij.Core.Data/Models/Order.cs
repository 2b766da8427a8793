/*
 * A customer order in table orders with order and delivery dates, a total, shipping costs, a
 * delivery choice and a processed flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Slagerij.Core.Data.Models
{
    [Table("orders")]
    public class Order
    {
        [Key]
        public int Id { get; set; }
        public DateTime BestelDatum { get; set; }
        public DateTime LeverDatum { get; set; }
        public decimal Totaalbedrag { get; set; }
        public decimal Verzendkosten { get; set; }
        public bool Bezorgen { get; set; }
        public string BesteldDoor { get; set; }
        public string Opmerking { get; set; }

        public bool IsVerwerkt { get; set; }

        public virtual Klant Klant { get; set; }

        /// <summary>
        /// OrderRegel has no order-id property, so EF Core keeps the foreign key for this link as a
        /// shadow column on the line table; the Klant key is handled the same way.
        /// </summary>
        public virtual ICollection<OrderRegel> OrderRegels { get; set; }
    }
}
