/*
 * Provides scoped owners for native memory used when passing strings to native code.
 * UnicodeStringMarshaler copies a string into a global-heap buffer and hands its address to the
 * caller, and ScopedNativeBuffer frees its buffer through Module. marshal_context keeps such
 * owners in a list and disposes them together. Memory is freed only on Dispose, and each owner
 * resets its pointer so that a repeated disposal frees nothing twice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        public static bool _Needs_Context = true;
    }

    internal class ScopedNativeBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        /// <summary>
        /// Calls FreeNativeMemory with _ptr when it is set, and clears it afterwards, so a
        /// second Dispose frees nothing.
        /// </summary>
        private unsafe void FreeBuffer()
        {
            if (_ptr != null)
            {
                Module.FreeNativeMemory((void*)_ptr);
                _ptr = null;
            }
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // This frees the buffer whatever the value of disposing, unlike marshal_context, which
            // cleans up only when disposing is true.
            FreeBuffer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    internal class UnicodeStringMarshaler : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
        {
            // If _from_object is null, StringToHGlobalUni returns IntPtr.Zero, so the caller
            // receives a null pointer and FreeHandle later skips freeing.
            IntPtr p = Marshal.StringToHGlobalUni(_from_object);
            _ip = p;
            *_to_object = (char*)_ip.ToPointer();
            GC.KeepAlive(this);
        }

        private void FreeHandle()
        {
            // The zero check covers the case where no buffer was ever allocated. _ip is reset
            // afterwards.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            FreeHandle();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Cleanup walks this list from first to last and disposes only the IDisposable entries;
        /// any other entry is just dropped when the list is cleared.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void CleanUp()
        {
            foreach (object item in _clean_up_list)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // Clearing after the loop makes a second Dispose do nothing. An exception from one
            // entry skips both the remaining entries and the clear.
            _clean_up_list.Clear();
            GC.KeepAlive(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Cleanup runs only on the disposing path, so Dispose(false) leaves every entry in
            // place.
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
