/*
 * Loads one Pakbon by request.Id and returns it along with a product list for the same screen. The
 * Pakbon query pulls in Klant, its Regels (each with VoorrraadRegel, Batch with Ras, Leveracier
 * and DierSoort, and Product with ProductGroepen), and Order with OrderRegels and Eenheid. Rows
 * with DeletedOn set are then removed from the result. The product query runs separately on the
 * same context and does not depend on the slip.
 */
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;
using Minoza.Scale.Data;
using Microsoft.EntityFrameworkCore;
using Minoza.Scale.Shared.Infrastructure;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using System.Linq;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip
{
    public class GetPackingslipRequestHandler : IRequestHandler<GetPackingslipRequest, GetPackingslipResponse>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public GetPackingslipRequestHandler(IDbConnectionFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
	}

        public async Task<GetPackingslipResponse> Handle(GetPackingslipRequest request, CancellationToken cancellationToken) {
            using MySqlContext? con = _dbConnectionFactory.CreateButcherConnection();
            // When no Pakbon has this Id, packingSlip stays null; the response still carries the
            // products. Include(i => i.Regels) is repeated so that each ThenInclude chain can
            // start again from the rows.
            var packingSlip =  await con.Pakbon.Where(i => i.Id == request.Id)
            .Include(i => i.Klant)
            .Include(i => i.Regels)
            .ThenInclude(i => i.VoorrraadRegel)
            .Include(i => i.Regels)
            .ThenInclude(i => i.Batch)
            .ThenInclude(i => i.Ras)
            .Include(i => i.Regels)
            .ThenInclude(i => i.Batch)
            .ThenInclude(i => i.Leveracier)
             .Include(i => i.Regels)
            .ThenInclude(i => i.Batch)
            .ThenInclude(i => i.DierSoort)
            .Include(i => i.Regels)
            .ThenInclude(i => i.Product)
            .ThenInclude(i => i.ProductGroepen)
            .Include(i => i.Order)
            .ThenInclude(i => i.OrderRegels)
            .ThenInclude(i => i.Eenheid)
            .OrderBy(i => i.Id)
            .SingleOrDefaultAsync();

            // Verwijderde regels blijven in de database (DeletedOn), maar horen niet meer op de pakbon.
            if (packingSlip is not null) packingSlip.Regels = packingSlip.Regels.Where(i => i.DeletedOn == null).ToList();


            // AsNoTracking applies to the whole query, so these products are not tracked. Products
            // with DeletedOn or ProductMutation set are left out.
            var products = await con.Product
                .Include(i => i.Btw)
                .Include(e => e.StandaardEenheid)
                .Include(i => i.ProductEenheden)
                .ThenInclude(i => i.Eenheid)
                .Include(i => i.ProductGroepen)
                .ThenInclude(i => i.Productgroep)
                .AsNoTracking()
                .Include(i => i.ProducsAsChild)
                .ThenInclude(x => x.ChildProduct)
                .AsNoTracking()
                .Include(i => i.ProductAsParent)
                .ThenInclude(x => x.ParentProduct)
                .Include(i => i.Grootboek)
                .Where(i => i.DeletedOn == null && i.ProductMutation == null).ToArrayAsync();

            // Packingslip may be null here, while Products is always filled.
            return new GetPackingslipResponse { Products = products, Packingslip = packingSlip };
        }
    }
}
