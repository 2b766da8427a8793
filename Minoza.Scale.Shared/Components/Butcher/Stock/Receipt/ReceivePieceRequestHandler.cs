/*
 * Records one weighed piece against a delivery line. It checks the weight, then loads the
 * LeveringRegel with its Levering and with its Batch's Ras and Leveracier, then loads the
 * requested Product. If that product differs from the line's, it relinks the line. When the
 * delivery has a LeverancierId and the line a LeverancierPlu, it also creates or updates the
 * LeverancierArtikel that maps that PLU to the product. A new in-stock Voorraad is then added, and
 * every change goes out in a single SaveChangesAsync call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt;

public class ReceivePieceRequestHandler : IRequestHandler<ReceivePieceRequest, Voorraad>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public ReceivePieceRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Voorraad> Handle(ReceivePieceRequest request, CancellationToken cancellationToken)
    {
        // Zero or negative weight is rejected before any database work, so an empty scale never
        // creates stock.
        if (request.WeightKg <= 0m)
        {
            throw new ArgumentOutOfRangeException("WeightKg", "Nothing on the scale");
        }
        using (MySqlContext con = _dbConnectionFactory.CreateButcherConnection())
        {
            LeveringRegel line = await con.LeveringRegels.Include(i => i.Levering).Include(i => i.Batch)
                .ThenInclude(i => i.Ras)
                .Include(i => i.Batch)
                .ThenInclude(i => i.Leveracier)
                .SingleAsync(i => i.Id == request.LineId, cancellationToken);
            // The new Voorraad takes line.Batch, so a line without a batch is refused before any
            // changes are made.
            if (line.Batch == null)
            {
                throw new InvalidOperationException("Deze regel heeft nog geen batch. Vul eerst de batchgegevens in.");
            }
            Product product = await con.Product.SingleAsync(i => i.Id == request.ProductId, cancellationToken);
            if (line.ProductId != product.Id)
            {
                line.ProductId = product.Id;
                if (line.Levering.LeverancierId.HasValue)
                {
                    int supplierId = line.Levering.LeverancierId.Value;
                    if (!string.IsNullOrEmpty(line.LeverancierPlu))
                    {
                        // FirstOrDefaultAsync tolerates duplicate rows for the same supplier and
                        // PLU pair; only the first one found is updated.
                        LeverancierArtikel supplierArticle = await con.LeverancierArtikelen.FirstOrDefaultAsync(i => i.LeverancierId == supplierId && i.LeverancierPlu == line.LeverancierPlu, cancellationToken);
                        if (supplierArticle == null)
                        {
                            con.LeverancierArtikelen.Add(new LeverancierArtikel
                            {
                                LeverancierId = supplierId,
                                LeverancierPlu = line.LeverancierPlu,
                                ProductId = product.Id
                            });
                        }
                        else
                        {
                            supplierArticle.ProductId = product.Id;
                        }
                    }
                }
            }
            // Tht comes from PieceShelfLife.For with the product and an empty Voorraad array, and
            // MutatieTijd uses local time.
            Voorraad piece = new Voorraad
            {
                Batch = line.Batch,
                Product = product,
                Gewicht = request.WeightKg,
                Status = VoorraadStatus.InStock,
                MutatieTijd = DateTime.Now,
                LeveringRegelId = line.Id,
                Tht = PieceShelfLife.For(product, Array.Empty<Voorraad>())
            };
            con.Voorrraad.Add(piece);
            await con.SaveChangesAsync(cancellationToken);
            return piece;
        }
    }
}
