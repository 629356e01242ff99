// Stand-in for Acr.UserDialogs: the dialogs the app shows. The user is the driver (UserDialogsDriver): what is
// shown (alerts, loading indicators) is recorded for it to read, an alert is tapped OK at once (its OnAction runs),
// and a confirm, a prompt or an action sheet takes the next answer the driver handed in; a question nobody
// answered throws.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Name
    }

    /// <summary>
    /// Empty in this stub; the library's MaskType has values for the backdrop shown behind a
    /// dialog.
    /// </summary>
    public enum MaskType
    {
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public Action OnAction { get; set; }

        public AlertConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public AlertConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        public AlertConfig SetOkText(string text)
        {
            OkText = text;
            return this;
        }
    }

    public class PromptConfig
    {
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public bool IsCancellable { get; set; }
        public InputType InputType { get; set; }
    }

    public abstract class AbstractStandardDialogResult<T>
    {
        protected AbstractStandardDialogResult(bool ok, T value)
        {
            Ok = ok;
            Value = value;
        }

        public bool Ok { get; }
        public T Value { get; }
    }

    public class PromptResult : AbstractStandardDialogResult<string>
    {
        public PromptResult(bool ok, string text) : base(ok, text)
        {
        }
    }

    public interface IProgressDialog : IDisposable
    {
        bool IsShowing { get; }
        void Hide();
    }

    public interface IUserDialogs
    {
        IDisposable Alert(AlertConfig config);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
    }

    public class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImplementation();

        /// <summary>
        /// Does nothing here, and Instance works without it; on Android the library needs Init to
        /// reach the activity that hosts its dialogs, and Instance throws until then.
        /// </summary>
        public static void Init(Activity activity)
        {
        }
    }

    internal class UserDialogsImplementation : IUserDialogs
    {
        public IDisposable Alert(AlertConfig config)
        {
            UserDialogsDriver.Alerts.Add(config);
            config.OnAction?.Invoke();
            return new Shown();
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(new AlertConfig { Message = message, Title = title, OkText = okText });
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return Task.FromResult(UserDialogsDriver.Answer(UserDialogsDriver.Confirms, "confirm", title, message));
        }

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            return Task.FromResult(UserDialogsDriver.Answer(UserDialogsDriver.Prompts, "prompt", null, config.Message));
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var tapped = UserDialogsDriver.Answer(UserDialogsDriver.ActionSheets, "action sheet", title, string.Join(" | ", buttons));
            if (tapped != cancel && tapped != destructive && Array.IndexOf(buttons, tapped) < 0)
            {
                throw new InvalidOperationException($"The action sheet '{title}' has no button '{tapped}'");
            }
            return Task.FromResult(tapped);
        }

        /// <summary>
        /// In this stub, onCancel, cancelText and maskType are ignored and nothing is drawn; when
        /// onCancel is given, the library shows the loading dialog with a cancel button.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new ProgressDialog(title);
            if (show)
            {
                dialog.Show();
            }
            return dialog;
        }
    }

    internal class Shown : IDisposable
    {
        public void Dispose()
        {
        }
    }

    internal class ProgressDialog : IProgressDialog
    {
        private readonly string _title;

        public ProgressDialog(string title)
        {
            _title = title;
        }

        public bool IsShowing { get; private set; }

        public void Show()
        {
            if (!IsShowing)
            {
                System.Threading.Interlocked.Increment(ref UserDialogsDriver._loadingsShowing);
            }
            IsShowing = true;
            UserDialogsDriver.Loadings.Add(_title);
        }

        public void Hide()
        {
            if (IsShowing)
            {
                System.Threading.Interlocked.Decrement(ref UserDialogsDriver._loadingsShowing);
            }
            IsShowing = false;
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
