/*
 * While the touch that started the drag is still the one being processed, moves the selected tile
 * to each plane hit, then drops it on release, plays the placing sound and returns to the idle
 * state.
 */
using UnityEngine;

public class DragState : MovementState
{
	public DragState () {}
	
	protected override void Click(Vector3 screenPos)
	{
		if(!HasValidTouch || CurrentValidTouch != CurrentProcessedTouch)
			return;

		Vector3 worldPos;

		if (RaycastPlane (screenPos, out worldPos, false))
			SelectedTileMover.OnDrag (worldPos);
	}
	
	protected override void ClickUp(Vector3 screenPos)
	{
		if(!HasValidTouch || CurrentValidTouch != CurrentProcessedTouch)
			return;
		
		HasValidTouch = false;

		Vector3 worldPosition;
		
		if(RaycastPlane (screenPos, out worldPosition, true))
		{
			SelectedTileMover.OnDragEnd (worldPosition);
		} else {
			SelectedTileMover.OnDragEnd (SelectedTileMover.transform.position);
		}

		Game.PlaySound(SoundType.tilePlace);

		CurrentState = MTileIdleState;
	}
}
