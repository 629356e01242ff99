/*
 * Builds the filter screen for agenda incidences by listing the agenda service's filter entries,
 * sorted by name, in an observable collection when the view model is created. The command ticks or
 * unticks every entry at once. When the page disappears, the service's filter list is replaced
 * with the collection's contents, and the service refilters events for Year. The service's filter
 * list is the state shared with the rest of the app.
 */
using Autofac;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.Core.Models.Anotaciones;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels.Base;
using Xamarin.Forms;
using FenveRix.Bootstrapping;
using FenveRix.Extensions;

namespace TempoMobile.ViewModels.Anotaciones
{
    public class FiltroAnotacionesPageVM : TMBaseViewModel
    {

        private ObservableCollection<FiltroIncidenciasModel> _incidences;

        IAgendaService _agendaService;

        /// <summary>
        /// Starts true to match the unchecked icon set in the constructor, so the first tap flips
        /// it to false and unticks every entry.
        /// </summary>
        private bool _checked = true;

        public ObservableCollection<FiltroIncidenciasModel> Incidencias
        {
            get => _incidences ??= new ObservableCollection<FiltroIncidenciasModel>();
        }

        private ImageSource _toolbarItemIcon;
        public ImageSource ToolbarItemIcon
        {
            get => _toolbarItemIcon;
            set => SetProperty(ref _toolbarItemIcon, value);
        }

        private Command changeFilterStateCommand;
        public Command ChangeFilterStateCommand => changeFilterStateCommand ?? (changeFilterStateCommand = new Command(ChangeFilterState));

        public FiltroAnotacionesPageVM() : base(showLoading: false, hasMasButton: false)
        {
            _agendaService = Bootstrapper.Container.Resolve<IAgendaService>();
            Title = TMSettings.Textos.FILTRO;
            ToolbarItemIcon = ImageSource.FromFile("ic_toolbar_unchecked.png");

            // ToList copies the list but not its entries, so ticking an entry here changes the
            // same objects the service holds.
            Incidencias.AddRange(_agendaService.FiltroIncidencias.OrderBy(inc => inc.IncidenciaName).ToList());
        }

        public int Year { get; set; }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            // Clearing first keeps entries from being duplicated; the service list comes back in
            // name order.
            _agendaService.FiltroIncidencias.Clear();
            _agendaService.FiltroIncidencias.AddRange(Incidencias);
            // Year keeps its default of 0 unless it is assigned before the page disappears.
            _agendaService.SetFilteredEvents(Year);
        }

        private void ChangeFilterState()
        {
            _checked = !_checked;
            ToolbarItemIcon = _checked ? ImageSource.FromFile("ic_toolbar_unchecked.png") : ImageSource.FromFile("ic_toolbar_checked.png");

            foreach (var m in Incidencias)
                m.Checked = _checked;
        }
    }
}
