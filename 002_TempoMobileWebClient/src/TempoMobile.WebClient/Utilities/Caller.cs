/*
 * Runs a synchronous action or an asynchronous function and runs it again after exceptions, up to
 * a fixed number of retries. A fluent setup names which exception types may be retried and
 * registers handlers to run before each retry; registering a handler also makes its type
 * retriable. Every failure goes through MustRetry, which both decides and bumps a retry counter
 * that the instance keeps and never resets. Handlers match by exact exception type: the sync path
 * runs only sync handlers, and the async path runs sync ones and then async ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TempoMobile.WebClient
{
    public class Caller
    {
        /// <summary>
        /// Counts every failure seen by MustRetry, including the one that ends retrying, and is
        /// shared by Call and CallAsync.
        /// </summary>
        private int _retries;
        private object locker = new object();
        private readonly int _maxNrOfRetries;
        /// <summary>
        /// Exception types allowed to trigger a retry; while this list is empty, any exception type
        /// is retried.
        /// </summary>
        private readonly List<Type> _managedExcepcions = new List<Type>();

        private readonly Dictionary<Type, List<ExceptionHandler>>
            _exceptionsActions = new Dictionary<Type, List<ExceptionHandler>>();

        public int Retries => _retries;

        /// <summary>
        /// Defaults to one retry, so the action runs at most twice.
        /// </summary>
        public Caller() : this(1) { }

        public Caller(int maxNrOfRetries)
        {
            _maxNrOfRetries = maxNrOfRetries;
        }

        public static Caller Times(int maxNrOfRetries = 1)
        {
            return new Caller(maxNrOfRetries);
        }

        public Caller AddManagedExcepcion<TException>()
            where TException : Exception
        {
            if (!_managedExcepcions.Contains(typeof(TException)))
                _managedExcepcions.Add(typeof(TException));

            return this;
        }

        /// <summary>
        /// Adding a handler also adds TException to the managed list, so from then on other
        /// exception types are no longer retried.
        /// </summary>
        public Caller ExecuteAfterException<TException>(Action handler, bool executeOnlyFirstTime = false)
           where TException : Exception
        {
            InitializeActionsByExceptionType<TException>();

            _exceptionsActions[typeof(TException)]
                .Add(ExceptionHandler.Init(handler, executeOnlyFirstTime));

            return this;
        }

        public Caller ExecuteAfterExceptionAsync<TException>(Func<Task> handler, bool executeOnlyFirstTime = false)
           where TException : Exception
        {
            InitializeActionsByExceptionType<TException>();

            _exceptionsActions[typeof(TException)]
                .Add(ExceptionHandler.Init(handler, executeOnlyFirstTime));

            return this;
        }

        public void Call(Action action)
        {
            Call(Retries => action());
        }

        public void Call(Action<int> action)
        {
            try
            {
                // Passes the number of failures so far, so the first run sees 0.
                action.Invoke(Retries);
            }
            catch (Exception ex)
            {
                if (MustRetry(ex))
                {
                    ExecuteHandlers(ex);

                    // Recurses rather than loops: with maxNrOfRetries 2 the action runs with 0, 1
                    // and 2, and the third failure is rethrown.
                    Call(action);
                }
                else
                {
                    throw;
                }
            }
        }

        public Task CallAsync(Func<Task> fn)
        {
            return CallAsync(Retries => fn());
        }

        public Task CallAsync(Func<int, Task> fn)
        {
            return fn.Invoke(Retries)
                .ContinueWith(task =>
                {
                    // A canceled attempt is never retried; a TaskCanceledException is thrown from
                    // the continuation instead.
                    if (task.IsCanceled)
                        throw new TaskCanceledException(task);

                    if (task.Exception is not null)
                    {
                        // Only the first inner exception decides whether to retry.
                        if (MustRetry(task.Exception.InnerException))
                        {
                            task.Exception.Handle(ex =>
                            {
                                // Sync handlers run here, inside Handle, before the async handlers
                                // in the child task.
                                ExecuteHandlers(ex);

                                // AttachedToParent makes the task returned by ContinueWith finish
                                // only after this retry does, so awaiting CallAsync covers every
                                // attempt.
                                Task.Factory.StartNew(() =>
                                {
                                    ExecuteHandlersAsync(task.Exception.InnerException).Wait();

                                    CallAsync(fn).Wait();

                                }, TaskCreationOptions.AttachedToParent);

                                return true;
                            });
                        }
                        else
                        {
                            // Rethrows the whole AggregateException, which the returned task then
                            // carries nested inside its own.
                            throw task.Exception;
                        }
                    }

                }, TaskContinuationOptions.None);
        }

        private bool MustRetry(Exception ex)
        {
            lock (locker)
            {
                // Exact type match, so a subclass of a managed type does not qualify.
                var mustRetry = _maxNrOfRetries > _retries &&
                    (!_managedExcepcions.Any() ||
                    _managedExcepcions.Contains(ex.GetType()));

                // Incremented even when the answer is no, so Retries ends one above the number of
                // retries actually made.
                _retries++;

                return mustRetry;
            }
        }

        private void ExecuteHandlers(Exception ex)
        {
            var exType = ex.GetType();

            if (_exceptionsActions.Keys.Contains(exType))
            {
                var actions = _exceptionsActions[exType];

                foreach (var handler in actions)
                {
                    if (HandlersMustBeExecute(handler))
                        handler.Action?.Invoke();
                }
            }
        }

        private async Task ExecuteHandlersAsync(Exception ex)
        {
            var exType = ex.GetType();

            if (_exceptionsActions.Keys.Contains(exType))
            {
                var actions = _exceptionsActions[exType];

                foreach (var handler in actions)
                {
                    if (HandlersMustBeExecute(handler) && handler.AsyncFn != null)
                        await handler.AsyncFn.Invoke();
                }
            }
        }

        private bool HandlersMustBeExecute(ExceptionHandler handler)
        {
            // MustRetry has already counted the current failure, so _retries == 1 means the first
            // failure; once-only handlers never run after that.
            return !handler.ExecuteOnlyTheFirstTime ||
                    (handler.ExecuteOnlyTheFirstTime && _retries == 1);
        }

        private void InitializeActionsByExceptionType<TException>()
        where TException : Exception
        {
            var exType = typeof(TException);

            AddManagedExcepcion<TException>();

            if (!_exceptionsActions.Keys.Contains(exType))
                _exceptionsActions[typeof(TException)] = new List<ExceptionHandler>();

        }

        /// <summary>
        /// Wraps exactly one sync or async handler; the private constructors reject null, and Init
        /// is the only way to build one.
        /// </summary>
        private class ExceptionHandler
        {
            public readonly bool ExecuteOnlyTheFirstTime;
            public readonly Action Action;
            public readonly Func<Task> AsyncFn;

            ExceptionHandler(bool executeOnlyFirstTime)
            {
                ExecuteOnlyTheFirstTime = executeOnlyFirstTime;
            }

            ExceptionHandler(Action handler, bool executeOnlyFirstTime) : this(executeOnlyFirstTime)
            {
                if (handler == null)
                {
                    throw new ArgumentNullException(nameof(handler));
                }

                Action = handler;
            }

            ExceptionHandler(Func<Task> handler, bool executeOnlyFirstTime) : this(executeOnlyFirstTime)
            {
                if (handler == null)
                {
                    throw new ArgumentNullException(nameof(handler));
                }

                AsyncFn = handler;
            }

            public static ExceptionHandler Init(Action handler, bool executeOnlyFirstTime = false)
            {
                return new ExceptionHandler(handler, executeOnlyFirstTime);
            }

            public static ExceptionHandler Init(Func<Task> handler, bool executeOnlyFirstTime = false)
            {
                return new ExceptionHandler(handler, executeOnlyFirstTime);
            }
        }
    }
}
