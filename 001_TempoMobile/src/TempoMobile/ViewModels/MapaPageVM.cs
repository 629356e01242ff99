/*
 * Holds the state a map page binds to: the visible region, the pins to draw and whether to show
 * the device's current position. It starts centred on ExtendedMap.DefaultRegion and sets its title
 * each time the page appears.
 */
using FenveRix.Controls;
using FenveRix.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using static TempoMobile.Core.TMSettings;
using Xamarin.Forms.Maps;

namespace TempoMobile.ViewModels {
    public class MapaPageVM : ViewModelBase {

        #region Atributos

        private MapSpan _region;
        private IEnumerable<PinPosition> _pins;
        private bool showCurrentPosition;

        #endregion

        #region Propiedades

        public MapSpan Region
        {
            get { return _region; }
            set
            {
                SetProperty( ref _region, value );
            }
        }

        public IEnumerable<PinPosition> Pins
        {
            get { return _pins; }
            set
            {
                SetProperty( ref _pins, value );
            }
        }

        public bool ShowCurrentPosition {
            get {
                return this.showCurrentPosition;
            }
            set {
                // Change notification names the property through an expression rather than a
                // string.
                SetProperty( ref this.showCurrentPosition, value, () => this.ShowCurrentPosition );
            }
        }

        #endregion

        public MapaPageVM() {

            this.Region = ExtendedMap.DefaultRegion;
        }

        #region Ciclo de Vida

        public override async Task OnAppearingAsync() {
            // The title is set after the base appearing logic has run.
            await base.OnAppearingAsync();

            Title = Textos.POSICION_ACTUAL;
        }

        #endregion
    }
}
