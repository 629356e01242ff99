using System;
using System.Threading.Tasks;

namespace FenveRix.Helpers
{
    /// <summary>
    /// Ejecuta periódicamente una tarea mientras está arrancado.
    /// </summary>
    public class Timer
    {
        readonly TimeSpan _interval;
        readonly Func<Task> _callback;
        readonly bool _dueImmediately;
        System.Threading.Timer _timer;

        public bool IsRunning { get; private set; }

        public Timer(TimeSpan interval, Func<Task> callback, bool dueImmediately = false)
        {
            _interval = interval;
            _callback = callback;
            _dueImmediately = dueImmediately;
        }

        public void Start()
        {
            if (IsRunning) return;
            IsRunning = true;
            _timer = new System.Threading.Timer(async _ => await _callback(), null, _dueImmediately ? TimeSpan.Zero : _interval, _interval);
        }

        public void Stop()
        {
            IsRunning = false;
            _timer?.Dispose();
            _timer = null;
        }
    }
}
