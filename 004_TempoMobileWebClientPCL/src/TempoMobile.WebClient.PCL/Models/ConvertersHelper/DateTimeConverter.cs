/*
 * Json.NET converter that reads any JSON token as an invariant-culture date, returning null when
 * the token is missing or unparsable, and writes dates as month/day/year text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace TempoMobile.WebClient.PCL.Converters
{
	public class DateTimeConverter : DateTimeConverterBase
	{
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			DateTime tmp;
			// Converting the token to text first lets values the reader has already typed, such as
			// a DateTime, go through the same parse.
			if (reader.Value != null && DateTime.TryParse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out tmp))
				return (DateTime?)tmp;

			return null;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// The time of day is dropped, so a written value reads back as midnight.
			writer.WriteValue(((DateTime)value).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture));
		}
	}
}
