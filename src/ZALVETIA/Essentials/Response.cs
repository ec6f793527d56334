using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ZALVETIA.Essentials
{
    /// <summary>
    /// The outcome of a backend call. Spellings of one meaning share a value, so a backend's
    /// Succeeded is the Success its caller checks. A new <see cref="Response"/> is Waiting.
    /// </summary>
    public enum CallResult
    {
        Waiting,
        Success,
        OK = Success,
        SUCCESS = Success,
        Succeeded = Success,
        Failed,
        Failure = Failed,
        Error = Failed,
        ERROR = Failed,
        Cancelled
    }

    /// <summary>
    /// Handed to a backend, which sets <see cref="Result"/> now or later. Awaitable: "await response"
    /// resumes once the Result has left Waiting (at once if it already has), on the awaiting
    /// caller's SynchronizationContext (the frame loop), as an awaited Task does.
    /// </summary>
    public class Response
    {
        readonly object gate = new object();
        volatile CallResult _result = CallResult.Waiting;
        Action continuations;

        public CallResult Result
        {
            get => _result;
            set
            {
                Action resume;
                lock (gate)
                {
                    _result = value;
                    if (value == CallResult.Waiting)
                        return;
                    resume = continuations;
                    continuations = null;
                }
                resume?.Invoke();
            }
        }

        /// <summary>
        /// Stops waiting: a Response still Waiting becomes Cancelled and its awaiters resume; a
        /// finished one keeps its Result.
        /// </summary>
        public void Cancel()
        {
            lock (gate)
            {
                if (_result != CallResult.Waiting)
                    return;
            }
            Result = CallResult.Cancelled;
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            readonly Response response;

            public Awaiter(Response response)
            {
                this.response = response;
            }

            public bool IsCompleted => response.Result != CallResult.Waiting;

            public void GetResult()
            {
            }

            public void OnCompleted(Action continuation)
            {
                var context = SynchronizationContext.Current;
                Action resume = context == null ? continuation : () => context.Post(_ => continuation(), null);
                lock (response.gate)
                {
                    if (response._result == CallResult.Waiting)
                    {
                        response.continuations += resume;
                        return;
                    }
                }
                resume();
            }
        }
    }
}
