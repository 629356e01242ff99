using System;
using System.Globalization;
using System.Windows.Input;
using TempoMobile.Core;
using TempoMobile.Styles;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.Models.Marcajes
{
    /// <summary>
    /// Marcaje tal y como lo muestran las celdas de la lista de marcajes (o el hueco de un marcaje que falta).
    /// </summary>
    public class MarcajeModel : Marcaje
    {
        public new DateTime Fecha { get; set; }
        public SentidosDePaso SentidoPaso { get; set; }
        public TempoMobile.Core.Models.Incidencia Incidencia { get; set; }
        public TempoMobile.Core.Models.Tarea Tarea { get; set; }
        public eTipoCeldaMarcaje TipoCeldaMarcaje { get; set; }
        public bool MostrarMarcajeManual { get; set; }

        public bool EsHueco => TipoCeldaMarcaje == eTipoCeldaMarcaje.Hueco;
        public string Hour => EsHueco ? string.Empty : Fecha.ToString("HH:mm");
        public string IncidenciaTareaName => Incidencia?.Nombre ?? Tarea?.Nombre;
        public bool EstaPendiente => !EsHueco && (Estado == (int)eEstadoMarcaje.Pendiente || Estado == (int)eEstadoMarcaje.PendienteMaximoValidador || Estado == (int)eEstadoMarcaje.PendienteMaximoValidadorCadena);

        public Color SentidoPasoColor
        {
            get
            {
                if (EsHueco) return Color.Transparent;
                if (SentidoPaso == SentidosDePaso.Entrada) return Colors.InColor;
                if (SentidoPaso == SentidosDePaso.Salida) return Colors.OutColor;
                return Colors.UndefinedColor;
            }
        }

        /// <summary>
        /// Fondo del detalle del marcaje: el color del sentido, tenue.
        /// </summary>
        public Color SentidoPasoColorDetalle => SentidoPasoColor.MultiplyAlpha(0.1);

        /// <summary>
        /// Sentido, hora, día y fecha del marcaje (como el detalle de un marcaje a validar).
        /// </summary>
        public string Detalle
        {
            get
            {
                CultureInfo ci = TMSettings.UsuarioSettings.CONECTADO ? new CultureInfo(TMSettings.UsuarioSettings.IDIOMA) : new CultureInfo("ES");
                string sentido = SentidoPaso == SentidosDePaso.Entrada ? TMSettings.Textos.ENTRADA
                               : SentidoPaso == SentidosDePaso.Salida ? TMSettings.Textos.SALIDA
                               : SentidoPaso == SentidosDePaso.Automatico ? TMSettings.Textos.AUTOMATICO
                               : SentidoPaso == SentidosDePaso.Comedor ? TMSettings.Textos.COMEDOR : string.Empty;
                return string.Format("{0} {1} {2} {3}", sentido, Fecha.ToString("HH:mm", ci), Fecha.ToString("dddd", ci), Fecha.ToString("d", ci));
            }
        }

        /// <summary>
        /// Al pulsar la celda se avisa a la página de marcajes (mensaje "MarcajeModel").
        /// </summary>
        public ICommand ClickCommand => new Command(() => MessagingCenter.Send(this, "MarcajeModel"));
    }
}
