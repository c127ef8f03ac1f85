/*
 * Wraps a socket with a timestamp, a destroy flag and a type label; IsConnect and Handle
 * dereference Socket directly, so Socket must be set first.
 */
using System;
using System.Net.Sockets;

namespace Velvirex.Dictionary.Entity
{
    public class SocketClientModel
    {
        public Socket? Socket { get; set; }

        public string? LastTime { get; set; }

        public bool IsDestroy { get; set; }

        public bool IsConnect => Socket!.Connected;

        public IntPtr Handle => Socket!.Handle;

        public string? SocketType { get; set; }
    }
}
