/*
 * Names the card operation carried in a request's Operation parameter; StringEnumConverter writes
 * the member name, such as "Purchase", rather than its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Resto.Front.Api.ObvoVel.External.Enums
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum EnumOperations
	{
		Purchase = 0,

		Cancel,

		ReversalLast,

		Refund,

		Unknown
	}
}
