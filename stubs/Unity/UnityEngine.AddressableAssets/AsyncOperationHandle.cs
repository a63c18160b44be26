// Stand-in for Unity's UnityEngine.ResourceManagement.AsyncOperations (AsyncOperationHandle<T>, AsyncOperationStatus) used by Addressables (engine stand-in written for this project, not Unity's code).
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class AsyncOperation<T>
    {
        internal readonly TaskCompletionSource<T> source = new TaskCompletionSource<T>();
        internal T result;
        internal AsyncOperationStatus status;
        internal Exception exception;
        internal Action<AsyncOperationHandle<T>> completed;

        internal bool IsDone => status != AsyncOperationStatus.None;

        internal void Finish(T value, AsyncOperationStatus status, Exception exception)
        {
            result = value;
            this.status = status;
            this.exception = exception;
            var handlers = completed;
            completed = null;
            try { handlers?.Invoke(new AsyncOperationHandle<T>(this)); }
            catch (Exception e) { Debug.LogException(e); }
            source.TrySetResult(value);   // a failed load still completes its Task, with no result
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly AsyncOperation<TObject> op;

        internal AsyncOperationHandle(AsyncOperation<TObject> op) { this.op = op; }

        public bool IsDone => op != null && op.IsDone;
        public AsyncOperationStatus Status => op?.status ?? AsyncOperationStatus.None;
        public TObject Result => op != null ? op.result : default;
        public Exception OperationException => op?.exception;
        public float PercentComplete => IsDone ? 1f : 0f;
        public Task<TObject> Task => op?.source.Task ?? System.Threading.Tasks.Task.FromResult(default(TObject));

        // A handler added after completion runs at once.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (op == null) return;
                if (op.IsDone) value?.Invoke(this);
                else op.completed += value;
            }
            remove { if (op != null) op.completed -= value; }
        }
    }
}
