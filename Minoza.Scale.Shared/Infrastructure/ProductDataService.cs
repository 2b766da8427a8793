/*
 * Holds the selected product with its price and total, and raises OnChange whenever SetProductData
 * replaces it.
 */
using Minoza.Scale.Data;

namespace Minoza.Scale.Shared.Infrastructure
{
    public class ProductData
    {
        public Data.Product Product { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
    }
    
    public class ProductDataService
    {
        /// <summary>
        /// Assigning this property directly skips OnChange, so subscribers only hear about changes
        /// made through SetProductData.
        /// </summary>
        public ProductData ProductData { get; set; } = new();

        public event Action OnChange;
        
        public void SetProductData(ProductData data)
        {
            this.ProductData = data;
            NotifyStateChanged();
        }

        private void NotifyStateChanged() => OnChange?.Invoke();
    }
}
