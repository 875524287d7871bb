/*
 * Base parameter set for a Transaction request that carries only Operation. ReversalLast sends it
 * alone, and the purchase, cancel and refund parameters extend it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Resto.Front.Api.ObvoVel.External.Enums;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	internal class PaymentOperationParameters : Resto.Front.Api.ObvoVel.External.JSON.IParameters
	{
		/// <summary>
		/// Required.Always makes Json.NET reject input in which Operation is absent.
		/// </summary>
		[JsonProperty("Operation", ItemConverterType = typeof(StringEnumConverter), Required = Required.Always)]
		public Resto.Front.Api.ObvoVel.External.Enums.EnumOperations Operation { get; set; }
	}
}
