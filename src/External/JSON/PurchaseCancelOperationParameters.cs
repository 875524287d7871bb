/*
 * Parameters for Purchase, Cancel and Refund: the amount in minor units as a string, the currency
 * block, and for Cancel and Refund the original RRN and amount.
 */
using Newtonsoft.Json;
using Resto.Front.Api.ObvoVel.External.Enums;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	internal class PurchaseCancelOperationParameters : Resto.Front.Api.ObvoVel.External.JSON.PaymentOperationParameters, IParameters
	{
		[JsonProperty("Amount")]
		public string Amount { get; set; }

		[JsonProperty("Currency")]
		public PurchaseCancelOperationParametersCurrency Currency { get; set; }

		/// <summary>
		/// NullValueHandling.Ignore drops Rrn and Amount original from the JSON for a purchase,
		/// where both stay null.
		/// </summary>
		[JsonProperty("Rrn", NullValueHandling = NullValueHandling.Ignore)]
		public string Rrn { get; set; }

		[JsonProperty("Amount original", NullValueHandling = NullValueHandling.Ignore)]
		public string AmountOriginal { get; set; }
	}
}
