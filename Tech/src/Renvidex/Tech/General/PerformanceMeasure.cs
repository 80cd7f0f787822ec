/*
 * Times a block of code: the stopwatch starts in the constructor and stops in Dispose, which logs
 * the elapsed milliseconds with the name and details through Log.Debug, so it is used by wrapping
 * the work in a using statement.
 */
using System.Diagnostics;
using Tech.General;

namespace Renvidex.Tech.General
{
    public class PerformanceMeasure : System.IDisposable
    {
        private readonly string _name;
        private readonly string _details;
        private readonly Stopwatch _stopwatch;

        public PerformanceMeasure(string name, string details)
        {
            _name = name;
            _details = details;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        public PerformanceMeasure(string name)
        {
            _name = name;
            // Without details the logged line ends after the separator.
            _details = string.Empty;
            _stopwatch = new Stopwatch();
            _stopwatch.Start();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            Log.Debug($"#{_name}#[{_name}] took {_stopwatch.ElapsedMilliseconds}ms | {_details}");
        }
    }
}
