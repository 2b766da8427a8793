namespace Slagerij.Core.Data.Models
{
    public enum VoorraadStatus
    {
        InVoorraad,
        Overschreven,
        Verwerkt,
        InToonbank,
        Verkocht,
        Afval
    }
}
