/*
 * Holds the State field reported by a test-connection-with-host answer.
 */
using Newtonsoft.Json;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	internal class TestConnectionWithHostAnswerParameters
	{
		[JsonProperty("State")]
		public string State { get; set; }
	}
}
