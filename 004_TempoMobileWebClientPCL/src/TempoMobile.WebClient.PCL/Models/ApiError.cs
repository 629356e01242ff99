/*
 * Data-transfer types exchanged as JSON with the API: requests and responses for annotations,
 * validations and variables, plus the annotation classes themselves. Properties typed as
 * annotation interfaces carry a Json.NET converter attribute, so a custom converter chooses the
 * concrete class when reading. The eTempo annotation classes pin Aplicacion to eTempo, while the
 * detail classes let it be set. Each annotation class copies itself through a member-wise clone.
 * Variable derives a drawing snapshot and a formatted date from its own properties on each read.
 */
using System;
using System.Collections.Generic;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
    public class ApiError
    {
        string _message;
        /// <summary>
        /// The getter turns a stored null into an empty string, so readers never get null, even
        /// when the JSON left the field out.
        /// </summary>
        public string message { get { return _message != null ? _message : string.Empty; } set { _message = value; } }
    }

    public class GetAnnotationsResponse
    {
        /// <summary>
        /// The converter picks the concrete annotation type for each element, since an interface
        /// cannot be instantiated during deserialization.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Converters.AnnotationsConverter))]
        public IEnumerable<IAnotacion> Annotations { get; set; }
        public IEnumerable<ResultadoDia> ResultadosDia { get; set; }
    }

    public class ResultadoDia
    {
        public DateTime Fecha { get; set; }
        public bool Festivo { get; set; }
        public int? AnotacionIncidenciaGanadoraId { get; set; }
    }

    public class AnnotationRequestResponse
    {
        public IEnumerable<ResultadoSolicitudAnotacion> Annotations { get; set; }
    }

    public class UpdateAnnotationRequest
    {
        [Newtonsoft.Json.JsonConverter(typeof(Converters.AnnotationsConverter))]
        public IAnotacion Annotation { get; set; }
    }

    public class DeleteAnnotationResponse
    {
        public int Id { get; set; }
        public int Estado { get; set; }
    }

    public class GetDetailAnnotationResponse : BaseResponse
    {
        /// <summary>
        /// Uses the detail converter rather than the annotations one because the property holds
        /// IAnotacionDetalle.
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Converters.AnnotationDetailConverter))]
        public IAnotacionDetalle Annotation { get; set; }
    }

    public class ResultadoSolicitudAnotacion
    {
        public bool SolicitudRealizada { get; set; }

        [Newtonsoft.Json.JsonConverter(typeof(Converters.AnnotationsConverter))]
        public IAnotacion Anotacion { get; set; }
        public IEnumerable<ResultadoDia> ResultadosDia { get; set; }
        public string Mensaje { get; set; }
    }

    public class MyValidationsRequestContent
    {
        public PagedCriteria PagedCriteria { get; set; }
    }

    /// <summary>
    /// Same shape as GetValidationsResponse; both implement IValidationsResponse, so either can be
    /// handled through that interface.
    /// </summary>
    public class GetMyValidationsReponse : IValidationsResponse
    {
        [Newtonsoft.Json.JsonConverter(typeof(Converters.AnnotationsConverter))]
        public IEnumerable<IAnotacion> Annotations { get; set; }
        public PagedCriteria PagedCriteria { get; set; }
    }

    public class GetVariablesResponse : BaseResponse
    {
        public DateTime? FechaUltimoCalculoAcumulados { get; set; }
        public IEnumerable<Variable> Variables { get; set; }
    }

    public class GetValidationsCountResponse
    {
        public int PendingValidations { get; set; }
    }

    public class GetValidationsResponse : IValidationsResponse
    {
        [Newtonsoft.Json.JsonConverter(typeof(Converters.AnnotationsConverter))]
        public IEnumerable<IAnotacion> Annotations { get; set; }
        public PagedCriteria PagedCriteria { get; set; }
    }

    public class ValidationsRequestContent
    {
        public string TextFilter { get; set; }
        public PagedCriteria PagedCriteria { get; set; }
    }

    /// <summary>
    /// One TipoValidacion and one Comentario apply to every item in Validations, and those items
    /// carry only an id and an annotation type.
    /// </summary>
    public class MassiveValidationsRequestContent
    {
        public IEnumerable<MassiveValidation> Validations { get; set; }
        public eTipoValidacion TipoValidacion { get; set; }
        public string Comentario { get; set; }
    }

    /// <summary>
    /// Holds the id and annotation type shared by validation request items and by the errors
    /// returned for them.
    /// </summary>
    public abstract class BaseValidation
    {
        public int Id { get; set; }
        public eTipoAnotacion TipoAnotacion { get; set; }
    }

    public class MassiveValidation : BaseValidation
    {

    }

    public class AnnotationValidation : BaseValidation
    {
        public eTipoValidacion TipoValidacion { get; set; }
        public string Comentario { get; set; }
    }

    public class ValidationError : BaseValidation
    {
        public string Mensaje { get; set; }
    }

    public class ValidationResponse : BaseResponse
    {

        public IEnumerable<ValidationError> ValidationErrors { get; set; }
    }

    public class Variable
    {
        public int Id { get; set; }
        public eTipoVariable Tipo { get; set; }
        public eTipoAcumulado TipoAcumulado { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string Patron { get; set; }
        public int Valor { get; set; }
        public int ValorTotal { get; set; }
        public string ValorFormateado { get; set; }
        public string ValorTotalFormateado { get; set; }
        public int Orden { get; set; }
        public eFormatoHorario Formato { get; set; }
        public string Mascara { get; set; }
        public DateTime Fecha { get; set; }

        /// <summary>
        /// Built anew on each read from the current Tipo, TipoAcumulado, Valor, ValorFormateado and
        /// ValorTotal. Later changes to the Variable therefore do not alter a model already
        /// obtained.
        /// </summary>
        public DrawingModel DrawingModel
        {
            get
            {
                return new DrawingModel(Tipo, TipoAcumulado, Valor, ValorFormateado, ValorTotal);
            }
        }

        /// <summary>
        /// Day and month are padded to two digits and the year to four. The slash in a custom
        /// format is replaced by the current culture's date separator.
        /// </summary>
        public string FechaFormateada { get { return Fecha.ToString("dd/MM/yyyy"); } }
    }

    /// <summary>
    /// Read-only snapshot: the constructor fixes the values, and they are exposed only through
    /// getters.
    /// </summary>
    public class DrawingModel
    {
        eTipoAcumulado _tipoAmumalddo;
        int _valor;
        int _valorTotal;
        eTipoVariable _tipoVariable;
        string _valorFormateado;


        public DrawingModel(eTipoVariable tipoVariable, eTipoAcumulado tipoAcumulado, int valor, string valorFormateado, int valorTotal)
        {
            _tipoVariable = tipoVariable;
            _tipoAmumalddo = tipoAcumulado;
            _valor = valor;
            _valorTotal = valorTotal;
            _valorFormateado = valorFormateado;
        }

        public eTipoVariable TipoVariable { get { return _tipoVariable; } }
        public eTipoAcumulado TipoAcumulado { get { return _tipoAmumalddo; } }
        public int Valor { get { return _valor; } }
        public string ValorFormateado { get { return _valorFormateado; } }
        public int ValorTotal { get { return _valorTotal; } }
    }

    public class HistoricoAnotacion
    {
        public DateTime Fecha { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Comentario { get; set; }
        public int TipoValidacion { get; set; }
    }

    public class AnotacionRequestContent
    {
        public IEnumerable<int> Ids { get; set; }
        public eAplicacion OrigenAnotacion { get; set; }
        /// <summary>
        /// Sent as a plain int here, while the annotation classes expose their type as the int
        /// value of an eTipoAnotacion member.
        /// </summary>
        public int TipoAnotacion { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int ConceptoId { get; set; }
        public string Comentario { get; set; }
        public Documento Documento { get; set; }
    }

    public class AnotacionUpdateRequestContent
    {
        public int AnotacionId { get; set; }
        public int TipoAnotacion { get; set; }
        public Documento Documento { get; set; }
    }

    #region Anotaciones
    /// <summary>
    /// Annotation of the Contador type for eTempo. ShallowCopy returns the same concrete type
    /// behind IAnotacion.
    /// </summary>
    public class AnotacionEtempoContador : BaseAnotacion, IAnotacion
    {
        eAplicacion aplicacion = eAplicacion.eTempo;
        public DateTime Fecha { get; set; }
        public DateTime? PersistidoEn { get; set; }
        public string Mails { get; set; }
        public int Valor { get; set; }
        public int? ConceptoFormato { get; set; }

        /// <summary>
        /// Fixed per class to the int value of eTipoAnotacion.Contador; it has no setter.
        /// </summary>
        public override int TipoAnotacion => (int)eTipoAnotacion.Contador;

        /// <summary>
        /// The getter always returns eTempo, and the setter only stores eTempo in a private field.
        /// Neither deserialization nor assignment can change the reported application.
        /// </summary>
        public override eAplicacion Aplicacion { get => eAplicacion.eTempo; set => aplicacion = eAplicacion.eTempo; }

        /// <summary>
        /// MemberwiseClone copies fields one by one. Value types and strings are independent in the
        /// copy, but reference-typed members are shared between the copy and the original.
        /// </summary>
        public override IAnotacion ShallowCopy()
        {
            return (AnotacionEtempoContador)this.MemberwiseClone();
        }
    }


    /// <summary>
    /// Detail form of the Contador annotation. Unlike the eTempo class, its Aplicacion is an
    /// ordinary settable property.
    /// </summary>
    public class AnotacionContadorDetalle : BaseAnotacionDetalle, IAnotacionDetalle
    {
        public DateTime Fecha { get; set; }
        public DateTime? PersistidoEn { get; set; }
        public string Mails { get; set; }
        public int Valor { get; set; }
        public int? ConceptoFormato { get; set; }

        public override int TipoAnotacion => (int)eTipoAnotacion.Contador;
        public override eAplicacion Aplicacion { get; set; }

        public override IAnotacion ShallowCopy()
        {
            return (AnotacionContadorDetalle)this.MemberwiseClone();
        }
    }
    
    /// <summary>
    /// GrupoHorarios annotation for eTempo, with the same pinned Aplicacion and member-wise copy as
    /// the Contador class.
    /// </summary>
    public class AnotacionEtempoGrupoHorario : BaseAnotacion, IAnotacion
    {
        eAplicacion aplicacion = eAplicacion.eTempo;

        public DateTime Fecha { get; set; }
        public DateTime? PersistidoEn { get; set; }

        public override int TipoAnotacion => (int)eTipoAnotacion.GrupoHorarios;

        public override eAplicacion Aplicacion { get => eAplicacion.eTempo; set => aplicacion = eAplicacion.eTempo; }

        public override IAnotacion ShallowCopy()
        {
            return (AnotacionEtempoGrupoHorario)this.MemberwiseClone();
        }
    }

    
    /// <summary>
    /// Detail form of the GrupoHorarios annotation, with a settable Aplicacion.
    /// </summary>
    public class AnotacionGrupoHorarioDetalle : BaseAnotacionDetalle, IAnotacionDetalle
    {
        public DateTime Fecha { get; set; }
        public DateTime? PersistidoEn { get; set; }

        public override int TipoAnotacion => (int)eTipoAnotacion.GrupoHorarios;

        public override eAplicacion Aplicacion { get; set; }

        public override IAnotacion ShallowCopy()
        {
            return (AnotacionGrupoHorarioDetalle)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Horario annotation for eTempo; Aplicacion is pinned and ShallowCopy clones member-wise.
    /// </summary>
    public class AnotacionEtempoHorario : BaseAnotacion, IAnotacion
    {
        eAplicacion aplicacion = eAplicacion.eTempo;
        public DateTime Fecha { get; set; }
        public DateTime? PersistidoEn { get; set; }

        public override int TipoAnotacion => (int)eTipoAnotacion.Horario;
        public override eAplicacion Aplicacion { get => eAplicacion.eTempo; set => aplicacion = eAplicacion.eTempo; }

        public override IAnotacion ShallowCopy()
        {
            return (AnotacionEtempoHorario)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Detail form of the Horario annotation, with a settable Aplicacion.
    /// </summary>
    public class AnotacionHorarioDetalle : BaseAnotacionDetalle, IAnotacionDetalle
    {

        public DateTime Fecha { get; set; }
        public DateTime? PersistidoEn { get; set; }


        public override int TipoAnotacion => (int)eTipoAnotacion.Horario;
        public override eAplicacion Aplicacion { get; set; }

        public override IAnotacion ShallowCopy()
        {
            return (AnotacionHorarioDetalle)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Incidencia annotation for eTempo that implements IAnotacionIncidencia. Like the others, it
    /// pins Aplicacion and returns a member-wise copy typed as IAnotacion.
    /// </summary>
    public class AnotacionEtempoIncidenciaDiaria : BaseAnotacion, IAnotacionIncidencia
    {
        eAplicacion aplicacion = eAplicacion.eTempo;
        public DateTime Fecha { get; set; }
        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int OffsetInicio { get; set; }
        public int OffsetFin { get; set; }
        public int CreadorId { get; set; }
        public int TipoCreador { get; set; }
        public DateTime? PersistidoEn { get; set; }
        public string PersistidoPor { get; set; }
        public int? Prioridad { get; set; }
        public bool PrioridadFestivo { get; set; }
        public bool PrioridadVacaciones { get; set; }
        public int? PrioridadConcepto { get; set; }
        public string Mails { get; set; }
        public int? ValidadorAsignadoId { get; set; }

        public override eAplicacion Aplicacion { get => eAplicacion.eTempo; set => aplicacion = eAplicacion.eTempo; }

        public override int TipoAnotacion => (int)eTipoAnotacion.Incidencia;

        public override IAnotacion ShallowCopy()
        {
            return (AnotacionEtempoIncidenciaDiaria)this.MemberwiseClone();
        }
    }

    #endregion
}
