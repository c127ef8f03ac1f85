/*
 * Holds one queued decode item: SPSPPS frames carry sps and pps, while KEY_FRAME and NORMAL_FRAME
 * frames carry their data in bytes.
 */
namespace Velvirex.Helper.TCCP.Mirror
{
    public class H264Frame
    {
        public const int SPSPPS = 0x02;
        public const int KEY_FRAME = 0x04;
        public const int NORMAL_FRAME = 0x05;
        public const int AUDIO_FRAME = 0x06;

        public int type { get; set; }

        public byte[] sps { get; set; }

        public byte[] pps { get; set; }

        public byte[] bytes { get; set; }
    }
}
