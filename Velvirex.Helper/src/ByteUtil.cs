using System;
using System.Linq;
using System.Text;
using Windows.Storage.Streams;

namespace Velvirex.Helper
{
    /// <summary>
    /// Byte conversions of the TCCP frames and MAC addresses: multi-byte numbers are big-endian,
    /// strings UTF-8.
    /// </summary>
    public static class ByteUtil
    {
        public static byte[] LongToBytes8BigEndian(long value)
        {
            byte[] bytes = new byte[8];
            for (int i = 7; i >= 0; i--, value >>= 8)
            {
                bytes[i] = (byte)value;
            }
            return bytes;
        }

        public static byte[] IntToBytes4BigEndian(int value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        /// <summary>The low two bytes of the value, big-endian (TCCP command and response codes).</summary>
        public static byte[] IntToBytes2(int value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static int Bytes4ToIntBigEndian(byte[] bytes)
        {
            return (bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3];
        }

        public static int Byte1ToInt(byte[] bytes)
        {
            return bytes[0];
        }

        /// <summary>Six bytes of a MAC address, first byte most significant.</summary>
        public static ulong Bytes6ToULong(this byte[] bytes)
        {
            ulong value = 0;
            for (int i = 0; i < 6; i++)
            {
                value = (value << 8) | bytes[i];
            }
            return value;
        }

        public static string Bytes2String(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public static byte[] String2Bytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>Hex of the bytes with no separator; "null" for a null array.</summary>
        public static string ByteArrayInHexString(byte[] bytes)
        {
            return bytes == null ? "null" : ConvertByteArrayToStringInHex(bytes, string.Empty, true);
        }

        /// <summary>Hex pairs joined by the separator, upper or lower case.</summary>
        public static string ConvertByteArrayToStringInHex(byte[] bytes, string separator, bool isUpperCase)
        {
            string format = isUpperCase ? "X2" : "x2";
            return string.Join(separator, bytes.Select(b => b.ToString(format)));
        }

        public static byte[] ConvertIBuffer2ByteArray(IBuffer buffer)
        {
            using (DataReader reader = DataReader.FromBuffer(buffer))
            {
                byte[] bytes = new byte[reader.UnconsumedBufferLength];
                reader.ReadBytes(bytes);
                return bytes;
            }
        }

        /// <summary>
        /// The value of the first [type][length][value] record of the given type in the data, or an
        /// empty array when there is none.
        /// </summary>
        public static byte[] ParseDeviceInfo(byte[] data, byte type)
        {
            int offset = 0;
            while (offset + 1 < data.Length)
            {
                int length = data[offset + 1];
                if (offset + 2 + length > data.Length)
                {
                    break;
                }
                if (data[offset] == type)
                {
                    byte[] value = new byte[length];
                    Array.Copy(data, offset + 2, value, 0, length);
                    return value;
                }
                offset += 2 + length;
            }
            return new byte[0];
        }

        /// <summary>True when the two arrays agree over the length of the shorter one.</summary>
        public static bool IsByteArrayEqualForShorter(byte[] a, byte[] b)
        {
            if (a == null || b == null)
            {
                return false;
            }
            int length = Math.Min(a.Length, b.Length);
            for (int i = 0; i < length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
