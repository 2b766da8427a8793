/*
 * Answers a customer request through MediatR by opening a butcher database context for this call
 * only and returning every customer without a deletion date. Each customer comes with its order
 * list, that list's order lines and each line's unit, all loaded in one query.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;
using Slagerij.Core.Data;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public class GetCustomersRequestHandler 
       : IRequestHandler<GetCustomersRequest, Klant[]>
{
   private readonly IDbConnectionFactory _dbConnectionFactory;
   public GetCustomersRequestHandler(
       IDbConnectionFactory dbConnectionFactory)
   {
       _dbConnectionFactory = dbConnectionFactory;
   }

   public async Task<Klant[]> Handle(GetCustomersRequest request,
       CancellationToken cancellationToken)
   {
       using var con = _dbConnectionFactory.CreateButcherConnection();

       // The array is fully materialised before the context is disposed, so callers never hold a
       // live query.
       return await 
          con.Klanten.Where(i=>i.DeletedOn == null)
             .Include(i=>i.Bestellijst!).ThenInclude(i=>i.OrderRegels).ThenInclude(i=>i.Eenheid)
             .ToArrayAsync();
   }
}
