/*
 * Waits for the selected tile's rotation to finish, then returns to the idle state. A touch on
 * that same tile during the rotation sets snapNext.
 */
using UnityEngine;

public class RotatingState : MovementState
{
	bool snapNext;

	public RotatingState () {}

	protected override void OnStateEnter ()
	{
		snapNext = false;
	}

	protected override void Update()
	{
		base.Update ();

		if(SelectedTileMover.IsRotating)
			return;

		CurrentState = MTileIdleState;

		// Without such a touch the selection is cleared; with one, the tile stays selected in the
		// idle state.
		if(!snapNext)
			SelectedTileMover = null;
	}

	protected override void ClickDown(Vector3 mPos)
	{
		TileMover newClicked;
		
		// snapNext is checked first, so only the first touch during a rotation is taken.
		if (!snapNext && TouchRaycastTileMover (mPos, out newClicked, out WorldClickPosition) && newClicked == SelectedTileMover) {
			HasValidTouch = true;
			CurrentValidTouch = CurrentProcessedTouch;
			snapNext = true;
		}
	}

	protected override void ClickUp(Vector3 mPos)
	{
		if(!HasValidTouch || CurrentValidTouch != CurrentProcessedTouch)
			return;
		
		HasValidTouch = false;
		snapNext = false;
	}
}
