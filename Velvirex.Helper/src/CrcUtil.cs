namespace Velvirex.Helper
{
    public static class CrcUtil
    {
        /// <summary>CRC-8 (polynomial x^8 + x^2 + x + 1, initial value 0) over the whole array.</summary>
        public static byte CRC8(byte[] data)
        {
            byte crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0x07) : (byte)(crc << 1);
                }
            }
            return crc;
        }
    }
}
