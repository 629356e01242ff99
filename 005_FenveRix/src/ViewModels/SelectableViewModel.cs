/*
 * A view model with an IsSelected flag that raises PropertyChanged only when the value changes.
 */
using FenveRix.Interfaces;

namespace FenveRix.ViewModels
{
    public class SelectableViewModel : ViewModelBase, ISelectable
    {
        bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
