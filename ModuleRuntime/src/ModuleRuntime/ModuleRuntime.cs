/*
 * Supplies the exception types and the unload hook for a module's load and shutdown.
 * ModuleLoadException carries a load failure, and its subclass adds a second exception raised
 * while the first was being handled; it serializes that exception and prints both.
 * ModuleUninitializer is a process-wide stack of EventHandler delegates. AddHandler pushes onto it
 * under a shared lock, and when DomainUnload or ProcessExit fires, the singleton runs every pushed
 * handler under the same lock.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;

namespace ModuleRuntime
{
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ModuleLoadException(string message) : base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// The placeholders take, in order, the exception type, the message, the inner exception
        /// and the nested exception; a missing exception leaves an empty section between its
        /// markers.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private Exception _nestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // This reads the same key that GetObjectData writes, so a deserialized instance gets
            // its nested exception back; renaming one key without the other breaks the round trip.
            NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get { return _nestedException; }
            set { _nestedException = value; }
        }

        public override string ToString()
        {
            string inner = InnerException != null ? InnerException.ToString() : string.Empty;
            string nested = NestedException != null ? NestedException.ToString() : string.Empty;
            string message = Message ?? string.Empty;
            // For example, with the message "load failed" and no nested exception, the output
            // holds the type name and message, then the inner text between the primary markers,
            // and nothing between the nested markers.
            string result = string.Format(formatString, GetType(), message, inner, nested);
            GC.KeepAlive(this);
            return result;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", NestedException, typeof(Exception));
            GC.KeepAlive(this);
        }
    }

    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Both AddHandler and SingletonDomainUnload take this lock, so no handler can be pushed
        /// while the stack is being run.
        /// </summary>
        private static object @lock;

        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // The handler is prepared here so that it can later run inside the constrained
                // region of SingletonDomainUnload.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created before the singleton, so it exists before any caller can reach
            // AddHandler through _ModuleUninitializer.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            // One handler is attached to both events, so if both fire, the stacked handlers run
            // once for each.
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // Enumerating a Stack yields the most recently pushed item first, so handlers run
                // in the reverse of their registration order. An exception from one handler stops
                // the rest, and the finally block still releases the lock.
                foreach (object handler in this)
                {
                    ((EventHandler)handler)(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }
    }
}
