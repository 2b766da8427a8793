/*
 * EG number and country code of the local slaughterhouse, as constants.
 */
namespace Minoza.Scale.Shared.Components.Butcher.Stock.Clearance
{
    public static class LocalSlaughterhouse
    {
        public const string EgNumber = "9425";
        public const string Country = "NL";
    }
}
