using System;

namespace ZALVETIA.Essentials.Coroutines.CustomCoroutines
{
    public enum YieldState
    {
        /// <summary>
        /// Not started yet.
        /// </summary>
        None = 0,
        Yielding,
        Done,
        Error
    }

    /// <summary>
    /// Something a CustomCoroutine can wait for: it is finished once its State is Done or Error,
    /// and StateChanged tells when the state moves.
    /// </summary>
    public interface IYield
    {
        YieldState State { get; }

        event Action<IYield> StateChanged;
    }

    public static class YieldExtensions
    {
        public static bool IsFinished(this IYield yield)
        {
            return yield.State == YieldState.Done || yield.State == YieldState.Error;
        }

        /// <summary>
        /// Runs the action now if the yield is already finished, else once when it finishes.
        /// </summary>
        public static void WhenFinished<T>(this T yield, Action<T> action) where T : IYield
        {
            if (yield.IsFinished())
            {
                action(yield);
                return;
            }

            Action<IYield> handler = null;
            handler = y =>
            {
                if (!y.IsFinished())
                    return;
                y.StateChanged -= handler;
                action(yield);
            };
            yield.StateChanged += handler;
        }
    }
}
