/*
 * Describes a card-operation result as JSON fields. Several wire names contain spaces, such as
 * "Terminal ID", "Host RC" and "Expiry date", so the JsonProperty names must match them exactly.
 * Most values, including Amount and Code, stay as strings. Method and Operation are read as enums
 * through their converters.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Resto.Front.Api.ObvoVel.External.Enums;
using System;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	public class PaymentAnswerParameters
	{
		[JsonProperty("Code")]
		public string Code { get; set; }

		[JsonProperty("Text")]
		public string Text { get; set; }

		[JsonProperty("Terminal ID")]
		public string TerminalId { get; set; }

		[JsonProperty("RRN")]
		public string Rrn { get; set; }

		[JsonProperty("ReceiptNum")]
		public string ReceiptNum { get; set; }

		[JsonProperty("Host RC")]
		public string HostRc { get; set; }

		/// <summary>
		/// Date and Time are separate DateTime properties, so each JSON value must be text that
		/// Json.NET can parse as a date or deserialization fails.
		/// </summary>
		[JsonProperty("Date")]
		public DateTime Date { get; set; }

		[JsonProperty("Time")]
		public DateTime Time { get; set; }

		[JsonProperty("Amount")]
		public string Amount { get; set; }

		[JsonProperty("PAN")]
		public string Pan { get; set; }

		[JsonProperty("SHA1")]
		public string Sha1 { get; set; }

		[JsonProperty("Expiry date")]
		public string ExpiryDate { get; set; }

		[JsonProperty("MID")]
		public string Mid { get; set; }

		[JsonProperty("AuthCode")]
		public string AuthCode { get; set; }

		[JsonProperty("Ofdhash")]
		public string Ofdhash { get; set; }

		/// <summary>
		/// Unknown is also the zero value of EnumOperationOnTerminal, so a reply without Method
		/// reads as Unknown.
		/// </summary>
		[JsonProperty("Method")]
		[JsonConverter(typeof(EnrollmentStateEnumConverter))]
		[System.ComponentModel.DefaultValue(EnumOperationOnTerminal.Unknown)]
		public EnumOperationOnTerminal Method { get; set; }

		[JsonProperty("Operation")]
		[JsonConverter(typeof(StringEnumConverter))]
		[System.ComponentModel.DefaultValue(External.Enums.EnumOperations.Unknown)]
		public External.Enums.EnumOperations Operation { get; set; }
	}
}
