namespace Jalbevel_Crc
{
    /// <summary>
    /// Table-driven CCITT CRC-16: polynomial 0x1021, most significant bit first, no reflection
    /// and no final XOR. It checks setup files, the controller's setup and the data-log header.
    /// </summary>
    public class JalbevelCrc
    {
        private static readonly ushort[] table = BuildTable();

        private static ushort[] BuildTable()
        {
            ushort[] result = new ushort[256];
            for (int i = 0; i < 256; i++)
            {
                ushort crc = (ushort)(i << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
                result[i] = crc;
            }
            return result;
        }

        /// <summary>
        /// The CRC of data[0..length), starting from seed.
        /// </summary>
        public ushort FastCrc16(ushort seed, byte[] data, int length)
        {
            ushort crc = seed;
            for (int i = 0; i < length; i++)
            {
                crc = (ushort)((crc << 8) ^ table[(crc >> 8) ^ data[i]]);
            }
            return crc;
        }
    }
}
