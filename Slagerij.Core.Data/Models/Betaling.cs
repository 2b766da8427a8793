/*
 * One payment attempt for an invoice, with a string key and a status; FactuurId ties it to
 * Factuur.Payments.
 */
using System;

namespace Slagerij.Core.Data.Models
{
    public class Betaling
    {
        public string Id { get; set; }

        public BetalingStatus Status { get; set; }

        public int FactuurId { get; set; }

        public DateTime StartPaymentDate { get; set; }

    }
}
