/*
 * Serializable carrier for a screen event's outcome: its type, numeric result, id, context value
 * and extend-mode flag.
 */
using System;

namespace Velvirex.Helper.Socket.Models
{

    [Serializable]
    public class ScreenResultEvent
    {
        public ScreenEventType EventType { get; set; }

        public int Result { get; set; }

        public long Id { get; set; }

        public long Context { get; set; }

        public bool extendMode { get; set; }
    }
}
