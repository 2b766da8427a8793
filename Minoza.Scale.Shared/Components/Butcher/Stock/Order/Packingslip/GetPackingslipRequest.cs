/*
 * Defines a MediatR request that carries an id and expects a response pairing a product array with
 * a Pakbon record.
 */
using MediatR;
using Slagerij.Core.Data.Models;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public class GetPackingslipRequest(int id) : IRequest<GetPackingslipResponse>
{
    public int Id { get; set; } = id;
}

public class GetPackingslipResponse
{
    /// <summary>
    /// Both properties start as an empty array and a new Pakbon rather than null.
    /// </summary>
    public Product[] Products { get; set; } = [];
    public Slagerij.Core.Data.Models.Pakbon Packingslip { get; set; } = new();
}
