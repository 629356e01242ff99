/*
 * Measures elapsed time with a Stopwatch started in the constructor and reports it in minutes,
 * seconds or milliseconds. Lap records the time since the previous lap. PrintResume writes the
 * heading, each lap and a total through PrintMessage, which writes only when _enabled is set and
 * the output is VSOutput. Dispose stops the watch, prints the summary and resets, so a using block
 * times its body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;

namespace FenveRix.Diagnostics
{
    [Preserve(AllMembers = true)]
    public class Chronometer : IDisposable
    {
        const string SEPARATOR = "----------------------------------------";
        const string OUTPUT_FORMAT = "{0}: {1} {2}";
        const string DEFAULT_PREFIX = "Elapsed Time";
        private readonly Stopwatch _sw;
        private readonly ChronometerOutput _output;
        private readonly bool _enabled;
        private readonly OutputUnit _unit;
        private readonly string _unitStr;

        private string _title;
        /// <summary>
        /// Adds the title on its own line when one was set; Trim drops the trailing newline that
        /// AppendLine leaves.
        /// </summary>
        private string ResumeTitle
        {
            get
            {
                StringBuilder sb = new StringBuilder("CHRONOMETER RESUME");
                if (!string.IsNullOrEmpty(_title))
                {
                    sb.AppendLine();
                    sb.AppendLine(_title);
                }

                return sb.ToString().Trim();
            }
        }

        /// <summary>
        /// Reads the stopwatch as a fractional count of the chosen unit, so 1500 ms gives 1.5 in
        /// Seconds; a unit with no case gives 0.
        /// </summary>
        public double Elapsed
        {
            get
            {
                var result = 0.0D;
                var t = _sw.Elapsed;
                switch (_unit)
                {
                    case OutputUnit.Minutes:
                        result = _sw.Elapsed.TotalMinutes;
                        break;

                    case OutputUnit.Seconds:
                        result = _sw.Elapsed.TotalSeconds;
                        break;

                    case OutputUnit.Miliseconds:
                        result = _sw.Elapsed.TotalMilliseconds;
                        break;
                }

                return result;
            }
        }

        private readonly List<LapInfo> _lasps = new List<LapInfo>();

        public Chronometer(bool enabled)
            : this(ChronometerOutput.VSOutput, OutputUnit.Seconds, enabled)
        {
        }

        /// <summary>
        /// Timing starts at once, so time between construction and the first Lap counts toward that
        /// lap.
        /// </summary>
        public Chronometer(ChronometerOutput output = ChronometerOutput.VSOutput, OutputUnit unit = OutputUnit.Seconds, bool enabled = true)
        {
            _output = output;
            _unit = unit;
            _unitStr = GetUnitStr(unit);
            _enabled = false;
            _sw = new Stopwatch();
            _sw.Start();
        }

        public void AddTitleToResumeMessage(string title)
        {
            if (!string.IsNullOrEmpty(title))
            {
                _title = title;
            }
        }

        /// <summary>
        /// Subtracts the sum of earlier laps from the total to get this lap's own duration: laps
        /// taken at 2 s and 5 s record 2 and 3. The stopwatch keeps running.
        /// </summary>
        public double Lap(string prefix = DEFAULT_PREFIX)
        {
            var currentElapsedTime = _lasps.Any() ? (Elapsed - _lasps.Sum((lap) => lap.Time)) : Elapsed;
            _lasps.Add(LapInfo.Init(currentElapsedTime, prefix, _unit));
            return currentElapsedTime;
        }

        public void Stop()
        {
            _sw.Stop();
        }

        /// <summary>
        /// Stopwatch.Reset stops and zeroes the watch but keeps the recorded laps, so a later Lap
        /// subtracts their sum from a fresh count.
        /// </summary>
        public void Reset()
        {
            _sw.Reset();
        }

        public void PrintCurrentTime()
        {
            var message = GetElapsedMessage(DEFAULT_PREFIX);
            PrintMessage(message);
        }

        /// <summary>
        /// Only the VSOutput target has a writer; any other ChronometerOutput value prints nothing.
        /// </summary>
        public void PrintMessage(string message)
        {
            if (!_enabled) { return; }

            switch (_output)
            {
                case ChronometerOutput.VSOutput:
                    Console.WriteLine(message);
                    break;
            }
        }

        public void PrintResume()
        {
            PrintMessage(SEPARATOR);
            PrintMessage(ResumeTitle);

            if (_lasps.Any())
            {
                PrintMessage("(LAPS)");
                foreach (var lap in _lasps)
                {
                    PrintMessage($"- {lap.Message}");
                }
            }

            // With laps the total is their sum, which is the time up to the last lap, not up to
            // Stop; without laps it is the full elapsed time.
            PrintMessage($"TOTAL {GetTotalTime()} {_unitStr}");
        }

        /// <summary>
        /// Returns "min", "s" or "ms", or an empty string for a unit with no case.
        /// </summary>
        public static string GetUnitStr(OutputUnit unit)
        {
            string result = string.Empty;
            switch (unit)
            {
                case OutputUnit.Minutes:
                    result = "min";
                    break;
                case OutputUnit.Seconds:
                    result = "s";
                    break;
                case OutputUnit.Miliseconds:
                    result = "ms";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Stopping first freezes Elapsed for the summary, and Reset must follow PrintResume or a
        /// total without laps would read 0.
        /// </summary>
        public void Dispose()
        {
            Stop();
            PrintResume();
            Reset();
        }

        private string GetElapsedMessage(string prefix = DEFAULT_PREFIX)
        {
            return string.Format(OUTPUT_FORMAT, prefix, Elapsed, _unitStr);
        }

        private double GetTotalTime()
        {
            return _lasps.Any() ? (_lasps.Sum((lap) => lap.Time)) : Elapsed;
        }


        /// <summary>
        /// Immutable record of one lap whose message is formatted once at construction as "prefix
        /// (time unit)", such as "Elapsed Time (2.5 s)".
        /// </summary>
        private class LapInfo
        {
            const string LAP_OUTPUT_FORMAT = "{0} ({1} {2})";
            public readonly string Message;
            public readonly double Time;

            public LapInfo(double time, string prefixMessage, OutputUnit unit)
            {
                Time = time;
                Message = GetMessage(prefixMessage, unit);
            }

            public static LapInfo Init(double time, string prefixMessage, OutputUnit unit)
            {
                return new LapInfo(time, prefixMessage, unit);
            }

            private string GetMessage(string prefix, OutputUnit unit)
            {
                return string.Format(LAP_OUTPUT_FORMAT, prefix, Time, GetUnitStr(unit));
            }
        }

    }
}
