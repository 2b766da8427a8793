/*
 * Finds one stock piece whose numeric Id equals a ten-digit barcode string. The record carries
 * only the raw text. The handler checks that text, opens a butcher context and returns the piece
 * untracked, with its product's unit, ledger and VAT, and its batch's breed, supplier, species and
 * farmers. It returns null when the text is malformed or no piece matches.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;
using Slagerij.Core.Data;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;

public record GetPieceByBarcodeRequest(string Barcode) : IRequest<Voorraad?>;

public class GetPieceByBarcodeRequestHandler : IRequestHandler<GetPieceByBarcodeRequest, Voorraad?>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;

    public GetPieceByBarcodeRequestHandler(IDbConnectionFactory dbConnectionFactory)
    {
        _dbConnectionFactory = dbConnectionFactory;
    }

    public async Task<Voorraad?> Handle(GetPieceByBarcodeRequest request, CancellationToken cancellationToken)
    {
        // The text must be exactly ten characters and fit an int. "0000000123" becomes Id 123,
        // while "9999999999" overflows, so it returns null without querying.
        if (request.Barcode.Length != 10 || !int.TryParse(request.Barcode, out var pieceId)) return null;

        using MySqlContext con = _dbConnectionFactory.CreateButcherConnection();

        return await con.Voorrraad.AsNoTracking()
            .Include(i => i.Product).ThenInclude(i => i.StandaardEenheid)
            .Include(i => i.Product).ThenInclude(i => i.Grootboek)
            .Include(i => i.Product).ThenInclude(i => i.Btw)
            .Include(i => i.Batch).ThenInclude(i => i.Ras)
            .Include(i => i.Batch).ThenInclude(i => i.Leveracier)
            .Include(i => i.Batch).ThenInclude(i => i.DierSoort)
            .Include(i => i.Batch).ThenInclude(i => i.Boeren)
                .ThenInclude(i => i.Boer)
            .SingleOrDefaultAsync(i => i.Id == pieceId, cancellationToken);
    }
}
