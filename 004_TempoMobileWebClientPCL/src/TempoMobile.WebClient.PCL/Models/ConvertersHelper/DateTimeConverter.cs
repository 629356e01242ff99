/*
 * Reads date text through current-culture DateTime.TryParse, giving null when there is no value or
 * parsing fails, and writes dates as month/day/year.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace TempoMobile.WebClient.PCL.Converters
{
	public class DateTimeConverter : DateTimeConverterBase
	{
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			DateTime tmp;
			if (reader.Value != null && DateTime.TryParse(reader.Value.ToString(), out tmp))
				return (DateTime?)tmp;

			return null;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// The time of day is dropped, and in a custom format '/' becomes the current culture's
			// date separator.
			writer.WriteValue(((DateTime)value).ToString("MM/dd/yyyy"));
		}
	}
}
