// Stand-in for Windows.Foundation (WinRT async operations and event handlers) and for the
// System.Runtime.WindowsRuntime awaiter extensions: the WinRT host is not here.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncAction
    {
        Task AsTask();
    }

    public interface IAsyncOperation<TResult>
    {
        Task<TResult> AsTask();
    }

    /// <summary>Completed async operations, as the stand-in APIs return them.</summary>
    public static class AsyncInfo
    {
        public static IAsyncOperation<T> FromResult<T>(T result) => new Operation<T>(Task.FromResult(result));
        public static IAsyncAction Completed() => new Action(Task.FromResult(true));

        private sealed class Operation<T> : IAsyncOperation<T>
        {
            private readonly Task<T> task;
            public Operation(Task<T> task) { this.task = task; }
            public Task<T> AsTask() => task;
        }

        private sealed class Action : IAsyncAction
        {
            private readonly Task task;
            public Action(Task task) { this.task = task; }
            public Task AsTask() => task;
        }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static TaskAwaiter<T> GetAwaiter<T>(this global::Windows.Foundation.IAsyncOperation<T> operation) => operation.AsTask().GetAwaiter();
        public static TaskAwaiter GetAwaiter(this global::Windows.Foundation.IAsyncAction action) => action.AsTask().GetAwaiter();
        public static Task<T> AsTask<T>(this global::Windows.Foundation.IAsyncOperation<T> operation) => operation.AsTask();
    }
}
