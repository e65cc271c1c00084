/*
 * Static helpers that convert, search and reshape byte arrays and strings, with no state shared
 * between calls. Replace locates its target through FindSubArrayInArray, which confirms each
 * candidate position with CompareArrays, and it hands the resized array back through its ref
 * parameter. The Shuffle overloads reorder the caller's collection in place, while the other
 * methods return a new array or string. ByteArrayToHexaString output is read back by
 * StringValuesToByteArray, whereas HexaStringToByteArray expects separator-delimited tokens.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Raltanex.Utils
{
    public class ArrayTools
    {
        /// <summary>
        /// Splits each byte into its high and low nibble, in that order, so the output is twice as
        /// long; 0xAB becomes 0x0A, 0x0B.
        /// </summary>
        public static byte[] GetHalfByteDataFromBytes(byte[] data)
        {
            byte[] dataOut = new byte[data.Length * 2];
            for (int i = 0; i < dataOut.Length; i += 2)
            {
                dataOut[i] = (byte)(data[i / 2] >> 4);
                dataOut[i + 1] = (byte)(data[i / 2] & 0x0F);
            }
            return dataOut;
        }

        public static byte[] GetBytesFromHalfBytes(byte[] data)
        {
            // Each input pair becomes one byte, high nibble first, and an odd trailing byte is
            // ignored; adding into the zeroed slot joins the halves while the second is at most
            // 0x0F, so 0x0A, 0x0B gives 0xAB.
            byte[] dataOut = new byte[data.Length / 2];
            for (int i = 0; i < dataOut.Length; i++)
            {
                dataOut[i] += (byte)(data[i * 2] << 4);
                dataOut[i] += data[i * 2 + 1];
            }
            return dataOut;
        }

        public static T[] Shuffle<T>(Random rnd, T[] array)
        {
            int n = array.Length;
            while (n > 1)
            {
                // An in-place Fisher–Yates pass: Next(n--) draws k from 0 to n-1 using the count
                // before decrementing, and the swap then targets the decremented n, the last
                // unfixed slot; with 3 items the first pass swaps index 2 with index 0, 1 or 2.
                int k = rnd.Next(n--);
                T temp = array[n];
                array[n] = array[k];
                array[k] = temp;
            }

            return array;
        }

        /// <summary>
        /// Same in-place shuffle as the array overload, through the list indexer; the same list
        /// instance is returned.
        /// </summary>
        public static List<T> Shuffle<T>(Random rnd, List<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                int k = rnd.Next(n--);
                T temp = list[n];
                list[n] = list[k];
                list[k] = temp;
            }

            return list;
        }

        /// <summary>
        /// Replaces only the first occurrence and returns its index, or -1 with sourceArray
        /// untouched when oldValue is absent.
        /// </summary>
        public static int Replace(ref byte[] sourceArray, byte[] oldValue, byte[] newValue)
        {
            int index = FindSubArrayInArray(sourceArray, oldValue);
            if (index == -1)
                return index;
            // Replacing 2 bytes with 3 in a 10-byte array gives 11 bytes, filled as prefix, new
            // value, then the tail after the old value.
            byte[] newSourceArray = new byte[sourceArray.Length + (newValue.Length - oldValue.Length)];
            Array.Copy(sourceArray, newSourceArray, index);
            Array.Copy(newValue, 0, newSourceArray, index, newValue.Length);
            Array.Copy(sourceArray, index + oldValue.Length, newSourceArray, index + newValue.Length, sourceArray.Length - index - oldValue.Length);
            sourceArray = newSourceArray;
            return index;
        }

        public static int FindSubArrayInArray(byte[] sourceArray, byte[] searchedArray)
        {
            return FindSubArrayInArray(sourceArray, 0, searchedArray);
        }

        /// <summary>
        /// Returns the first start at or after sourceIndex, or -1; searchedArray needs at least one
        /// byte because its first element is read.
        /// </summary>
        public static int FindSubArrayInArray(byte[] sourceArray, int sourceIndex, byte[] searchedArray)
        {
            byte[] tempArray = new byte[searchedArray.Length];

            for (int i = sourceIndex; i < sourceArray.Length; i++)
            {
                if (sourceArray[i] == searchedArray[0])
                {
                    // Once a candidate leaves too few bytes, every later one leaves fewer, so the
                    // search can end with -1.
                    if (sourceArray.Length - i < searchedArray.Length)
                        return -1;

                    Array.Copy(sourceArray, i, tempArray, 0, searchedArray.Length);

                    if (CompareArrays(tempArray, searchedArray))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Arrays of different length are never equal; two empty arrays are.
        /// </summary>
        public static bool CompareArrays(byte[] array1, byte[] array2)
        {
            if (array1.Length != array2.Length)
                return false;
            for (int i = 0; i < array1.Length; i++)
            {
                if (array1[i] != array2[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// FormD splits "é" into "e" plus a combining mark, and dropping non-spacing marks keeps
        /// "e"; the result stays decomposed. Any exception, such as for null, returns the input as
        /// given.
        /// </summary>
        public static string RemoveDiacritics(string s)
        {
            try
            {
                string normalizedString = s.Normalize(NormalizationForm.FormD);
                StringBuilder stringBuilder = new StringBuilder();

                for (int i = 0; i < normalizedString.Length; i++)
                {
                    Char c = normalizedString[i];
                    if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                        stringBuilder.Append(c);
                }

                return stringBuilder.ToString();
            }
            catch
            {
                return s;
            }
        }

        /// <summary>
        /// The range is inclusive on UTF-16 code values; with 32..126, 'é' (233) is replaced.
        /// </summary>
        public static string LimitCharsRange(string s, int from, int to, char replacement)
        {
            StringBuilder result = new StringBuilder();
            foreach (var c in s.ToCharArray())
            {
                if (c < from || c > to)
                    result.Append(replacement);
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        /// <summary>
        /// Any parse failure, including "100000000" which exceeds 255, yields 0, the same as a
        /// parsed "0".
        /// </summary>
        public static byte BinaryStringToByte(string binaryString)
        {
            byte result = 0;

            try
            {
                result = Convert.ToByte(binaryString, 2);
            }
            catch
            { }

            return result;
        }

        /// <summary>
        /// Two uppercase hex digits per byte, no separator: {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string ByteArrayToHexaString(byte[] byteArray)
        {
            string temp = "";

            foreach (byte b in byteArray)
                temp += b.ToString("X2");

            return temp;
        }

        public static byte[] HexaStringToByteArray(string hexaString, char separator)
        {
            // "0A, FF" with ',' gives {0x0A, 0xFF} after trimming; an empty token throws
            // FormatException.
            return hexaString.Split(separator).Select(item => Convert.ToByte(item.Trim(), 16)).ToArray();
        }

        public static string ByteArrayValuesToString(byte[] byteData)
        {
            // Decodes the bytes as UTF-16 little-endian, two bytes per character.
            return Encoding.Unicode.GetString(byteData);
        }

        public static byte[] StringValuesToByteArray(string stringData)
        {
            // Reads two-character hex pairs, so "0AFF" gives {0x0A, 0xFF}; an odd final character
            // is ignored.
            byte[] result = new byte[stringData.Length / 2];
            for (int i = 0; i < stringData.Length / 2; i++)
            {
                result[i] = byte.Parse(stringData.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
            return result;
        }

        public static byte[] BinarySerializeObject(object objectToSerialize)
        {
            using (var memoryStream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(memoryStream, objectToSerialize);
                var binaryData = new byte[memoryStream.Length];
                memoryStream.Seek(0, SeekOrigin.Begin);
                memoryStream.Read(binaryData, 0, (int)memoryStream.Length);
                return binaryData;
            }
        }

        public static object BinaryDeserializeObject(byte[] serializeData)
        {
            using (var memoryStream = new MemoryStream())
            {
                memoryStream.Write(serializeData, 0, serializeData.Length);
                memoryStream.Seek(0, SeekOrigin.Begin);
                return new BinaryFormatter().Deserialize(memoryStream);
            }
        }

        public static string ArrayValuesToString(Array array, string separator)
        {
            // Appends a separator after every element, then strips the last one; an empty array
            // gives "" and a null element throws.
            string result = "";

            foreach (object o in array)
                result += o.ToString() + separator;

            if (result != "")
                result = result.Remove(result.Length - separator.Length);

            return result;
        }

        public static string GetSubstring(string source, int startPosition,
            int substringLength)
        {
            if (startPosition < 0)
                throw new ArgumentException("StartPosition must be greater than zero.");

            if (substringLength == 0) return "";

            if (substringLength < 0)
            {
                // A negative length takes characters ending at startPosition: "abcdef", start 4,
                // length -2 gives "cd"; when the count reaches past the start, as with start 2 and
                // length -5, the text before the start, "ab", is returned.
                if (startPosition > -substringLength)
                    return source.Substring(startPosition + substringLength,
                        -substringLength);
                else
                    return source.Substring(0, startPosition);
            }

            // A positive length is clamped to the end: start 4, length 10 on "abcdef" gives "ef";
            // a start past the end throws from Substring.
            if ((source.Length) > (startPosition + substringLength))
                return source.Substring(startPosition, substringLength);
            else
                return source.Substring(startPosition,
                    source.Length - startPosition);
        }

        /// <summary>
        /// Returns the start of every non-overlapping occurrence, so "aaaa" with "aa" gives [0, 2].
        /// </summary>
        public static List<int> NthIndexOf(string s, string match)
        {
            List<int> result = new List<int>();
            // An empty match would never advance the position, so an empty list is returned
            // instead.
            if (match.Length == 0)
                return result;

            int i = 0;
            do
            {
                i = s.IndexOf(match, i);
                if (i != -1)
                {
                    result.Add(i);
                    i += match.Length;
                }
            } while (i != -1);

            return result;
        }

        /// <summary>
        /// Compares rows by reference and returns the position in the view's current sort and
        /// filter order, or -1 when the view does not show the row.
        /// </summary>
        public static int GetDataRowIndexInDataView(DataRow row, DataView dataView)
        {
            for (int i = 0; i < dataView.Count; i++)
            {
                if (dataView[i].Row == row)
                    return i;
            }
            return -1;
        }

    }
}
