/*
 * Links two products as parent and child, each exposed both as an id and as a navigation property.
 */
namespace Slagerij.Core.Data.Models
{
    public class ProductRelation
    {
        public int ParentProductId { get; set; }
        public virtual Product ParentProduct { get; set; }
        public int ChildProductId { get; set; }
        public virtual Product ChildProduct { get; set; }
    }
}
