using TempoMobile.WebClient.PCL.Enumerations;
using Xamarin.Forms;

namespace TempoMobile.Models.Anotaciones
{
    public class AnnotationHistoryCellModel : BaseCellModel
    {
        public string Name { get; set; }
        public string Date { get; set; }
        public string Comment { get; set; }
        public ImageSource Source { get; private set; }

        /// <summary>
        /// Write-only: setting it picks the icon. Aprobacion shows checked, Pendiente shows
        /// question, and any other value shows unchecked.
        /// </summary>
        public int TipoValidacion
        {
            set
            {
                Source = value == (int)eTipoValidacion.Aprobacion ? ImageSource.FromResource("checked")
                       : value == (int)eTipoValidacion.Pendiente ? ImageSource.FromResource("question")
                       : ImageSource.FromResource("unchecked");
            }
        }

        public AnnotationHistoryCellModel(string identificador) : base(identificador)
        {
        }
    }
}
