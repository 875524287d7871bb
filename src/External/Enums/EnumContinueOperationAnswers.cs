namespace Resto.Front.Api.ObvoVel.External.Enums
{
	/// <summary>
	/// Перечень ответов 
	/// </summary>
	public enum EnumContinueOperationAnswers
	{
		/// <summary>
		/// These values cross the native boundary as 0 and 1. Reordering them changes what the
		/// library receives.
		/// </summary>
		ABORT_OPERATION,
		CONTINUE_OPERATION
	}

	/// <summary>
	/// Перечень состояний проведения операций
	/// </summary>
	public enum EnumOperationStatuses
	{
		/// <summary>
		/// Native code sends these by position. Inserting or reordering members shifts their
		/// meaning.
		/// </summary>
		OperationStarted,
		CurrencySelection,
		AmountInput,
		PaymentMethodSelection,
		CardholderVerification,
		Connection,
		Request,
		Response,
		Aborted,
		Failed,
		Success,
		Timeout,
		OperationFinished,
		UnknownStatus,
		Printing
	}
}
