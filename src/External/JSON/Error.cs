/*
 * Holds the error object of a terminal reply; RunOperationOnTerminal treats any non-null error as
 * a failure.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	public class Error
	{
		[JsonProperty("code")]
		public long Code { get; set; }

		[JsonProperty("message")]
		public string Message { get; set; }
	}
}
