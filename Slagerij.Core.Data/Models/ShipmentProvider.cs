/*
 * Two shipment providers: PostNl is 0 and MyParcel is 1.
 */
namespace Slagerij.Core.Data.Models
{
    public enum ShipmentProvider
    {
        PostNl,
        MyParcel
    }
}
