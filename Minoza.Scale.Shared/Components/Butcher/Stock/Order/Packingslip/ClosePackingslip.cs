/*
 * Closes a customer packing slip through MediatR: the handler loads the slip by id, stamps the
 * delivery time in UTC, marks it closed and saves, then prints it as a receipt. The receipt is
 * built as one ESC/POS command string from the slip object passed in the request, not from the
 * freshly loaded row, so its customer, lines and batches must already be loaded by the caller.
 * Because saving comes first, a failing print throws after the slip is already stored as closed.
 */
using MediatR;
using Unit = MediatR.Unit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using Minoza.Scale.Data;
using Minoza.Scale.Shared.Hardware;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Utils;

using Pakbon = Slagerij.Core.Data.Models.Pakbon;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip
{
    /// <summary>
    /// Carries the packing slip to close; only its Id is used to find the database row.
    /// </summary>
    public class ClosePackingslipRequest : IRequest
    {
        public ClosePackingslipRequest(Pakbon packingslip)
        {
            Packingslip = packingslip;
        }

        public Pakbon Packingslip { get; }
    }

    public class ClosePackingslipRequestHandler : IRequestHandler<ClosePackingslipRequest>
    {
        private readonly ILogger<ClosePackingslipRequestHandler> _logger;
        private readonly IDbConnectionFactory _dbConnectionFactory;

        public ClosePackingslipRequestHandler(ILogger<ClosePackingslipRequestHandler> logger,
            IDbConnectionFactory dbConnectionFactory)
        {
            _logger = logger;
            _dbConnectionFactory = dbConnectionFactory;
        }

        public async Task<Unit> Handle(ClosePackingslipRequest request, CancellationToken cancellationToken)
        {
            using var con = _dbConnectionFactory.CreateButcherConnection();

            var dbpackingslip = await con.Pakbon.Where(i => i.Id == request.Packingslip.Id).SingleOrDefaultAsync();

            // Aflevertijd is written in UTC, so readers must convert it before showing local time.
            dbpackingslip.Aflevertijd = DateTime.UtcNow;
            dbpackingslip.IsClosed = true;

            _logger.LogInformation("Close packingslip {PackingslipId} on Mettler scale", request.Packingslip.Id);

            await con.SaveChangesAsync();

            PrintPackingslip(request.Packingslip);

            return Unit.Value;
        }

        /// <summary>
        /// Builds the receipt top to bottom: a bold header with customer address, slip number and
        /// date, then per line a description, an optional batch line and a price line, then the
        /// total and a centered bold footer before the cut command.
        /// </summary>
        private void PrintPackingslip(Pakbon pakbon)
        {
            _logger.LogInformation("Print packingslip {PackingslipId} to Espon receipt printer", pakbon.Id);

            using var con = _dbConnectionFactory.CreateButcherConnection();

            var settings = con.Settings.SingleOrDefault();

            decimal total = 0;

            string printText = EscPos.initialize;
            printText += System.Text.Encoding.UTF8.GetString(EscPos.logo2);

            printText += EscPos.enBold;
            printText += "\n\rPAKBON\n\n\r";
            printText += pakbon.Klant.GetFullName() + "\n\r";
            printText += pakbon.Klant.Straat + " " + pakbon.Klant.Huisnummer + "\n\r";
            printText += pakbon.Klant.Postcode + " " + pakbon.Klant.Plaats + "\n\n\r";

            printText += $"Bonnummer: {pakbon.Id}\n\r";
            printText += $"Datum: {pakbon.Datum}\n\r";
            printText += EscPos.disBold;
            printText += "\n\n";

            foreach (var regel in pakbon.Regels)
            {
                printText += $"{regel.Omschrijving,-40}\n\r";

                if (regel.Batch is not null)
                {
                    // The batch line holds the collective batch number, the external number in
                    // parentheses and the birth country only when these are non-blank, and the
                    // batch date as day-month-year.
                    var batchLine = "  Batch " + regel.Batch.VerzamelBatctNummer;
                    if (!string.IsNullOrWhiteSpace(regel.Batch.ExternBatchNummer))
                    {
                        batchLine += " (" + regel.Batch.ExternBatchNummer + ")";
                    }
                    batchLine += $" {regel.Batch.Datum:dd-MM-yy}";
                    if (!string.IsNullOrWhiteSpace(regel.Batch.LandGeboren))
                    {
                        batchLine += " " + regel.Batch.LandGeboren;
                    }

                    printText += $"{batchLine,-40}\n\r";
                }

                string prijsString;

                // Lines in unit ST are priced per piece with a whole-number quantity, for example
                // Prijs 2.50 and Aantal 3 print 7.50.
                if (regel.Eenheid == "ST")
                {
                    prijsString = regel.Prijs.ToString("F2");
                    // The euro sign and price are right-aligned in 25 characters, the quantity in
                    // 7 and the unit left-aligned in 4, keeping the columns lined up line after
                    // line.
                    printText += $"{EscPos.euroSing + prijsString,25} {regel.Aantal.ToString("f0"),7} {regel.Eenheid,-4} {EscPos.euroSing}{(regel.Prijs * regel.Aantal).ToString("F2")}\n\n\r";
                    total += regel.Prijs * regel.Aantal;
                }
                else
                {
                    // Other units divide the price by 1000 before multiplying, for example Prijs
                    // 12.50 and Aantal 400 give 5.00; the quantity prints with two decimals.
                    prijsString = regel.Prijs.ToString("F2");
                    printText += $"{EscPos.euroSing + prijsString,25} {regel.Aantal.ToString("f2"),7} {regel.Eenheid,-4} {EscPos.euroSing}{(regel.Prijs / 1000 * regel.Aantal).ToString("F2")}\n\n\r";
                    total += regel.Prijs / 1000 * regel.Aantal;
                }
            }

            // The total is the sum of exactly the line amounts printed above.
            printText += $"Totaalbedrag {EscPos.euroSing}{total:F2}\n\r";

            printText += EscPos.enBold;
            printText += EscPos.center;

            printText += "\n\n";
            printText += "Bestel 24 uur per dag op\n\r";
            printText += "www.slagerijgoenga.nl\n\r";

            // Bold and alignment are reset after the footer so the printer is back in its default
            // state for the next job.
            printText += EscPos.disBold;
            printText += EscPos.left;

            printText += "\n\n\n\n\n";

            printText += EscPos.cut;

            RawPrinterHelper.SendStringToPrinter("EPSON TM-T20III Receipt6", printText);
        }
    }
}
