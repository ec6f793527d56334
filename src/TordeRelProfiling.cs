using System;
using System.Diagnostics;
using UnityEngine.Profiling;

/// <summary>
/// Profiler samples and time measurements that end when the returned object is disposed (a second
/// dispose does nothing).
/// </summary>
public static class TordeRelProfiling
{
    private class Sample : IDisposable
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private readonly string measureFormat;
        private bool disposed;

        public Sample(string label, string measureFormat)
        {
            this.measureFormat = measureFormat;
            if (label != null)
                Profiler.BeginSample(label);
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (measureFormat != null)
                UnityEngine.Debug.Log(string.Format(measureFormat, stopwatch.Elapsed.TotalMilliseconds));
            else
                Profiler.EndSample();
        }
    }

    public static IDisposable Profile(string label)
    {
        return new Sample(label, null);
    }

    /// <summary>
    /// Logs the elapsed milliseconds through the format, e.g. "Loading took {0} ms".
    /// </summary>
    public static IDisposable MeasureTime(string format)
    {
        return new Sample(null, format);
    }
}
