/*
 * Runs an action inline when the current thread's id equals the one Initialize stored, and
 * otherwise queues it with Device.BeginInvokeOnMainThread, so Initialize has to be called first.
 */
using System;
using Xamarin.Forms;

namespace FenveRix
{
    public static class ThreadHelper
    {
        static int _mainThreadId;

        public static void Initialize(int mainThreadId)
        {
            _mainThreadId = mainThreadId;
        }

        public static void RunOnMainThread(Action action)
        {
            if (Environment.CurrentManagedThreadId == _mainThreadId)
                action();
            else
                Device.BeginInvokeOnMainThread(action);
        }
    }
}
