/*
 * Request record for MediatR that returns customers as a Klant array.
 */
using MediatR;

using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip
{
    public record GetCustomersRequest : IRequest<Slagerij.Core.Data.Models.Klant[]>;
}
