/*
 * Describes a screen-mirroring configuration: the platform, the supported media formats, size
 * bounds, control flags and encoder limits for bit rate, frame rate and key-frame interval.
 */
using System.Collections.Generic;

namespace Velvirex.Helper.TCCP.Models
{
    public class TccpExConfigModel
    {
        public string platform { get; set; }
        public VideoFormat video_formats { get; set; }

        public AudioFormat audio_formats { get; set; }

        public int height { get; set; }
        public int width { get; set; }
        public int height_max { get; set; }
        public int width_max { get; set; }
        public int height_min { get; set; }
        public int width_min { get; set; }
        public int control { get; set; }
        public int be_control { get; set; }
        //设置比特率
        //设置最大帧率
        //设置关键帧间隔
        public long maxBitRate { get; set; }
        public int maxFps { get; set; }
        public float iFrameInterval { get; set; }

        public List<string> colorFormats { get; set; }

        /// <summary>
        /// Format names sit in a values list inside VideoFormat and AudioFormat rather than
        /// directly on the model.
        /// </summary>
        public class VideoFormat
        {
            public List<string> values;
        }

        public class AudioFormat
        {
            public List<string> values;
        }
    }
}
