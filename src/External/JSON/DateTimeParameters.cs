using Newtonsoft.Json;
using Resto.Front.Api.ObvoVel.External.Enums;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	/// <summary>
	/// Date is yyMMdd and Time is HHmmss, both as strings, as filled by GarmeFenWrapper.SetDatetime.
	/// </summary>
	internal class DateTimeParameters : IParameters
	{
		[JsonProperty("Date")]
		public string Date { get; set; }

		[JsonProperty("Time")]
		public string Time { get; set; }
	}
}
