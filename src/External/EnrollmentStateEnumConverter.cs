/*
 * Reads JSON enum values with the standard string-enum parsing. The one exception is a null or
 * empty token value, which becomes EnumOperationOnTerminal.Unknown without being parsed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Resto.Front.Api.ObvoVel.External
{
    public class EnrollmentStateEnumConverter : StringEnumConverter
	{
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (string.IsNullOrEmpty(reader.Value?.ToString()))
			{
				return EnumOperationOnTerminal.Unknown;
			}
			return base.ReadJson(reader, objectType, existingValue, serializer);
		}
	}
}
