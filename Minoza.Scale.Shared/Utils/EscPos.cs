/*
 * Static ESC/POS command strings and bytes for a receipt printer, built by joining the ESC, FS and
 * GS control characters with command letters and parameter bytes.
 */
using System;

namespace Minoza.Scale.Shared.Utils
{
    public class EscPos
    {
        static string ESC = Convert.ToString((char)27);
        static string FS = Convert.ToString((char)28);
        static string GS = Convert.ToString((char)29);

        public static string initialize = ESC + "@";

        /// <summary>
        /// Adding a char to a string appends that single character, so '\x1' adds the control byte
        /// 1, not the digit.
        /// </summary>
        public static string logo = GS + "F" + FS + "p" + '\x1' + '\x0';
        public static byte[] logo2 = new byte[] { 29, 40, 76, 6, 0, 48, 69, 32, 32, 1, 1 };

        public static string left = ESC + "a" + '\x0';
        public static string euroSing = ESC + "t" + '\x80';

        public static string center = ESC + "a" + '\x1';
        public static string right = ESC + "a" + '\x2';

        public static string normal = ESC + "!" + '\x0';

        // en Bold
        public static string enBold = ESC + "G" + '\x1';
        // dis Bold
        public static string disBold = ESC + "G" + '\x0';

        public static string vet = ESC + "!" + '\x18';
        public static string totaal = GS + "!" + '\x1';

        public static string cut = GS + "V" + '\x0';

        /// <summary>
        /// '\x1B' is the same character as ESC.
        /// </summary>
        public static string drawer = '\x1B' + "p" + '\x0' + '\x19' + '\xFA';
    }
}
