/*
 * Wires the H.264 mirror pipeline into one shared object. RawDataInput hands raw buffers to
 * H264DecodeUtils, whose listener wraps them as H264Frame objects and enqueues them. The decode
 * thread then takes them from the queue and raises OnVideoFrameData with each buffer. The first
 * read of Instance builds the queue, starts the decode thread and registers the listener, so
 * reading it before feeding data is enough to set up the chain.
 */
using System;

namespace Velvirex.Helper.TCCP.Mirror
{
    public class VideoRawDataHelper
    {
        #region 单例模式
        private static VideoRawDataHelper _instance = null;
        private static readonly object obj = new object();
        private DecodeThreadHelper _decodeThread;
        private H264FrameQueue _frameQueue;

        private VideoRawDataHelper()
        {
            _frameQueue = new H264FrameQueue();
            _decodeThread = new DecodeThreadHelper(_frameQueue, new MyVideoFrameCallback(this));
            _decodeThread.start();
            // The listener is registered on the shared H264DecodeUtils instance, so it replaces
            // any listener set earlier.
            H264DecodeUtils.Instance.setOnRawDataCategoryListener(new MyOnRawDataCategoryListener(_frameQueue));
        }
        /// <summary>
        /// 单例获取VideoRawDataHelper类
        /// </summary>
        public static VideoRawDataHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new VideoRawDataHelper();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// 视频帧回调，直接塞入解码渲染器
        /// </summary>
        /// <param name="frame"></param>
        public delegate void OnVideoFrameDataEvent(byte[] frame);


        /// <summary>
        /// 视频帧回调，直接塞入解码渲染器
        /// </summary>
        public event OnVideoFrameDataEvent OnVideoFrameData;

        /// <summary>
        /// 你的线程初始化后可以直接调用本API投递数据到FrameQueue
        /// </summary>
        /// <param name="rawData"></param>
        public void RawDataInput(byte[] rawData)
        {
            // The parse runs on the caller's thread; since enqueueing blocks while ten frames
            // wait, a slow decoder or a slow OnVideoFrameData handler makes this call wait.
            H264DecodeUtils.Instance.isCategory(rawData);
        }


        /// <summary>
        /// 解码线程的回调（回调了解码流数据的包 sps pps data）
        /// </summary>
        private class MyVideoFrameCallback : DecodeThreadHelper.VideoCallback
        {
            private VideoRawDataHelper helper;

            public MyVideoFrameCallback(VideoRawDataHelper helper)
            {
                this.helper = helper;
            }

            public void onAudioFrame(byte[] data)
            {
            }

            //解码后会来到这块
            public void onFrame(byte[] data)
            {
                Log.E("onFrame!!!");
                // Raised on the decode thread, not on the thread that called RawDataInput; with no
                // subscriber the frame is dropped.
                helper.OnVideoFrameData?.Invoke(data);

            }
        }

        /// <summary>
        /// 数据进来时的回调（本API类看到会来的第一个回调）
        /// </summary>
        private class MyOnRawDataCategoryListener : OnRawDataCategoryListener
        {

            public H264FrameQueue queue;

            public MyOnRawDataCategoryListener(H264FrameQueue queue)
            {
                this.queue = queue;
            }

            public void onSpsPps(byte[] sps, byte[] pps)
            {
                Log.E("");
                H264Frame frame = new H264Frame();
                frame.type = H264Frame.SPSPPS;
                frame.sps = sps;
                frame.pps = pps;
                Console.WriteLine("AcceptH264MsgThread, sps pps...");
                queue.FrameEnqueue(frame);
            }

            /// <summary>
            /// 传过来的你直接塞硬解码去渲染吧
            /// </summary>
            /// <param name="video"></param>
            /// <param name="type"></param>
            public void onVideo(byte[] video, int type)
            {
                Log.E("onVideo");
                H264Frame frame = new H264Frame();
                // A type other than KEY_FRAME or NORMAL_FRAME leaves type 0 and bytes null; the
                // frame is still queued, and the decode thread skips it.
                switch (type)
                {
                    case H264Frame.KEY_FRAME:
                        frame.type = H264Frame.KEY_FRAME;
                        // The frame keeps a reference to the array passed in, which for IDR and
                        // non-IDR buffers is the caller's own rawData, so that array must not be
                        // reused while the frame is queued.
                        frame.bytes = video;
                        break;
                    case H264Frame.NORMAL_FRAME:
                        frame.type = H264Frame.NORMAL_FRAME;
                        frame.bytes = video;
                        break;
                }
                queue.FrameEnqueue(frame);
            }

        }
    }

}
