// Stand-in for Windows.Foundation (WinRT async operations and event handlers) and for the
// System.Runtime.WindowsRuntime awaiter extension: operations come back already completed, and
// events are raised one after another on the thread pool.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public delegate void DeferralCompletedHandler();

    public sealed class Deferral : IDisposable
    {
        private DeferralCompletedHandler handler;

        public Deferral(DeferralCompletedHandler handler) { this.handler = handler; }

        public void Complete()
        {
            DeferralCompletedHandler completed = handler;
            handler = null;
            completed?.Invoke();
        }

        public void Dispose() => Complete();
    }

    public interface IAsyncOperation<TResult>
    {
        Task<TResult> AsTask();
    }

    /// <summary>Completed async operations, as the stand-in APIs return them.</summary>
    public static class AsyncInfo
    {
        public static IAsyncOperation<T> FromResult<T>(T result) => new Operation<T>(Task.FromResult(result));

        private sealed class Operation<T> : IAsyncOperation<T>
        {
            private readonly Task<T> task;
            public Operation(Task<T> task) { this.task = task; }
            public Task<T> AsTask() => task;
        }
    }

    // Raises an object's events one after another on the thread pool, as WinRT does.
    internal sealed class EventQueue
    {
        private readonly object gate = new object();
        private Task last = Task.FromResult(true);

        public void Post(System.Action raise)
        {
            lock (gate)
            {
                last = last.ContinueWith(_ => raise(), TaskScheduler.Default);
            }
        }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static TaskAwaiter<T> GetAwaiter<T>(this global::Windows.Foundation.IAsyncOperation<T> operation) => operation.AsTask().GetAwaiter();
    }
}
