/*
 * Newtonsoft.Json converter for annotation detail JSON that chooses the concrete IAnotacionDetalle
 * type from the TipoAnotacion field alone. ReadJson reads one object, or an array element by
 * element when the declared type is IEnumerable<T>, through ReadAnnotation. WriteJson hands values
 * back to the serializer. Unsupported types and conversion errors give null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Converters
{
	public class AnnotationDetailConverter : JsonConverter
	{
		/// <summary>
		/// Always true; the converter serves whatever type it is attached to.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return true;
		}

		public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
		{
			// Only exactly IEnumerable<T> takes this path; list and array types are read as one
			// object.
			if (objectType.GetTypeInfo().IsGenericType && objectType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
			{
				var anotaciones = new List<IAnotacionDetalle>();
				// Null results stay in the list, one entry per array element.
				foreach (JObject value in JArray.Load(reader))
				{
					anotaciones.Add(ReadAnnotation(value, serializer));
				}

				return anotaciones;
			}

			JObject jo = JObject.Load(reader);
			return ReadAnnotation(jo, serializer);
		}

		public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value);
		}

		IAnotacionDetalle ReadAnnotation(JObject jo, JsonSerializer serializer)
		{
			try
			{
				// Aplicacion is not read here, so TipoAnotacion 7 gives
				// AnotacionIncidenciaDiariaDetalle for any application.
				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Incidencia)
				{
					return jo.ToObject<AnotacionIncidenciaDiariaDetalle>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.IncidenciaPorHoras)
				{
					return jo.ToObject<AnotacionIncidenciaPorHorasDetalle>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Movimiento)
				{
					return jo.ToObject<MarcajeEtempoDetalle>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Contador)
				{
					return jo.ToObject<AnotacionContadorDetalle>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Horario)
				{
					return jo.ToObject<AnotacionHorarioDetalle>(serializer);
				}
				 
				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.GrupoHorarios)
				{
					return jo.ToObject<AnotacionGrupoHorarioDetalle>(serializer);
				}

				// Caught just below, so unsupported types such as Contrato (0) return null.
				throw new Exception("Not supported annotation type");
			}
			catch (Exception) { }

			return null;
		}
	}
}
