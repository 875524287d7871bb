/*
 * JSON-RPC 2.0 envelope used both to send a request to the native library and to read its reply.
 * Params and ParamsAnswer are not serialized; only ParamsJToken goes out as "params".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Resto.Front.Api.ObvoVel.External.JSON
{
	public class RunOperationOnTerminalClass
	{
		[JsonProperty("jsonrpc")]
		public string Jsonrpc { get { return "2.0"; } }

		[JsonProperty("method", ItemConverterType = typeof(EnrollmentStateEnumConverter))]
		public EnumOperationOnTerminal Method { get; set; }

		[JsonProperty("id")]
		public string Id { get { return String.Format("{0}", (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds); } }

		[JsonIgnore]
		public object Params { get; set; }

		[JsonIgnore]
		public PaymentAnswerParameters ParamsAnswer { get; set; }

		/// <summary>
		/// DefaultValueHandling.Ignore leaves out a null params or error, so a parameterless
		/// request such as TestConnection carries only jsonrpc, method and id.
		/// </summary>
		[JsonProperty("params", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public JToken ParamsJToken { get; set; }

		[JsonProperty("error", DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Error Error { get; set; }
	}

	/// <summary>
	/// Adds no members of its own.
	/// </summary>
	public class RunOperationOnTerminalClass<T> : RunOperationOnTerminalClass { }
}
