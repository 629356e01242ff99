/*
 * Bindable row for an incident filter: the incident id is fixed at construction, while colour,
 * display name and checked state notify bound views through SetProperty.
 */
using FenveRix.ViewModels;
using Xamarin.Forms;

using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Core.Models.Anotaciones
{
	public class FiltroIncidenciasModel : BindableModel
	{

		public int IncidenciaCI { get; private set; }

		Color color;
		public Color Color
		{
			get => color;
			set => SetProperty(ref color, value);
		}

		string incidenciaName;
		public string IncidenciaName
		{
			get => incidenciaName;
			set => SetProperty(ref incidenciaName, value);
		}

		bool _checked;
		public bool Checked
		{
			get => _checked;
			set => SetProperty(ref _checked, value);
		}

		public FiltroIncidenciasModel(int incidenciaCI)
		{
			IncidenciaCI = incidenciaCI;
		}
	}
}
