/*
 * Bit and byte helpers: packs eight booleans into a byte with the first element as the top bit,
 * maps letters and digits to and from six-bit codes, copies array tails, and finds where a run of
 * bytes chained by set low bits ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Witness.Plugin.CAT10
{
    public static class Cat10Utilities
    {
        internal const string ExtensionException = "Message segment extension exceeds message range.";

        public static byte BitsToByte(this IReadOnlyList<bool> bits)
        {
            byte result = 0;

            if (bits.Count != 8)
            {
                throw new Exception("Bit list for byte generation did not contain exactly 8 values.");
            }

            for (var i = 0; i <= 7; i++)
            {
                // Element i sets bit 7 - i, so {true, false, false, false, false, false, false,
                // true} gives 0x81.
                if (bits[i]) { result |= (byte)(1 << (7 - i)); }

            } return result;
        }

        public static List<bool> Icao6BitEncoder(this char character)
        {
            int code;
            if ((character >= 'A' && character <= 'Z') || (character >= 'a' && character <= 'z'))
            {
                // Both cases map alike: 'A' (65) and 'a' (97) give 1, 'Z' (90) gives 26.
                code = character % 32;
            }
            else if (character >= '0' && character <= '9')
            {
                // Digits keep their character code, which fits six bits: '5' is 53.
                code = character;
            }
            else
            {
                code = 32; //Invalid... repair character not allowed to be sent.
            }

            //XXX XXXb
            var bits = new List<bool>();
            for (var i = 0; i <= 5; i++)
            {
                // Six bits, most significant first: 53 becomes 110101.
                bits.Add((code & (1 << (5 - i))) == (1 << (5 - i)));
            }

            return bits;
        }

        /// <summary>
        /// Two false entries are inserted at the front of the caller's list, so it must hold
        /// exactly six bits on entry or BitsToByte throws.
        /// </summary>
        public static char Icao6BitDecoder(this List<bool> bits)
        {
            //Add back the two bits that we split off from the byte to send this & make over two bytes.
            bits.Insert(0, false); bits.Insert(0, false);

            var character = Cat10Utilities.BitsToByte(bits);
            char decoded;

            //A - Z
            if (character <= 26 && character > 0){ decoded = Convert.ToChar(character + 64); }
            //0 - 9
            else if (character >= 48 && character <= 57){ decoded = Convert.ToChar(character); }
            //Space
            else if (character == 32) { decoded = Convert.ToChar(character); }
            //<null>
            else if (character == 0) { decoded = ' '; }
            //Substitute character
            else { decoded = Convert.ToChar(26); }

            return decoded;
        }

        public static T[] SubArray<T>(this T[] array, int index)
        {
            return SubArray(array, index, array.Length - index);
        }

        public static T[] SubArray<T>(this T[] array, int index, int length)
        {
            // A length past the end is cut to what remains after index.
            if (array.Length - index < length) { length = array.Length - index; }

            T[] result = new T[length];
            Array.Copy(array, index, result, 0, length);
            return result;
        }


        public static int ReadFirstEnd(this byte[] messageBytes, int startindex)
        {
            // The count is measured from startindex, not from the array start.
            return ReadFirstEnd(messageBytes.SubArray(startindex));
        }

        public static int ReadFirstEnd(this byte[] messageBytes)
        {
            for (var i = 0; i < messageBytes.Length; i++)
            {
                // Returns how many bytes were read, up to and including the first with a clear low
                // bit: {0x03, 0x02} gives 2.
                if ((messageBytes[i] & 1) == 0) { return i + 1; }
            }

            throw new Exception(ExtensionException);
        }
    }
}
