/*
 * Receives pad drag input as the latest delta and the accumulated sum.
 */
namespace NorneFen
{
	namespace UI
	{
		public interface IDragMover
		{
			void OnMovePad(UnityEngine.Vector2 dragDelta, UnityEngine.Vector2 dragSum);
		}
	}
}
