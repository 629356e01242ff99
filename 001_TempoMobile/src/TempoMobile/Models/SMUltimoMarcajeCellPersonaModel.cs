namespace TempoMobile.Models
{
    /// <summary>
    /// Adds the Incidencia and Tarea label pairs to the base cell. None of them call
    /// OnPropertyChanged.
    /// </summary>
    public class SMUltimoMarcajeCellPersonaModel : SMUltimoMarcajeVisitaExternoCellModel
    {
        public string IncidenciaMainLabel { get; set; }
        public string IncidenciaSecondaryLabel { get; set; }
        public string TareaMainLabel { get; set; }
        public string TareaSecondaryLabel { get; set; }

        public SMUltimoMarcajeCellPersonaModel(string identificador) : base(identificador)
        {
        }
    }
}
