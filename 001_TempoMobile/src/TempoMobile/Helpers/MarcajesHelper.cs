/*
 * Turns a flat list of clock-ins into per-day groups of entry/exit rows for a grouped list,
 * filling any missing half with a gap record built by Hueco.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TempoMobile.Models.Marcajes;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Helpers
{
    public static class MarcajesHelper
    {
        /// <summary>
        /// Agrupa los marcajes por día (el más reciente primero) y los empareja en entrada/salida por orden de hora;
        /// una entrada sin salida o una salida sin entrada se completa con un hueco.
        /// </summary>
        public static ObservableCollection<GroupedMarcaje> SetupListaMarcajes(List<MarcajeModel> marcajes, bool visibleMarcajeManual = false)
        {
            var grupos = new ObservableCollection<GroupedMarcaje>();

            // Days are keyed by Fecha.Date, so all times of one calendar day share a group.
            foreach (var dia in marcajes.GroupBy(marcaje => marcaje.Fecha.Date).OrderByDescending(dia => dia.Key))
            {
                var grupo = new GroupedMarcaje(dia.Key);
                // Holds an opened entry that waits for its exit; any direction other than Salida
                // can open a pair.
                MarcajeModel entrada = null;

                foreach (var marcaje in dia.OrderBy(marcaje => marcaje.Fecha))
                {
                    if (entrada == null && marcaje.SentidoPaso != SentidosDePaso.Salida)
                    {
                        entrada = marcaje;
                    }
                    else if (entrada != null && marcaje.SentidoPaso == SentidosDePaso.Entrada)
                    {
                        // A second Entrada while one is open closes the open one with a gap exit
                        // and starts a new pair.
                        grupo.Add(new ParEntradaSalidaModel { Entrada = entrada, Salida = Hueco(marcaje, visibleMarcajeManual) });
                        entrada = marcaje;
                    }
                    else
                    {
                        // Reached by any Salida, or by a non-Entrada direction while a pair is
                        // open; e.g. Salida at 09:00 with nothing open gives gap/09:00, while
                        // Entrada 08:00 then Automatico 12:00 are paired.
                        grupo.Add(new ParEntradaSalidaModel { Entrada = entrada ?? Hueco(marcaje, visibleMarcajeManual), Salida = marcaje });
                        entrada = null;
                    }
                }

                // An entry still open when the day runs out gets a gap as its exit.
                if (entrada != null)
                    grupo.Add(new ParEntradaSalidaModel { Entrada = entrada, Salida = Hueco(entrada, visibleMarcajeManual) });

                grupos.Add(grupo);
            }

            return grupos;
        }

        private static MarcajeModel Hueco(MarcajeModel vecino, bool visibleMarcajeManual)
        {
            // A gap keeps only its neighbour's day (time 00:00), so it stays in the same date
            // group.
            return new MarcajeModel { Fecha = vecino.Fecha.Date, TipoCeldaMarcaje = eTipoCeldaMarcaje.Hueco, MostrarMarcajeManual = visibleMarcajeManual };
        }
    }
}
