/*
 * Serializable screen event that carries its type, id, resolution, orientation, frame rate,
 * quality, status and reason as plain values.
 */
using System;

namespace Velvirex.Helper.Socket.Models
{

    [Serializable]
    public class ScreenTccpEvent
    {
        public ScreenTccpEventType EventType { get; set; }

        public int Id { get; set; }


        public int ResolutionWidth { get; set; }

        public int ResolutionHeight { get; set; }

        public int Orientation { get; set; }

        public int ResolutionFps { get; set; }

        public int QualityMode { get; set; }

        public int Status { get; set; }

        public int Reason { get; set; }

        /// <summary>
        /// Starts at -1, unlike the other integer fields, which default to 0.
        /// </summary>
        public int ExtendMode { get; set; } = -1;


    }
}
