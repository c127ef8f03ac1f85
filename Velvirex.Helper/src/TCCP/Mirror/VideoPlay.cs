/*
 * Delivers encoded H.264 buffers from the decode thread to the VideoCallback given at
 * construction. decodeH264 runs its outer loop once. It searches the buffer for a start code from
 * offset 2 with a KMP matcher, then passes the whole buffer, unchanged, to onFrame and stops.
 */
using System;

namespace Velvirex.Helper.TCCP.Mirror
{
    public class VideoPlay
    {

        private DecodeThreadHelper.VideoCallback mCallback;

        private DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);//当地时区

        public VideoPlay(DecodeThreadHelper.VideoCallback callback)
        {
            mCallback = callback;
        }

        public void decodeAudio(byte[] buff)
        {
            mCallback.onAudioFrame(buff);
        }

        public void decodeH264(byte[] buff)
        {
            bool flag = false;
            byte[] H264Head = { 0x00, 0x00, 0x00, 0x01 };
            byte[] TestHead = { 0x00, 0x00, 0x01, 0x02 };
            byte[] data = null;
            while (true)
            {
                data = buff;
                if (flag)
                {
                    break;
                }
                int remain = data.Length;
                // An empty buffer is swapped for TestHead, but remain stays 0, so the inner loop
                // does not run and onFrame is not called.
                if (remain == 0)
                {
                    data = TestHead;
                }

                int startPos = 0;
                while (data != null && remain > 0 && startPos < remain)
                {
                    // The search starts at startPos + 2, so a start code at offset 0 or 1 is not
                    // matched.
                    int index = KMPMatch(H264Head, data, startPos + 2, remain);
                    if (index == -1)
                    {
                        index = remain;
                    }
                    startPos = index;
                    if (mCallback != null)
                    {
                        long begin = Convert.ToInt64((DateTime.UtcNow - dt1970).TotalMilliseconds);
                        mCallback.onFrame(data);
                        long end = Convert.ToInt64((DateTime.UtcNow - dt1970).TotalMilliseconds);
                        break;
                    }
                }
                flag = true;
            }
        }

        private int KMPMatch(byte[] pattern, byte[] bytes, int start, int remain)
        {
            // Each search sleeps about 1 ms before scanning, so every decodeH264 call that reaches
            // it takes at least that long.
            System.Threading.Thread.Sleep(1);
            int[] lsp = computeLspTable(pattern);
            int j = 0;
            for (int i = start; i < remain; i++)
            {
                while (j > 0 && bytes[i] != pattern[j])
                {
                    j = lsp[j - 1];
                }
                if (bytes[i] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    // i is the index of the pattern's last byte, so i - (j - 1) is its first; a
                    // match ending at index 10 returns 7.
                    return (i - (j - 1));
                }
            }
            return -1;//not found
        }

        private int[] computeLspTable(byte[] pattern)
        {
            // For the pattern 00 00 00 01 the table is [0, 1, 2, 0]: each extra zero extends the
            // matched prefix, and 01 matches no prefix.
            int[] lsp = new int[pattern.Length];
            lsp[0] = 0; //first lsp is always 0
            for (int i = 1; i < pattern.Length; i++)
            {
                int j = lsp[i - 1];
                while (j > 0 && pattern[i] != pattern[j])
                {
                    j = lsp[j - 1];
                }
                if (pattern[i] == pattern[j])
                {
                    j++;
                }
                lsp[i] = j;
            }
            return lsp;
        }

        public void release()
        {
        }

    }
}
