/*
 * Wraps an eMenuTM value with a bindable display name, read from Textos using the enum's string
 * value as the key; equality compares only the wrapped eMenu.
 */
using TempoMobile.Core.Enumerations;
using FenveRix.ViewModels;
using static TempoMobile.Core.TMSettings;
using TempoMobile.WebClient.PCL.Extensions;

namespace TempoMobile.Models
{
    public class eMenuTMModel : BindableModel
    {
        public eMenuTM eMenu { get; set; }
	    private string _nombre; 
		public string Nombre
		{
			get
			{
				return _nombre;
			}
			set
			{
			    SetProperty(ref _nombre, value);
			}
		}

		public eMenuTMModel(eMenuTM menu)
		{


            eMenu = menu;
            Nombre = Textos.GetTextosSettingsValue(eMenu.StringValueOf());
		}

		/// <summary>
		/// A null argument, or one that is not an eMenuTMModel, gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			var eMenuTM = obj as eMenuTMModel;
			if (eMenuTM == null)
			{
				return false;
			}

			return this.eMenu == eMenuTM.eMenu;
		}
	}
}
