/*
 * Holds every value a printed label can be filled with: the date, weight and prices from the
 * scale, a best-before date, batch traceability data, the product, the label layout and a
 * production run. ReplaceHelper's tags read these properties to fill the placeholder codes in a
 * label's items.
 */
using Minoza.Scale.Data;

namespace Minoza.Scale.Core
{
    public class LabelData
    {
        /// <summary>
        /// Set to local time when the instance is created, so an object that is reused keeps that
        /// first moment.
        /// </summary>
        public DateTime DateToday { get; set; } = DateTime.Now;

        public decimal Weigth { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }

        public DateTime? BestDateBefore { get; set; }
        /// <summary>
        /// Defaults to an empty object so tags that read its members work on a freshly created
        /// instance.
        /// </summary>
        public BatchData BatchData { get; set; } = new BatchData();
        public Product Product { get; set; } = new Product();
        public Label Label { get; set; } = new Label();

        public ProductionData Production { get; set; } = new ProductionData();
    }

    public class ProductionData
    {
        public string BatchNumber { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public decimal Weight { get; set; }
        public DateTime ProductionDate { get; set; }
    }
    public class BatchData
    {
        public int VoorraadId { get; set; }
        public string? BatchNumber { get; set; }
        public string? Ras { get; set; }
        public string? SlachtDatum { get; set; }
        public string? Leverancier { get; set; }
        public string? Boer { get; set; }
        public string? EGSlagerij { get; set; }
        public string? EGSlachterij { get; set; }
        public string? EGUitnsijderij { get; set; }
        public string? LandVanHerkomst { get; set; }
        public string? LandGeboren { get; set; }
        public string? LandGemest { get; set; }
        public string? LandGeslacht { get; set; }
        public string? LandUitgesneden { get; set; }
        public string? ExternBatchNummer { get; set; }

        public string? URL { get; set; }
        /// <summary>
        /// Ten digits with leading zeros: VoorraadId 4711 gives "0000004711".
        /// </summary>
        public string BatchBarcode => $"{this.VoorraadId:0000000000}";
    }
}
