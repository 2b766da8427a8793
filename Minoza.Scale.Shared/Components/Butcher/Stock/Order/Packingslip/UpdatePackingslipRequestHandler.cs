/*
 * Writes the rows of an edited packing slip back to the database. It loads that slip's stored
 * rows, copies each incoming row onto its matching stored row or a new one, and sets DeletedOn on
 * the row named in DeletedPakbonRegel. It then saves once and writes the generated Ids back into
 * the incoming objects.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data;
using Slagerij.Core.Data.Models;
using Minoza.Scale.Shared.Infrastructure;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip
{
    public partial class UpdatePackingslipRequestHandler : IRequestHandler<UpdatePackingslipRequest>
    {
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public UpdatePackingslipRequestHandler(IDbConnectionFactory dbConnectionFactory) {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public async Task<Unit> Handle(UpdatePackingslipRequest request, CancellationToken cancellationToken)
        {
            using var con = _dbConnectionFactory.CreateButcherConnection();

            // This list includes rows already marked deleted, so they can still be matched by Id.
            var dbRows = await con.PakbonRegel.Where(i => i.PakbonId == request.PackingSlip.Id).ToListAsync(cancellationToken);

            // De regels komen los van de context binnen (met Product/Batch/Voorraad): alleen de velden en sleutels overnemen.
            var added = new List<(PakbonRegel Row, PakbonRegel DbRow)>();
            foreach (var row in request.PackingSlip.Regels)
            {
                // Id 0 marks a new row. An Id that is not among this slip's rows also becomes an
                // insert, so a row from another slip is never updated.
                var dbRow = row.Id == 0 ? null : dbRows.SingleOrDefault(i => i.Id == row.Id);
                if (dbRow is null)
                {
                    dbRow = new PakbonRegel { PakbonId = request.PackingSlip.Id };
                    // Only the fresh dbRow is attached, not the incoming row, so its detached
                    // Product, Batch and VoorrraadRegel objects are not added.
                    con.PakbonRegel.Add(dbRow);
                    added.Add((row, dbRow));
                }

                CopyRow(row, dbRow);
                // The stock link is set by property name on the change tracker; a null
                // VoorrraadRegel clears it.
                con.Entry(dbRow).Property("VoorrraadRegelId").CurrentValue = row.VoorrraadRegel?.Id;
            }

            // A deleted row that was never saved (Id 0), or one from another slip, is ignored.
            if (request.DeletedPakbonRegel is { Id: > 0 } deleted)
            {
                var dbRow = dbRows.SingleOrDefault(i => i.Id == deleted.Id);
                if (dbRow is not null)
                {
                    dbRow.DeletedOn = DateTime.Now;
                }
            }

            // A single save commits the inserts, the field updates and the DeletedOn mark
            // together.
            await con.SaveChangesAsync(cancellationToken);

            foreach (var (row, dbRow) in added)
            {
                // Generated keys exist only after the save. Copying them back lets a later save
                // match these rows by Id instead of inserting them again.
                row.Id = dbRow.Id;
                row.PakbonId = dbRow.PakbonId;
            }

            return Unit.Value;
        }

        private static void CopyRow(PakbonRegel row, PakbonRegel dbRow)
        {
            dbRow.Omschrijving = row.Omschrijving;
            dbRow.Aantal = row.Aantal;
            dbRow.Prijs = row.Prijs;
            dbRow.Eenheid = row.Eenheid;
            dbRow.Bedrag = row.Bedrag;
            dbRow.Opmerking = row.Opmerking;
            dbRow.Besteld = row.Besteld;
            dbRow.Btw = row.Btw;
            dbRow.Grootboek = row.Grootboek;
            // The Product object wins over the ProductId field; BatchId is copied as-is.
            dbRow.ProductId = row.Product?.Id ?? row.ProductId;
            dbRow.BatchId = row.BatchId;
        }
    }
}
