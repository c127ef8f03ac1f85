/*
 * Runs a background consumer that pulls H.264 frames from a shared H264FrameQueue and hands each
 * to a VideoPlay, which reports it through the caller's VideoCallback. The constructor only builds
 * the thread, so start must follow to run it. shutdown clears the loop flag, interrupts the thread
 * and then releases the player.
 */
using System;
using System.Threading;

namespace Velvirex.Helper.TCCP.Mirror
{
    public class DecodeThreadHelper
    {
        private H264FrameQueue _frameQueue;
        private VideoPlay videoPlay;
        private Thread decodeThread;
        /// <summary>
        /// The loop reads this on each pass, and shutdown clears it so the loop ends instead of
        /// taking another frame.
        /// </summary>
        private bool isPlaying = true;

        public interface VideoCallback
        {
            void onFrame(byte[] data);

            void onAudioFrame(byte[] data);
        }

        public DecodeThreadHelper(H264FrameQueue frameQueue, VideoCallback videoCallback)
        {
            _frameQueue = frameQueue;
            videoPlay = new VideoPlay(videoCallback);
            decodeThread = new Thread(run);
            // As a background thread it does not keep the process alive if shutdown is never
            // called.
            decodeThread.IsBackground = true;
        }

        public void start()
        {
            decodeThread.Start();
        }

        public void run()
        {
            try
            {
                while (isPlaying)
                {
                    H264Frame frame = _frameQueue.FrameDequeue();
                    if (frame == null)
                    {
                        Thread.Sleep(1);//1ms
                        continue;
                    }
                    switch (frame.type)
                    {
                        case H264Frame.SPSPPS:
                            // The parameter sets are joined SPS first, then PPS, and passed in one
                            // decode call; with a 10-byte SPS and a 4-byte PPS the buffer is 14
                            // bytes and the PPS starts at offset 10.
                            byte[] sbuffer = new byte[frame.pps.Length + frame.sps.Length];
                            Array.Copy(frame.sps, 0, sbuffer, 0, frame.sps.Length);
                            Array.Copy(frame.pps, 0, sbuffer, frame.sps.Length, frame.pps.Length);
                            videoPlay.decodeH264(sbuffer);
                            break;
                        case H264Frame.KEY_FRAME:
                        case H264Frame.NORMAL_FRAME:
                            videoPlay.decodeH264(frame.bytes);
                            break;
                        // Any other type, such as a frame whose type was never set, is dropped.
                        default:
                            break;
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
                // shutdown interrupts the wait for the next frame.
            }
        }

        public void shutdown()
        {
            isPlaying = false;
            decodeThread.Interrupt();
            if (videoPlay != null)
            {
                videoPlay.release();
            }
        }
    }
}
