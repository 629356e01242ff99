using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace TempoMobile.Models.Marcajes
{
    /// <summary>
    /// Pares entrada/salida de un día.
    /// </summary>
    public class GroupedMarcaje : ObservableCollection<ParEntradaSalidaModel>
    {
        public DateTime Fecha { get; }

        /// <summary>
        /// Fecha del día en la cabecera del grupo (como la cabecera del día en la página de marcajes).
        /// </summary>
        public string Date => Fecha.ToString("d", new CultureInfo("ES"));

        public GroupedMarcaje(DateTime fecha)
        {
            Fecha = fecha;
        }
    }
}
