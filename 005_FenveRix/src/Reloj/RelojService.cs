/*
 * Iniciar restarts the clock: it replaces any running timer, records the start value, starts a
 * Stopwatch and fires a tick every second. Each tick computes Valor from the start plus the
 * elapsed time, so late ticks never make it drift. Detener disposes the timer, and a tick that
 * runs after it returns without changing Valor. Notifications are raised outside the lock, and for
 * ticks they come on a timer thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace FenveRix.Reloj
{
    /// <summary>
    /// Reloj que parte de una fecha/hora dada (la del servidor) y avanza cada segundo.
    /// </summary>
    public class RelojService : IReloj
    {
        readonly object _locker = new object();
        System.Threading.Timer _timer;
        Stopwatch _cronometro;
        DateTime _inicio;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Valor { get; private set; }

        public void Iniciar(DateTime valor)
        {
            lock (_locker)
            {
                _timer?.Dispose();
                _inicio = valor;
                _cronometro = Stopwatch.StartNew();
                Valor = valor;
                _timer = new System.Threading.Timer(_ => Tick(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Valor)));
        }

        public void Detener()
        {
            lock (_locker)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        void Tick()
        {
            lock (_locker)
            {
                if (_timer == null) return;
                // Started at 10:00:00 with 3.2 s elapsed, Valor becomes 10:00:03.2.
                Valor = _inicio + _cronometro.Elapsed;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Valor)));
        }
    }
}
