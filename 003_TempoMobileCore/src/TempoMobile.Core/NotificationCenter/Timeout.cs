/*
 * Runs one restartable countdown, shared through a lazily created singleton, and raises OnTimeout
 * when it expires without being cancelled. Iniciar starts a Task.Delay bound to a fresh
 * CancellationTokenSource, or cancels the running one and starts over, so repeated calls push the
 * deadline out. Detener only cancels the current token. The continuation runs on the
 * synchronization context captured when the instance was first created.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TempoMobile.Core.NotificationCenter
{
    public class Timeout
    {
        public delegate void TimeoutHandler();
        public event TimeoutHandler OnTimeout;

        // Control del timeout y Task correspondiente
        CancellationTokenSource _cancellationTokenSource;
        private readonly TaskScheduler _scheduler;
        private Task _currentTimeoutTask;

        // Singleton
        public static Timeout Instance
        {
            get
            {
                if (_timeoutInstance == null)
                {
                    _timeoutInstance = new Timeout();
                }
                return _timeoutInstance;
            }
        }
        private Timeout()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            // FromCurrentSynchronizationContext throws when the calling thread has no
            // synchronization context, so the first read of Instance must happen on such a thread;
            // OnTimeout handlers then run on that context.
            _scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }
        private static Timeout _timeoutInstance;

        /// <summary>
        /// Inicia el Timeout
        /// </summary>
        public void Iniciar(int timeoutMiliseconds)
        {
            if (_currentTimeoutTask == null)
            {
                IniciarTimeout(timeoutMiliseconds);
            }
            else
            {
                // Example: Iniciar(5000), then Iniciar(3000) two seconds later, cancels the first
                // delay, so OnTimeout fires once, about five seconds after the first call.
                ReiniciarTimeoutActual(timeoutMiliseconds);
            }
        }

        /// <summary>
        /// Detiene el Timeout
        /// </summary>
        public void Detener()
        {
            _cancellationTokenSource.Cancel();
        }

        private void IniciarTimeout(int timeoutMiliseconds)
        {
            try
            {
                _cancellationTokenSource = new CancellationTokenSource();
                _currentTimeoutTask = Task.Delay(timeoutMiliseconds, _cancellationTokenSource.Token).ContinueWith(t =>
                {
                    // A cancelled delay still runs this continuation, and this check keeps it from
                    // clearing the task reference that a restart has already replaced.
                    if (!t.IsCanceled)
                    {
                        _currentTimeoutTask = null;
                        OnTimeout?.Invoke();
                    }
                }, _scheduler);
            }
            catch (OperationCanceledException)
            {

            }

        }

        private void ReiniciarTimeoutActual(int timeoutMiliseconds)
        {

            _cancellationTokenSource.Cancel();
            IniciarTimeout(timeoutMiliseconds);
        }
    }
}
