/*
 * Asks MediatR for the stock batches of the given product, returned as a Batch array.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;
using Slagerij.Core.Data;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public record GetStockByProductRequest(Product Product) : IRequest<Batch[]>;
