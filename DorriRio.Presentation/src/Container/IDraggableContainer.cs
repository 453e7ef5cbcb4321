/*
 * Lets a container take drag movement as a vector and a notice when the drag ends.
 */
using Microsoft.Xna.Framework;

namespace DorriRio.Presentation.Container
{
	public interface IDraggableContainer
	{
		void DragUpdate(Vector2 drag);
		void DragFinished();
	}
}
