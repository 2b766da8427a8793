/*
 * Same order as ShipmentProvider, so a numeric cast maps PostNl to PostNL and MyParcel to
 * MyParcel.
 */
namespace Slagerij.Core.Data.Models
{
    public enum ShipmentType
    {
        PostNL,
        MyParcel
    }
}
