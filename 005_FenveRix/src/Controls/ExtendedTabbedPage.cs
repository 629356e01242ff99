/*
 * TabbedPage that, whenever the selected tab changes, passes the new tab's zero-based index to
 * CurrentPageChangedCommand, provided the command is set and CanExecute returns true.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// TabbedPage que ejecuta un comando con el índice de la pestaña seleccionada.
    /// </summary>
    public class ExtendedTabbedPage : TabbedPage
    {
        public static readonly BindableProperty CurrentPageChangedCommandProperty =
            BindableProperty.Create(nameof(CurrentPageChangedCommand), typeof(ICommand), typeof(ExtendedTabbedPage));

        public ICommand CurrentPageChangedCommand
        {
            get => (ICommand)GetValue(CurrentPageChangedCommandProperty);
            set => SetValue(CurrentPageChangedCommandProperty, value);
        }

        public ExtendedTabbedPage()
        {
            CurrentPageChanged += (sender, e) =>
            {
                // Position in Children; for example, selecting the third tab passes 2, boxed as an
                // object.
                var index = Children.IndexOf(CurrentPage);
                // When no command is bound, tab changes are simply ignored.
                if (CurrentPageChangedCommand != null && CurrentPageChangedCommand.CanExecute(index))
                    CurrentPageChangedCommand.Execute(index);
            };
        }
    }
}
