// Stand-in for Unity's AsyncOperationHandle<T> and AsyncOperationStatus (UnityEngine.ResourceManagement.AsyncOperations) used by Addressables (engine stand-in written for this project, not Unity's code).
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations;

public enum AsyncOperationStatus { None, Succeeded, Failed }

// A failed operation still completes its Task, with no result.
internal sealed class Operation<T> : TaskCompletionSource<T>
{
    internal AsyncOperationStatus status;
    internal bool released;

    internal void Finish(T result, AsyncOperationStatus status)
    {
        this.status = status;
        SetResult(result);
    }
}

public struct AsyncOperationHandle<TObject>
{
    readonly Operation<TObject> op;

    internal AsyncOperationHandle(Operation<TObject> op) { this.op = op; }

    public AsyncOperationStatus Status => op.status;
    public TObject Result => op.Task.IsCompleted ? op.Task.Result : default;
    public Task<TObject> Task => op.Task;
    public bool IsValid() => op != null && !op.released;
    internal void Release() => op.released = true;
}
