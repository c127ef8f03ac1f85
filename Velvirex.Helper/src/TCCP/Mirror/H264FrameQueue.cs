/*
 * Passes H264Frame objects from the parsing side to the decode thread through a blocking queue
 * that holds at most ten frames. FrameEnqueue waits when the decoder falls behind, and
 * FrameDequeue waits when nothing is queued. A second background thread samples how many frames
 * went in and out every 200 ms, and once it has five samples it prints the per-interval
 * differences. The counters are updated with Interlocked because the producer, the decode thread
 * and the sampler touch them concurrently.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Velvirex.Helper.TCCP.Mirror
{
    public class H264FrameQueue
    {
        /// <summary>
        /// One 200 ms sample: the frames added and the frames taken during that interval.
        /// </summary>
        private class ScanSnapShot
        {
            public long inCount;

            public long outCount;

            public ScanSnapShot(long inCount, long outCount)
            {
                this.inCount = inCount;
                this.outCount = outCount;
            }
        }

        private class ScanThreadHelper
        {
            private Thread scanThread;

            private int mCurrentScanTime = 0;

            private H264FrameQueue mQueue;

            private List<ScanSnapShot> mScanSnapShotList = new List<ScanSnapShot>();

            public ScanThreadHelper(H264FrameQueue queue)
            {
                mQueue = queue;
                scanThread = new Thread(run);
                scanThread.IsBackground = true;
            }

            public void start()
            {
                scanThread.Start();
            }

            public void run()
            {
                while (mQueue.mScanFlag)
                {
                    // After five samples, roughly one second, each sample's out minus in is
                    // appended; 5 in and 3 out gives -2, meaning the queue grew by two frames in
                    // that slice, and the output looks like n0:-2n1:0….
                    if (mCurrentScanTime == SCAN_MAX_TIME)
                    {
                        long delta = 0;
                        int negativeCount = 0;
                        string reportMsg = "";
                        for (int i = 0; i < SCAN_MAX_TIME; i++)
                        {
                            long tempDelta = mScanSnapShotList[i].outCount - mScanSnapShotList[i].inCount;
                            if (tempDelta < 0)
                            {
                                negativeCount++;
                            }
                            delta += tempDelta;
                            reportMsg += string.Format("n{0}:{1}", i, tempDelta);
                        }
                        Console.WriteLine(reportMsg);
                        mScanSnapShotList.Clear();
                        mCurrentScanTime = 0;
                    }
                    // Each sample reads both counters and then zeroes them, so the next sample
                    // counts only its own interval.
                    mScanSnapShotList.Add(new ScanSnapShot(Interlocked.Read(ref mQueue.mInFrameCount), Interlocked.Read(ref mQueue.mOutFrameCount)));
                    Interlocked.Exchange(ref mQueue.mInFrameCount, 0);
                    Interlocked.Exchange(ref mQueue.mOutFrameCount, 0);
                    mCurrentScanTime++;
                    Thread.Sleep(DEFAULT_SLEEP_TIME);//每隔200ms记录一次监控情况
                }
            }

        }


        private const int SCAN_MAX_TIME = 5;

        private const int DEFAULT_SLEEP_TIME = 200;

        private const int DEFAULT_NEGATIVE_COUNT = 3;

        private const int NORMAL_FRAME_BUFFER_SIZE = 10;

        private BlockingCollection<H264Frame> _frameQueue;

        /// <summary>
        /// Frames currently waiting: it is raised after each Add and lowered after each Take.
        /// </summary>
        private long mTotalFrameCount;

        private int mFullQueueCount = NORMAL_FRAME_BUFFER_SIZE;

        private int mGiveUpFrameCount;

        /// <summary>
        /// Counts the key frames currently waiting in the queue.
        /// </summary>
        private int mKeyFrameCount;

        private long mInFrameCount;

        private long mOutFrameCount;

        private bool mScanFlag;

        private ScanThreadHelper mScanThread;

        public H264FrameQueue()
        {
            // The flag is set before the sampler starts; otherwise its loop would end at once.
            mScanFlag = true;
            mScanThread = new ScanThreadHelper(this);
            mScanThread.start();
            // The queue is bounded to NORMAL_FRAME_BUFFER_SIZE (10), so Add blocks on an eleventh
            // waiting frame until one is taken.
            _frameQueue = new BlockingCollection<H264Frame>(NORMAL_FRAME_BUFFER_SIZE);
        }

        public H264Frame FrameDequeue()
        {
            Log.ETccp("FrameDequeue");
            H264Frame frame = _frameQueue.Take();

            if (frame.type == H264Frame.KEY_FRAME)
            {
                Interlocked.Decrement(ref mKeyFrameCount);
            }
            Interlocked.Increment(ref mOutFrameCount);
            Interlocked.Decrement(ref mTotalFrameCount);
            return frame;
        }

        public void FrameEnqueue(H264Frame frame)
        {
            Log.ETccp("FrameEnqueue");
            if (frame.type == H264Frame.KEY_FRAME)
            {
                Interlocked.Increment(ref mKeyFrameCount);
            }
            _frameQueue.Add(frame);
            Interlocked.Increment(ref mInFrameCount);
            Interlocked.Increment(ref mTotalFrameCount);
        }

        public void stop()
        {
            // Ends the sampler after its current sleep; it does not wake a thread blocked in
            // FrameDequeue.
            mScanFlag = false;
            Interlocked.Exchange(ref mTotalFrameCount, 0);
            Interlocked.Exchange(ref mGiveUpFrameCount, 0);
        }

        /// <summary>
        /// 监控视频帧数量，帧数过多时输出丢帧日志
        /// </summary>
        private void abandonData()
        {
            // The threshold uses integer division, so with ten slots it is 10 / 3 = 3 frames.
            if (Interlocked.Read(ref mTotalFrameCount) >= mFullQueueCount / 3)
            {
                Console.WriteLine("帧数太多,开始丢帧");
                bool flag = false;
                // Enumerating a BlockingCollection does not remove items, so this pass only writes
                // log lines.
                foreach (H264Frame frame in _frameQueue)
                {
                    if (!flag)
                    {
                        Console.WriteLine("丢掉了下一个KEY_FRAME前所有INTER_FRAME");
                    }
                    if (frame.type == H264Frame.NORMAL_FRAME)
                    {
                        flag = true;
                    }
                }
            }
        }

    }
}
