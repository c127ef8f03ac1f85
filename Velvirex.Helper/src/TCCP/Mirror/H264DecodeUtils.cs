/*
 * Sorts raw H.264 buffers by the NAL unit type found after a four-byte start code and passes them
 * to a registered listener as parameter sets or as key and normal frames. One shared instance
 * keeps the last SPS and PPS it saw, so an SPS and its PPS can arrive in separate buffers and
 * still be reported together. setOnRawDataCategoryListener must be called before isCategory is fed
 * data, because the reporting branches call mListener directly.
 */
using System;

namespace Velvirex.Helper.TCCP.Mirror
{
    public class H264DecodeUtils
    {
        #region 单例模式
        private static H264DecodeUtils _instance = null;
        private static readonly object obj = new object();

        /// <summary>
        /// 单例获取H264DecodeUtils类
        /// </summary>
        public static H264DecodeUtils Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists, and the
                // second test stops two threads that both passed the first from each creating one.
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new H264DecodeUtils();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// These are kept across calls, so a PPS buffer can be paired with an SPS from an earlier
        /// call.
        /// </summary>
        private byte[] mPps = null;
        private byte[] mSps = null;

        private const int NonIDR = 0x01;
        private const int IDR = 0x05;
        private const int SEI = 0x06;
        private const int SPS = 0x07;
        private const int PPS = 0x08;
        private const int AccessUnitDelimiter = 0x09;

        public OnRawDataCategoryListener mListener;

        /// <summary>
        /// 判断是音频还是视频
        /// </summary>
        /// <param name="frame"></param>
        public void isCategory(byte[] frame)
        {
            // The null test must come before isAccessUnitDelimiter, which reads frame.Length.
            if (frame == null)
            {
                Console.WriteLine("annexb not match.");
                return;
            }
            if (isAccessUnitDelimiter(frame))
            {
                return;
            }

            //若长度小于5，则不是需要的数据
            if (frame.Length < 5)
            {
                return;
            }

            //第5位判断视频类型
            int naluType = frame[4] & 0x1F;
            // The NAL type is the low five bits of the byte after the start code; 0x67 gives 7
            // (SPS), 0x65 gives 5 (IDR) and 0x41 gives 1 (non-IDR).
            if (naluType == SPS)
            {
                // An SPS in a buffer of its own is kept until its PPS comes.
                mSps = frame;
                //传入sps和pps信息
                //查找下一个起始码
                for (int i = 5; i < frame.Length - 4; i++)
                {
                    // Example: for 00 00 00 01 67 a b 00 00 00 01 68 c 00 00 00 01 65 …, the
                    // search stops at i = 7, so mSps is bytes 0–6. Byte 11 is 0x68, a PPS, and the
                    // next search stops at j = 13, so mPps is bytes 7–12 and bytes 13 onward go
                    // out as a KEY_FRAME.
                    if (frame[i] == 0x00 && frame[i + 1] == 0x00 && frame[i + 2] == 0x00 && frame[i + 3] == 0x01)
                    {
                        //把sps找出来
                        mSps = new byte[i];
                        Array.Copy(frame, 0, mSps, 0, i);
                        //此时的i+4刚好来到下一个0x00 0x00 0x00 0x01 ,看看是不是pps
                        if ((frame[i + 4] & 0x1F) == PPS)
                        {
                            //继续寻找下一个 0x00 0x00 0x00 0x01
                            for (int j = i + 5; j < frame.Length - 4; j++)
                            {
                                // If no start code follows the PPS, the loop ends without
                                // reporting anything and only mSps is updated.
                                if (frame[j] == 0x00 && frame[j + 1] == 0x00 && frame[j + 2] == 0x00
                                    && frame[j + 3] == 0x01)
                                {
                                    mPps = new byte[j - i];
                                    Array.Copy(frame, i, mPps, 0, j - i);
                                    mListener.onSpsPps(mSps, mPps);
                                    //判断是否还有关键帧，有的话拷过去返回去
                                    byte[] bytes = new byte[frame.Length - j];
                                    Array.Copy(frame, j, bytes, 0, frame.Length - j);
                                    // The tail after the PPS is sent as a key frame without
                                    // checking its own NAL type.
                                    mListener.onVideo(bytes, H264Frame.KEY_FRAME);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else if (naluType == PPS && mSps != null)
            {
                // This runs only when an SPS was stored earlier; a PPS seen before any SPS is
                // dropped, as are SEI and other types not tested here.
                mPps = frame;
                mListener.onSpsPps(mSps, mPps);
            }
            else if (naluType == IDR)
            {
                mListener.onVideo(frame, H264Frame.KEY_FRAME);
            }
            else if (naluType == NonIDR)
            {
                //传入非关键帧信息
                mListener.onVideo(frame, H264Frame.NORMAL_FRAME);
            }
        }

        //判断是否是音频
        bool isAudio(byte[] frame)
        {
            // Tests bytes 4 and 5 against a fixed two-byte marker; buffers shorter than six bytes
            // never match.
            if (frame.Length < 6)
            {
                return false;
            }
            return frame[4] == (byte)0xFF && frame[5] == (byte)0xF9;
        }


        bool isSps(byte[] frame)
        {
            if (frame.Length < 5)
            {
                return false;
            }
            //第0001   后的那个位是否是7
            return (frame[4] & 0x1F) == SPS;
        }

        bool isPps(byte[] frame)
        {
            if (frame.Length < 5)
            {
                return false;
            }
            return (frame[4] & 0x1F) == PPS;
        }

        bool isKeyFrame(byte[] frame)
        {
            if (frame.Length < 5)
            {
                return false;
            }
            return (frame[4] & 0x1F) == IDR;
        }

        static bool isAccessUnitDelimiter(byte[] frame)
        {
            if (frame.Length < 5)
            {
                return false;
            }
            return (frame[4] & 0x1F) == AccessUnitDelimiter;
        }

        public void setOnRawDataCategoryListener(OnRawDataCategoryListener listener)
        {
            mListener = listener;
        }

    }
}
