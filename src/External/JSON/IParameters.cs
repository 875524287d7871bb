namespace Resto.Front.Api.ObvoVel.External.JSON
{
	/// <summary>
	/// Marks the classes that are sent as the params of a terminal request.
	/// </summary>
	internal interface IParameters
	{
	}
}
