// Stand-in for Xamarin.Forms: Command and Command<T> (ICommand with CanExecute and ChangeCanExecute).
using System;
using System.Windows.Input;

namespace Xamarin.Forms
{
	public class Command : ICommand
	{
		readonly Action<object> _execute;
		readonly Func<object, bool> _canExecute;

		public Command(Action<object> execute)
		{
			_execute = execute ?? throw new ArgumentNullException(nameof(execute));
		}

		public Command(Action execute) : this(o => execute())
		{
			if (execute == null)
				throw new ArgumentNullException(nameof(execute));
		}

		public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
		{
			_canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
		}

		public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
		{
			if (execute == null)
				throw new ArgumentNullException(nameof(execute));
			if (canExecute == null)
				throw new ArgumentNullException(nameof(canExecute));
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

		public void Execute(object parameter) => _execute(parameter);

		public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}

	public sealed class Command<T> : Command
	{
		public Command(Action<T> execute) : base(o => execute(Cast(o)), o => IsValid(o))
		{
		}

		public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Cast(o)), o => IsValid(o) && canExecute(Cast(o)))
		{
		}

		/// <summary>
		/// Xamarin.Forms accepts a non-null parameter only if it is a T; this stub also accepts
		/// anything TypeConversion can turn into a T, which Cast then converts.
		/// </summary>
		static bool IsValid(object parameter) => parameter == null ? default(T) == null : parameter is T || TypeConversion.TryConvert(parameter, typeof(T), out _);

		static T Cast(object parameter) => parameter is T value ? value : (T)TypeConversion.ConvertTo(parameter, typeof(T));
	}
}
