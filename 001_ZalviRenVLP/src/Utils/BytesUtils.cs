/*
 * Converts 32-bit integers to and from little-endian byte order whatever the host's endianness,
 * and compares byte arrays element by element.
 */
using System;
using System.Text;

namespace ZalviRen.VLP.Utils
{
    public class BytesUtils
    {
        public static byte[] ConverToLittleEndian(int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return bytes;
        }

        /// <summary>
        /// On big-endian hosts this reverses the caller's array in place, so the argument itself
        /// changes. Only the first four bytes are read.
        /// </summary>
        public static int ConverFromLittleEndian(byte[] value)
        {
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(value);

            return BitConverter.ToInt32(value, 0);
        }

        /// <summary>
        /// A pair with any null counts as unequal, including two nulls.
        /// </summary>
        public static bool Compare(byte[] arr1, byte[] arr2)
        {
            if (arr1 == null || arr2 == null)
                return false;

            if (arr1.Length != arr2.Length)
                return false;

            for (int i = 0; i < arr1.Length; i++)
            {
                if (arr1[i] != arr2[i])
                    return false;
            }

            return true;
        }
    }
}
