/*
 * Newtonsoft.Json converter that turns annotation JSON into the concrete IAnotacion type chosen by
 * the TipoAnotacion field and, for the two incidence types, by the Aplicacion field as well.
 * ReadJson reads a single object, or an array when the target type is IEnumerable<T>, and passes
 * each object to ReadAnnotation. WriteJson hands values straight back to the serializer. An object
 * that matches no case, or whose reading throws, becomes null rather than failing the whole read.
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
	public class AnnotationsConverter : JsonConverter
	{
		/// <summary>
		/// Always true, so the converter serves whatever type it is attached to.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return true;
		}

		public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
		{
			// Only a declared type of exactly IEnumerable<T> takes the array path; a List<T> or an
			// array type falls through and is read as a single object.
			if (objectType.GetTypeInfo().IsGenericType && objectType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
			{
				var anotaciones = new List<IAnotacion>();
				// Each element is cast to JObject; nulls for unmatched elements stay in the list,
				// so its count equals the array length.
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

		IAnotacion ReadAnnotation(JObject jo, JsonSerializer serializer)
		{
			try
			{
				// Incidence types need both fields: TipoAnotacion 7 with Aplicacion 2 gives
				// AnotacionEtempoIncidenciaDiaria, with Aplicacion 1 gives
				// AnotacionIncidenciaDiaria, and with any other Aplicacion reaches the throw
				// below.
				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Incidencia && jo["Aplicacion"].Value<int>() == (int)eAplicacion.eTempo)
				{
					return jo.ToObject<AnotacionEtempoIncidenciaDiaria>(serializer);
				}
				else if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Incidencia && jo["Aplicacion"].Value<int>() == (int)eAplicacion.Millenium)
				{
					return jo.ToObject<AnotacionIncidenciaDiaria>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.IncidenciaPorHoras && jo["Aplicacion"].Value<int>() == (int)eAplicacion.eTempo)
				{
					return jo.ToObject<AnotacionEtempoIncidenciaPorHoras>(serializer);
				}
				else if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.IncidenciaPorHoras && jo["Aplicacion"].Value<int>() == (int)eAplicacion.Millenium)
				{
					return jo.ToObject<AnotacionIncidenciaPorHoras>(serializer);
				}

				// From here on the type alone decides and Aplicacion is not read.
				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Movimiento)
				{
					return jo.ToObject<MarcajeEtempo>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Contador)
				{
					return jo.ToObject<AnotacionEtempoContador>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.Horario)
				{
					return jo.ToObject<AnotacionEtempoHorario>(serializer);
				}

				if (jo["TipoAnotacion"].Value<int>() == (int)eTipoAnotacion.GrupoHorarios)
				{
					return jo.ToObject<AnotacionEtempoGrupoHorario>(serializer);
				}

				// Thrown only to reach the catch below, which turns this and any conversion error
				// into a null result.
				throw new Exception("Not supported annotation type");
			}
			catch (Exception)
			{
			}

			return null;
		}
	}
}
