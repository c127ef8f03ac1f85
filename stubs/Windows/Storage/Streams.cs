// Stand-in for Windows.Storage.Streams (WinRT buffers, DataReader, DataWriter): buffers are byte
// arrays, and DataReader and DataWriter do the real byte work.
using System;
using System.Collections.Generic;
using System.Text;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
    }

    internal sealed class ArrayBuffer : IBuffer
    {
        public ArrayBuffer(byte[] bytes) { Bytes = bytes; Length = (uint)bytes.Length; }

        public byte[] Bytes { get; }
        public uint Length { get; set; }

        public static byte[] BytesOf(IBuffer buffer)
        {
            if (!(buffer is ArrayBuffer array))
            {
                throw new ArgumentException("Not a buffer of this host.", nameof(buffer));
            }
            byte[] bytes = new byte[array.Length];
            Array.Copy(array.Bytes, bytes, bytes.Length);
            return bytes;
        }
    }

    public sealed class DataWriter : IDisposable
    {
        private readonly List<byte> bytes = new List<byte>();

        public void WriteByte(byte value) => bytes.Add(value);

        public void WriteBytes(byte[] value) => bytes.AddRange(value);

        public uint WriteString(string value)
        {
            byte[] encoded = Encoding.UTF8.GetBytes(value);
            bytes.AddRange(encoded);
            return (uint)encoded.Length;
        }

        public IBuffer DetachBuffer()
        {
            IBuffer buffer = new ArrayBuffer(bytes.ToArray());
            bytes.Clear();
            return buffer;
        }

        public void Dispose() { }
    }

    public sealed class DataReader : IDisposable
    {
        private readonly byte[] bytes;
        private int position;

        private DataReader(byte[] bytes) { this.bytes = bytes; }

        public static DataReader FromBuffer(IBuffer buffer) => new DataReader(ArrayBuffer.BytesOf(buffer));

        public uint UnconsumedBufferLength => (uint)(bytes.Length - position);

        public void ReadBytes(byte[] value)
        {
            Array.Copy(bytes, Take(value.Length), value, 0, value.Length);
        }

        public void Dispose() { }

        private int Take(int count)
        {
            if (count > bytes.Length - position)
            {
                throw new ArgumentOutOfRangeException(nameof(count), "The operation attempted to access data outside the valid range.");
            }
            position += count;
            return position - count;
        }
    }
}
