/*
 * Type-safe enumeration of annotation states. Each state is a static instance that pairs a numeric
 * id, taken from a private enum, with an icon name. All, EstadosPendientes and EstadosEliminables
 * return a fresh array of those instances on each call. FromId looks one state up by id, and the
 * extension class converts between instances and ids in both directions.
 */
using System.Collections.Generic;
using System.Linq;

namespace TempoMobile.WebClient.PCL.Enumerations
{
	public sealed class EstadoAnotacionETempo
	{
		public readonly int Id;
		/// <summary>
		/// Icon name; the four pending states all share the same icon.
		/// </summary>
		public readonly string IconSource;

		enum eEstadoAnotacionETempo
		{
			Pendiente = 1,
			Aprobado = 2,
			Denegado = 3,
			Eliminado = 4,
			PendienteMaximoValidador = 5,
			PendienteMaximoValidadorCadena = 6,
			PendienteEliminado = 7
		}

		/// <summary>
		/// The private constructor keeps the set of instances closed to the seven static fields
		/// below.
		/// </summary>
		private EstadoAnotacionETempo(int id, string source)
		{
			Id = id;
			IconSource = source;
		}

		/// <summary>
		/// Lists all seven states; FromId and FromIds search only this list, so a new state must be
		/// added here as well as declared below.
		/// </summary>
		internal static IEnumerable<EstadoAnotacionETempo> All
		{
			get
			{
				// Reading fields that are declared further down is fine, since static fields are
				// initialized before this getter can read them.
				return new[] { Pendiente, Aprobado, Denegado,
					Eliminado, PendienteMaximoValidador, PendienteMaximoValidadorCadena,
					PendienteEliminado };
			}
		}

		public static IEnumerable<EstadoAnotacionETempo> EstadosPendientes
		{
			get
			{
				return new[] { Pendiente, PendienteMaximoValidador, PendienteMaximoValidadorCadena, PendienteEliminado };
			}
		}

		/// <summary>
		/// Leaves out Denegado, Eliminado and PendienteEliminado.
		/// </summary>
		public static IEnumerable<EstadoAnotacionETempo> EstadosEliminables
		{
			get
			{
				return new[] { Pendiente, Aprobado, PendienteMaximoValidador, PendienteMaximoValidadorCadena };
			}
		}

		/// <summary>
		/// Returns null for an id outside 1–7, e.g. FromId(9).
		/// </summary>
		public static EstadoAnotacionETempo FromId(int id)
		{
			return All.FirstOrDefault(s => s.Id == id);
		}

		public static readonly EstadoAnotacionETempo Pendiente = new EstadoAnotacionETempo((int)eEstadoAnotacionETempo.Pendiente, "question");
		public static readonly EstadoAnotacionETempo Aprobado = new EstadoAnotacionETempo((int)eEstadoAnotacionETempo.Aprobado, "tick");
		public static readonly EstadoAnotacionETempo Denegado = new EstadoAnotacionETempo((int)eEstadoAnotacionETempo.Denegado, "denied");
		public static readonly EstadoAnotacionETempo Eliminado = new EstadoAnotacionETempo((int)eEstadoAnotacionETempo.Eliminado, "deleted");
		public static readonly EstadoAnotacionETempo PendienteMaximoValidador = new EstadoAnotacionETempo((int)eEstadoAnotacionETempo.PendienteMaximoValidador, "question");
		public static readonly EstadoAnotacionETempo PendienteMaximoValidadorCadena = new EstadoAnotacionETempo((int)eEstadoAnotacionETempo.PendienteMaximoValidadorCadena, "question");
		public static readonly EstadoAnotacionETempo PendienteEliminado = new EstadoAnotacionETempo((int)eEstadoAnotacionETempo.PendienteEliminado, "question");
	}


	public static class EstadoAnotacionETempoExtensions
	{
		/// <summary>
		/// A null sequence yields an empty one instead of throwing.
		/// </summary>
		public static IEnumerable<int> Ids(this IEnumerable<EstadoAnotacionETempo> estados)
		{
			return estados?.Select(estado => estado.Id) ?? Enumerable.Empty<int>();
		}

		/// <summary>
		/// The result follows the order of All, not of the arguments, and duplicates and unknown
		/// ids drop out: FromIds(7, 2, 2, 9) gives Aprobado then PendienteEliminado. A null array
		/// yields an empty sequence.
		/// </summary>
		public static IEnumerable<EstadoAnotacionETempo> FromIds(params int[] estados)
		{
			return  estados != null ? EstadoAnotacionETempo.All.Where(estado => estados.Contains(estado.Id)).ToList() : Enumerable.Empty<EstadoAnotacionETempo>();
		}
	}
}
