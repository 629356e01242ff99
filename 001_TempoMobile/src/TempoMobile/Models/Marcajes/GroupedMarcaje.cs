using System;
using System.Collections.ObjectModel;

namespace TempoMobile.Models.Marcajes
{
    /// <summary>
    /// Pares entrada/salida de un día.
    /// </summary>
    public class GroupedMarcaje : ObservableCollection<ParEntradaSalidaModel>
    {
        public DateTime Fecha { get; }

        public GroupedMarcaje(DateTime fecha)
        {
            Fecha = fecha;
        }
    }
}
