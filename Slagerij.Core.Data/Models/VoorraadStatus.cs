/*
 * Stock states numbered 0 to 6 by declared order, plus alias names that reuse those same numbers.
 */
namespace Slagerij.Core.Data.Models
{
    public enum VoorraadStatus
    {
        /// <summary>
        /// Value 0, shared by the six aliases set to InVoorraad below.
        /// </summary>
        InVoorraad,
        Overschreven,
        Verwerkt,
        InToonbank,
        Verkocht,
        Afval,
        VerkochtGewogen,

        // other names the scale screens use for the same values
        Aanwezig = InVoorraad,
        InStock = InVoorraad,
        OnStock = InVoorraad,
        OpVoorraad = InVoorraad,
        MetEtiket = InVoorraad,
        Afgeboekt = InVoorraad,

        /// <summary>
        /// An alias equals its target, so Enum.Parse of "Inbox" gives 3, equal to InToonbank, while
        /// ToString on 3 may return any of its names.
        /// </summary>
        InStore = InToonbank,
        Toonbank = InToonbank,
        OpToonbank = InToonbank,
        Sales = InToonbank,
        BeschikBaar = InToonbank,
        Inbox = InToonbank,

        Sold = Verkocht,
        Expired = Verkocht,
        VerkochtPakbon = Verkocht,

        Consumed = Verwerkt,
        Exported = Verwerkt,
        Versneden = Verwerkt,

        Waste = Afval,
        Snijverlies = Afval
    }
}
