/*
 * Holds four read-only integer edges: left, top, right and bottom.
 */
namespace Resto.Front.Api.ObvoVel.Helpers
{
	public struct Rectangle
	{
		public readonly int Left;

		public readonly int Top;

		public readonly int Right;

		public readonly int Bottom;
	}
}
