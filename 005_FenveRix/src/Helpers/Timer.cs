using System;
using System.Threading;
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
            // Calling Start while running does nothing. Stop followed by Start creates a fresh
            // System.Threading.Timer.
            if (IsRunning) return;
            IsRunning = true;
            // Como Device.StartTimer: la tarea corre en el hilo principal (el contexto de quien arranca el timer).
            var contexto = SynchronizationContext.Current ?? new SynchronizationContext();
            // Ticks don't wait for the previous callback, so a callback slower than the interval
            // overlaps the next. Without a current context, the base SynchronizationContext posts
            // to the thread pool, not the main thread.
            _timer = new System.Threading.Timer(_ => contexto.Post(async __ => await _callback(), null), null, _dueImmediately ? TimeSpan.Zero : _interval, _interval);
        }

        public void Stop()
        {
            IsRunning = false;
            // A tick already posted to the context may still run after Stop.
            _timer?.Dispose();
            _timer = null;
        }
    }
}
