/*
 * Describes one media stream: audio or video type, TCP or UDP transport, protocol, port, an
 * untyped JSON payload and typed audio or video payload objects. Nothing in the class links
 * payload to payloadAudio or payloadVideo, so each is set and read on its own.
 */
using Newtonsoft.Json.Linq;

namespace Velvirex.Helper.TCCP.Models
{
    public class TccpPlayModel
    {
        /// <summary>
        /// 音频
        /// </summary>
        public static readonly int TYPE_AUDIO = 1;

        /// <summary>
        /// 视频
        /// </summary>
        public static readonly int TYPE_VIDEO = 2;

        /// <summary>
        /// The constant groups reuse 1 and 2, so a value means something only against its own
        /// field: type against TYPE_* and transmit against TRANSMIT_*. Because these are static
        /// readonly rather than const, they cannot serve as case labels in a switch.
        /// </summary>
        public static readonly int TRANSMIT_TCP = 1;

        public static readonly int TRANSMIT_UDP = 2;

        public int type
        {
            get;
            set;
        }

        public int transmit
        {
            get;
            set;
        }

        public int protocol
        {
            get;
            set;
        }

        public int port
        {
            get;
            set;
        }

        /// <summary>
        /// The payload is held as raw JSON, so its shape is not checked here.
        /// </summary>
        public JObject payload
        {
            get;
            set;
        }

        /// <summary>
        /// 音频负载数据
        /// </summary>
        public PAYLOAD_AUDIO payloadAudio
        {
            get;
            set;
        }

        /// <summary>
        /// 视频负载数据
        /// </summary>
        public PAYLOAD_VIDEO payloadVideo
        {
            get;
            set;
        }

        public class PAYLOAD_AUDIO
        {
            /// <summary>
            /// The ENCODE_TYPE_* values go with encodeType, and the CHANNEL_CONFIG_* values go with
            /// channelConfig.
            /// </summary>
            public static readonly int ENCODE_TYPE_MP3 = 1;

            public static readonly int ENCODE_TYPE_AAC = 2;

            public static readonly int ENCODE_TYPE_PCM = 3;

            public static readonly int CHANNEL_CONFIG_MONO = 1;

            public static readonly int CHANNEL_CONFIG_STEREO = 2;

            public int encodeType
            {
                get;
                set;
            }

            /// <summary>
            /// sampleRate is an unsigned 64-bit value, unlike the int fields around it.
            /// </summary>
            public ulong sampleRate
            {
                get;
                set;
            }

            public int channelConfig
            {
                get;
                set;
            }

            public int audioBits
            {
                get;
                set;
            }
        }

        public class PAYLOAD_VIDEO
        {
            /// <summary>
            /// Video encodeType has its own values 1 and 2, which overlap the audio encode values.
            /// </summary>
            public static readonly int ENCODE_TYPE_H264 = 1;

            public static readonly int ENCODE_TYPE_H265 = 2;

            public int encodeType
            {
                get;
                set;
            }

            public int width
            {
                get;
                set;
            }

            public int height
            {
                get;
                set;
            }

            public int dpi
            {
                get;
                set;
            }

            public int iFrameInterval
            {
                get;
                set;
            }

            public int frameRate
            {
                get;
                set;
            }
        }
    }
}
