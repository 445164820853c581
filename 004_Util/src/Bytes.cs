/*
 * Static byte-array helpers for little-endian ushort conversion, trailing-zero trimming, chunking,
 * prefix comparison, decimal formatting, slicing and bit-field extraction, plus a comparer that
 * lets byte arrays act as dictionary or set keys by content.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
namespace Util
{
    public class Bytes
    {
        /// <summary>
        /// Low byte first: 0x1234 gives {0x34, 0x12}.
        /// </summary>
        public static byte[] UShort2Bytes(ushort s) {
            return new byte[] { (byte)s, (byte)(s >> 8) };
        }

        public static ushort Bytes2UShort(byte[] b) {
            return BitConverter.ToUInt16(b);
        }

        public static byte[] RemoveEndZero(byte[] origin) {
            var tmp = origin.ToList();
            // Walks back from the end and stops at the first nonzero byte, so interior zeros stay
            // and an all-zero array becomes empty.
            for (int i = origin.Length -1; i >= 0; i--) {
                if (origin[i] != 0) break;
                tmp.RemoveAt(i);
            }
            return tmp.ToArray();
        }

        public static List<byte[]> SplitMsg(byte[] msg, int maxLength) {
            var ret = new List<byte[]>();
            int remLength = msg.Length, localIter = 0;
            while (localIter < remLength) {
                // Every chunk is maxLength bytes except possibly the last: 10 bytes with maxLength
                // 4 give chunks of 4, 4 and 2, and empty input gives an empty list.
                var tempLength = Math.Min(remLength-localIter, maxLength);
                var temp = new byte[tempLength];
                Array.Copy(msg, localIter, temp, 0, tempLength);
                localIter += tempLength;
                ret.Add(temp);
            }
            return ret;
        }

        public static bool FuzzyEqual(byte[] l, byte[] r, int fuzzyCnt) {
            // Only the first fuzzyCnt bytes are compared, and arrays shorter than that never
            // match.
            if (Math.Min(l.Length, r.Length) < fuzzyCnt) return false;
            for (int i = 0; i < fuzzyCnt; ++i) {
                if (l[i] != r[i]) return false;
            }
            return true;
        }

        public static string Bytes2Decimal(byte[] bs, string split = "-") {
            var res = "";
            for (int i = 0; i < bs.Length; ++i) {
                if (i != 0) res += split;
                res += Convert.ToString(bs[i], 10);
            }
            return res;
        }

        public static byte[] GrepBytes(byte[] target, int fromIndex, int grepLength) {
            var ret = new byte[grepLength];
            // If the slice would run past the end, all grepLength returned bytes stay zero.
            if (target.Length >= fromIndex+grepLength) {
                for (int i = fromIndex; i < fromIndex+grepLength; i++) {
                    ret[i - fromIndex] = target[i];
                }
            }
            return ret;
        }

        public static byte GetBitValue(byte value, int fromIndex, int length) {
            int toIndex = Math.Min(fromIndex + length, 8);
            fromIndex = Math.Min(fromIndex, 8);
            // The modulo by 2^toIndex drops the higher bits and the division by 2^fromIndex drops
            // the lower ones, truncated by the cast: 182 (0b10110110) with fromIndex 2 and length
            // 3 gives 182 % 32 = 22, then 22 / 4 = 5.5, cast to 5 (0b101).
            return (byte)((value % Math.Pow(2, toIndex)) / Math.Pow(2, fromIndex));
        }

        public static byte GetOneBit(byte value, int index) {
            return Bytes.GetBitValue(value, index, 1);
        }


    }
    public class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] left, byte[] right)
        {
            if (left == null || right == null)
            {
                return left == right;
            }
            return left.SequenceEqual(right);
        }
        public int GetHashCode(byte[] key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            // Summing bytes gives equal contents equal hashes, and arrays holding the same bytes
            // in another order collide.
            return key.Sum(b => b);
        }
    }
}
