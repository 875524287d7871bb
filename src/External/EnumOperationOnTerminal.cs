/*
 * Lists the commands that can be sent as the method of a JSON-RPC request to the native terminal
 * library, each with a fixed number; a named converter handles its JSON form.
 */
using Newtonsoft.Json;
using Resto.Front.Api.ObvoVel.External.Enums;

namespace Resto.Front.Api.ObvoVel.External
{
	[JsonConverter(typeof(EnrollmentStateEnumConverter))]
	public enum EnumOperationOnTerminal
	{
		Unknown = 0,

		TestConnection = 1,

		TestConnectionWithHost = 2,

		Transaction = 3,

		Reconciliation = 4,

		ServiceMenu = 5,

		PressKey = 6,

		ShowQrCode = 7,

		SessionTMS = 8,

		Reboot = 9,

		SetDateTime = 10,

		Activation = 11,

		Result = 12,

		ShortReport = 13,

		FullReport = 14,

		ReconciliationResult = 15
	}
}
