/*
 * Fills a label template with values from a LabelData. Replace builds a copy of the label and its
 * items, then walks AllTags in list order and, for each value tag, swaps every occurrence of its
 * Code in each item's Content for the text its Source produces. The template passed in keeps its
 * placeholders, so it can be filled again for the next print. TagBase and ValueTag describe one
 * placeholder; LabelSettings holds two offsets that start at zero.
 */
using Minoza.Scale.Data;

namespace Minoza.Scale.Core
{
    public class LabelSettings
    {
        public int TopOffset { get; set; } = 0;
        public int LeftOffset { get; set; } = 0;
    }

    public static class ReplaceHelper
    {
        /// <summary>
        /// Returns the filled copy; labelData is read only through the tags' Source delegates. A
        /// label with no items gives a copy with an empty item list.
        /// </summary>
        public static Label Replace(Label label, LabelData labelData)
        {
            // Copying first keeps the replacement out of the caller's template items. Only the
            // properties named in these initializers reach the result; any other Label or
            // LabelItem property gets its default value there.
            Label newlabel = new Label()
            { 
                Description = label.Description,
                Height = label.Height,
                Width = label.Width,
                Id = label.Id,
                Items = label.Items.Select(x => new LabelItem() 
                {
                    Id = x.Id,
                    LabelId=x.LabelId,                    
                    Width = x.Width,
                    Height= x.Height,
                    Description= x.Description,
                    AlternativeLabelItem= x.AlternativeLabelItem,
                    Condition= x.Condition,
                    Content= x.Content,
                    Font= x.Font,
                    FontSize= x.FontSize,
                    FontStyle= x.FontStyle,
                    IsMainItem= x.IsMainItem,
                    Left= x.Left,
                    MaxChars= x.MaxChars,
                    MaxRows= x.MaxRows,
                    RowHeight= x.RowHeight,
                    Top= x.Top,
                    Type= x.Type,
                    Rotation= x.Rotation
                }).ToList()
            };

            // Tags run one after another over all items, so text inserted by an earlier tag is
            // searched again by later ones: if a batch field contained "[BATCH_URL]", that code
            // would be replaced too. Tags that are not ValueTag<LabelData> are skipped.
            foreach (var tagBase in AllTags)
            {
                //eenwaarde tag
                if (tagBase is ValueTag<LabelData> tag)
                {
                    // Each tag visits every item, and one Replace call swaps all occurrences of
                    // the code within an item.
                    foreach (var item in newlabel.Items)
                    {
                        // Items with null or empty Content are left as they are.
                        if (!string.IsNullOrEmpty(item.Content))
                        {

                            // Source runs only for items whose Content holds the code. Contains
                            // and Replace compare ordinally and case-sensitively, so
                            // "[product_name]" is not a match.
                            if (item.Content.Contains(tag.Code))
                            {
                                // The value can be null, since most batch fields are nullable;
                                // string.Replace then removes the code, e.g. "Ras: [BATCH_RAS]"
                                // with Ras null becomes "Ras: ".
                                var value = tag.Source(labelData);
                                item.Content = item.Content.Replace(tag.Code, value);
                            }
                        }
                    }
                }
            }

            return newlabel;

        }

        /// <summary>
        /// Shared by every call to Replace; a tag added here is applied to all labels. The "c2",
        /// "C2", "F3" and "0.000" formats follow the current culture, so currency symbol and
        /// decimal separator depend on the machine: weight 1.5 prints as "1.500" or "1,500". Dates
        /// use dd-MM-yyyy and the production time HH:mm on a 24-hour clock; a null BestDateBefore
        /// prints as empty. Production weight always has three decimals followed by " kg".
        /// </summary>
        public static List<TagBase> AllTags = new List<TagBase>()
        {
            new ValueTag<LabelData>()
            {
                // Description is display text for the tag; Code is the literal searched for.
                // [PRODUCT_PRICE] formats the product's own price, while [SCALE_PRICE] formats the
                // TotalPrice of the LabelData, and [PRODUCT_EAN] passes TotalPrice and Weigth to
                // Product.GetEAN.
                Description = "Product - Naam",
                Code = "[PRODUCT_NAME]",
                Source = i=>i.Product.Name
            },
             new ValueTag<LabelData>()
             {
                 Description = "Product - Prijs",
                 Code = "[PRODUCT_PRICE]",
                 Source = i=>i.Product.Price.ToString("c2")
             },
              new ValueTag<LabelData>()
              {
                  Description = "Product - Ingredienten",
                  Code = "[PRODUCT_INGREDIENTS]",
                  Source = i=>i.Product.Ingredients
              },
               new ValueTag<LabelData>()
               {
                   Description = "Product - Allergenen",
                   Code = "[PRODUCT_ALLERGENES]",
                   Source = i=>i.Product.Allergens
               },
                 new ValueTag<LabelData>()
                 {
                     Description = "Product - THT",
                     Code = "[PRODUCT_THT]",
                     Source = i=>i.BestDateBefore?.ToString("dd-MM-yyyy")??String.Empty
                 },
                  new ValueTag<LabelData>()
                  {
                      Description = "SCALE - Datum vandaag",
                      Code = "[SCALE_DATE_TODAY]",
                      Source = i=>i.DateToday.ToString("dd-MM-yyyy")
                  },
                   new ValueTag<LabelData>()
                   {
                       Description = "Product - EAN",
                       Code = "[PRODUCT_EAN]",
                       Source = i=>i.Product.GetEAN(i.TotalPrice,i.Weigth,1)
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Weegschaal - Gewicht",
                       Code = "[SCALE_WEIGHT]",
                       Source = i=>i.Weigth.ToString("F3")
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Weegschaal - Prijs",
                       Code = "[SCALE_PRICE]",
                       Source = i=>i.TotalPrice.ToString("C2")
                   },
                   
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Number",
                       Code = "[BATCH_NUMBER]",
                       Source = i=>i.BatchData.BatchNumber
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Date",
                       Code = "[BATCH_DATE]",
                       Source = i=>i.BatchData.SlachtDatum
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Ras",
                       Code = "[BATCH_RAS]",
                       Source = i=>i.BatchData.Ras
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - EG slagerij",
                       Code = "[BATCH_EG_SLAGERIJ]",
                       Source = i=>i.BatchData.EGSlagerij
                   },
                    new ValueTag<LabelData>()
                   {
                       Description = "Batch - EG slachterij",
                       Code = "[BATCH_EG_SLACHTERIJ]",
                       Source = i=>i.BatchData.EGSlachterij
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - EG uitnsijderij",
                       Code = "[BATCH_EG_UITSNIJDERIJ]",
                       Source = i=>i.BatchData.EGUitnsijderij
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Herkomst",
                       Code = "[BATCH_LAND_HERKOMST]",
                       Source = i=>i.BatchData.LandVanHerkomst
                   },
                    new ValueTag<LabelData>()
                   {
                       Description = "Batch - Geboren in",
                       Code = "[BATCH_LAND_GEBOREN]",
                       Source = i=>i.BatchData.LandGeboren
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Gemest in",
                       Code = "[BATCH_LAND_GEMEST]",
                       Source = i=>i.BatchData.LandGemest
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Geslacht in",
                       Code = "[BATCH_LAND_GESLACHT]",
                       Source = i=>i.BatchData.LandGeslacht
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Uitgesneden in",
                       Code = "[BATCH_LAND_UITGESNEDEN]",
                       Source = i=>i.BatchData.LandUitgesneden
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Batchnummer leverancier",
                       Code = "[BATCH_EXTERN_NUMMER]",
                       Source = i=>i.BatchData.ExternBatchNummer
                   },

                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Leverancier",
                       Code = "[BATCH_LEVERANCIER]",
                       Source = i=>i.BatchData.Leverancier
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - URL",
                       Code = "[BATCH_URL]",
                       Source = i=>i.BatchData.URL
                   },
                   new ValueTag<LabelData>()
                   {
                       Description = "Batch - Barcode",
                       Code = "[BATCH_BARCODE]",
                       Source = i=>i.BatchData.BatchBarcode
                   },
                    new ValueTag<LabelData>()
                    {
                        Description = "Productie - Batchnummer",
                        Code = "[PRODUCTION_BATCH]",
                        Source = i=>i.Production.BatchNumber
                    },
                    new ValueTag<LabelData>()
                    {
                        Description = "Productie - Recept",
                        Code = "[PRODUCTION_NAME]",
                        Source = i=>i.Production.Name
                    },
                    new ValueTag<LabelData>()
                    {
                        Description = "Productie - Datum",
                        Code = "[PRODUCTION_DATE]",
                        Source = data=>data.Production.ProductionDate.ToString("dd-MM-yyyy")
                    },
                    new ValueTag<LabelData>()
                    {
                        Description = "Productie - Tijd",
                        Code = "[PRODUCTION_TIME]",
                        Source = data=>data.Production.ProductionDate.ToString("HH:mm")
                    },
                    new ValueTag<LabelData>()
                    {
                        Description = "Productie - Batchgewicht",
                        Code = "[PRODUCTION_WEIGHT]",
                        Source = data=> $"{data.Production.Weight:0.000} kg"
                    },                    
        };
    }

    public abstract class TagBase
    {
        public string Description { get; set; }
        /// <summary>
        /// Code must not be empty: Contains matches an empty string in any Content, and
        /// string.Replace throws ArgumentException for an empty old value.
        /// </summary>
        public string Code { get; set; } = String.Empty;
    }


    /// <summary>
    /// Pairs a code with a function that turns a T into the replacement text; Replace only uses
    /// instances where T is LabelData.
    /// </summary>
    public class ValueTag<T> : TagBase
    {
        /// <summary>
        /// The default returns an empty string, so a tag without its own Source erases its code
        /// from the label. Being virtual, a subclass can compute the value instead of assigning a
        /// delegate.
        /// </summary>
        public virtual Func<T, string> Source { get; set; } = _ => String.Empty;
    }
}
