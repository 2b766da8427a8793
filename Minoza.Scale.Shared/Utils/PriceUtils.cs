/*
 * Helpers that add a btwType percentage to a price and title-case a string.
 */
using System;
using System.Globalization;

namespace Minoza.Scale.Shared.Utils
{
    public static class PriceUtils
    {
        public static decimal CalculateInclusifBtw(decimal price, int btwType)
        {
            // The decimal cast avoids integer division: a btwType of 21 gives 1.21, so a price of
            // 100 becomes 121.
            decimal exclusifBtwType = ((decimal)btwType / 100) + 1;
            return price * exclusifBtwType;
        }

        public static string ToTitleCase(this string s)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(s.ToLower());
        }
        
    }
}
