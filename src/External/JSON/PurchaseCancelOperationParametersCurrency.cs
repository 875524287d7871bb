/*
 * Currency block of a transaction request: the numeric code and name come from settings, and Exp
 * is the count of decimal digits as text.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	public class PurchaseCancelOperationParametersCurrency
	{
		[JsonProperty("Code")]
		public int Code { get; set; }

		[JsonProperty("Name")]
		public string Name { get; set; }

		[JsonProperty("Exp")]
		public string Exp { get; set; }
	}
}
