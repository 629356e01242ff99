using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenveRix.ViewModels;

namespace TempoMobile.Models {
    public abstract class BaseCellModel : FenveRix.Behaviors.IItemCell, INotifyPropertyChanged {
        public string Identificador { get; set; }

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

/// <summary>Initializes a new instance of the <see cref="BaseCellModel" /> class with a specified identifier.</summary>
/// <param name="identificador">The identifier of the BaseCellModel.</param>
        public BaseCellModel(string identificador) {
            Identificador = identificador;
        }

        protected void OnPropertyChanged( [CallerMemberName]  
            string name = null)  
        {  
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));  
        }
    }
}
