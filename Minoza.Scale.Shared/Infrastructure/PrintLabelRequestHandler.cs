#if !BROWSER
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using EasyNetQ;
using MediatR;
using Minoza.Scale.Core;
using Minoza.Scale.Data;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SQLite;
using Unit = MediatR.Unit;

namespace Minoza.Scale.Shared.Infrastructure
{
    public class PrintLabelRequestHandler : IRequestHandler<PrintLabelRequest>
    {
        private readonly IPrinterService _printerService;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly LabelService _labelService;

        public PrintLabelRequestHandler(IPrinterService printerService, IDbConnectionFactory dbConnectionFactory, LabelService labelService)
        {
            this._printerService = printerService;
            this._dbConnectionFactory = dbConnectionFactory;
            this._labelService = labelService;
        }

        public async Task<Unit> Handle(PrintLabelRequest request, CancellationToken cancellationToken)
        {
            var db = await this._dbConnectionFactory.GetLocalDbAsync();
            
            try
            {
                var labelData = new LabelData()
                {
                    Product = request.Product,
                    Weigth = request.Weight,
                    Price = request.Price,
                    TotalPrice = request.TotalPrice,
                    BatchData = request.BacthData,
                    BestDateBefore = request.BestBeforeDate
                };
                
                var label = await db
                    .Table<Data.Label>()
                    .FirstOrDefaultAsync(i => i.Id == request.LabelId);

                if (label == null)
                {
                    return Unit.Value;
                }

                var items = await db.Table<LabelItem>().Where(i => i.LabelId == label.Id).ToListAsync();

                label.Items = items;

                var deviceSettings = await db
                    .Table<DeviceSettings>()
                    .FirstOrDefaultAsync();

                var settings = new LabelSettings()
                {
                    LeftOffset = deviceSettings.LeftOffset,
                    TopOffset = deviceSettings.TopOffset
                };
                var labelImages = this._labelService.GenerateLabel(label, labelData, settings, true);

                List<Image> labels = new List<Image>();
                
                for (int i = 0; i < request.LabelQuantity; i++)
                {
                    labels.AddRange(labelImages);
                }
                await this._printerService.PrintLabelListAsync(labels);
                return Unit.Value;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.StackTrace);
                throw;
            }

        }
    }
}
#endif
