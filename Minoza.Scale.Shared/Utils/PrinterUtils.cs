using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Minoza.Scale.Shared.Utils
{
    public static class PrinterUtils
    {
        public enum LabelSize
        {
            Small = 0,
            Large = 1,
        }
        
        [Flags]
        public enum PrinterStatus
        {
            Normal = 0,
            RemoveLabel = 1,
            EndOfRoll = 2,
            Cancelled = 3,
            Error = 4,
        }

        /// <summary>
        /// Method for splitting the data into multiple parts of at most the given length
        /// </summary>
        public static IEnumerable<byte[]> Split(byte[] value, int bufferLength)
        {
            int countOfArray = value.Length / bufferLength;
            if (value.Length % bufferLength > 0)
                countOfArray++;
            for (int i = 0; i < countOfArray; i++)
            {
                yield return value.Skip(i * bufferLength).Take(bufferLength).ToArray();
            }
        }
        
        /// <summary>
        /// Method for converter a image to bit array in wanted order
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public static byte[] Convert(Bitmap bmp)
        {
            // Each row starts on a new byte, so a width that is not a multiple of eight pads its last byte
            byte[] byteArray = new byte[(bmp.Width + 7) / 8 * bmp.Height];
            int index = 0;

            for (int row = 0; row < bmp.Height; row++)
            {
                for (int col = 0; col < bmp.Width; col++)
                {
                    Color color = bmp.GetPixel(col, row);

                    if (color.B != 255 || color.G != 255 || color.R != 255)
                    {
                        int byteIndex = index / 8;
                        int bitPosition = col % 8;

                        // Set the bit corresponding to the pixel's position in the byte array
                        byteArray[byteIndex] |= (byte)(1 << (7 - bitPosition));
                    }
                    
                    index++;
                }

                index += (8 - bmp.Width % 8) % 8;
            }

            return byteArray;
        }

        public static byte[] GetBGRValues(Bitmap bmp)
        {
            // Lock the bitmap's bits.
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadOnly, bmp.PixelFormat);

            // Get the address of the first line.
            IntPtr ptr = bmpData.Scan0;

            // Calculate the number of bytes per row.
            int bytesPerRow = bmpData.Width * Image.GetPixelFormatSize(bmp.PixelFormat) / 8;

            // Create a byte array for the pixel data.
            byte[] pixelData = new byte[bmp.Height * bytesPerRow];

            // Copy the pixel values into the byte array.
            for (int y = 0; y < bmp.Height; y++)
            {
                Marshal.Copy(ptr, pixelData, y * bytesPerRow, bytesPerRow);
                ptr += bmpData.Stride;
            }

            // Unlock the bitmap's bits.
            bmp.UnlockBits(bmpData);

            return pixelData;
        }


        /// <summary>
        /// Method for converting Base64 string to Bitmap
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static Bitmap Base64StringToBitmap(string base64String)
        {
            using (MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(base64String)))
            {
                ms.Position = 0;
                // A copy, because an image read from a stream needs that stream for its lifetime
                using Image image = Image.FromStream(ms);
                Bitmap bitmap = new Bitmap(image);
                ms.Close();
                return bitmap;
            }

        }

        /// <summary>
        /// Method for converting a byte array to a hex string
        /// </summary>
        /// <param name="ba"></param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2} ", b);
            return hex.ToString();
        }

        /// <summary>
        /// Method for splitting a string into lines of at most the given length
        /// </summary>
        /// <param name="stringToSplit"></param>
        /// <param name="maximumLineLength"></param>
        public static MatchCollection SplitToLines(string stringToSplit, int maximumLineLength)
        {
            return Regex.Matches(stringToSplit, @"(.{1," + maximumLineLength + @"})(?:\s|$)");

        }

        /// <summary>
        /// Method for getting the current STatus of printer from the array containing the answer on status request
        /// </summary>
        public static PrinterStatus GetPrinterStatus(byte[] statusArray)
        {


            Dictionary<byte[], PrinterStatus> PossibleStatusCombinations = new Dictionary<byte[], PrinterStatus>();

            PossibleStatusCombinations.Add(new byte[3] { 0x30, 0x15, 0xBE }, PrinterStatus.RemoveLabel);
            PossibleStatusCombinations.Add(new byte[3] { 0x31, 0x15, 0xBE }, PrinterStatus.EndOfRoll);
            
            PossibleStatusCombinations.Add(new byte[3] { 0xc, 0x6, 0xBE }, PrinterStatus.Normal);
            
         
            foreach (KeyValuePair<byte[], PrinterStatus> combination in PossibleStatusCombinations)
            {

                int patternLength = combination.Key.Length;
                int totalLength = statusArray.Length;

                for (int i = 0; i <= totalLength - patternLength; i++)
                {
                    int j = 0;
                    for (; j < patternLength; j++)
                    {
                        if (combination.Key[j] != statusArray[i + j])
                        {
                            break;
                        }
                    }
                    if (j == patternLength)
                    {
                        return combination.Value;
                    }
                }


            }

            return PrinterStatus.Normal;
        }
    }
}
