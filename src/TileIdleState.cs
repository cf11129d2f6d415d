using UnityEngine;

/// <summary>
/// No tile in motion. A press on a tile selects it; moving it while pressed drags it, holding it
/// still flips it, and releasing it without moving rotates it.
/// </summary>
public class TileIdleState : MovementState
{
	static MovementState MDragState = new DragState();
	static MovementState MRotatingState = new RotatingState();

	/// <summary>
	/// Movement beyond this share of the screen height starts a drag.
	/// </summary>
	const float dragThreshold = 0.02f;
	/// <summary>
	/// Seconds a still press takes to flip the tile.
	/// </summary>
	const float flipHoldTime = 0.5f;

	Vector3 pressPosition;
	bool hasPressPosition;
	float holdTime;

	public TileIdleState () {}

	/// <summary>
	/// A touch kept from RotatingState has no press position here, so its next hold sets one.
	/// </summary>
	protected override void OnStateEnter ()
	{
		hasPressPosition = false;
		holdTime = 0f;
	}

	protected override void ClickDown(Vector3 screenPos)
	{
		TileMover clicked;

		if (!TouchRaycastTileMover (screenPos, out clicked, out WorldClickPosition)) {
			SelectedTileMover = null;
			return;
		}

		SelectedTileMover = clicked;
		SelectedTileMover.OnClicked (WorldClickPosition);
		HasValidTouch = true;
		CurrentValidTouch = CurrentProcessedTouch;
		pressPosition = screenPos;
		hasPressPosition = true;
		holdTime = 0f;
	}

	protected override void Click(Vector3 screenPos)
	{
		if(!HasValidTouch || CurrentValidTouch != CurrentProcessedTouch || SelectedTileMover == null)
			return;

		if (!hasPressPosition) {
			pressPosition = screenPos;
			hasPressPosition = true;
		}

		if ((screenPos - pressPosition).magnitude > Screen.height * dragThreshold) {
			SelectedTileMover.OnDragStart ();
			CurrentState = MDragState;
			return;
		}

		holdTime += Time.deltaTime;
		if (holdTime >= flipHoldTime) {
			SelectedTileMover.FlipTile ();
			Game.PlaySound (SoundType.tileFlip);
			CurrentState = MRotatingState;
		}
	}

	protected override void ClickUp(Vector3 screenPos)
	{
		if(!HasValidTouch || CurrentValidTouch != CurrentProcessedTouch)
			return;

		HasValidTouch = false;

		// The tile was dropped by RotatingState after a flip; its release does nothing more.
		if (SelectedTileMover == null)
			return;

		SelectedTileMover.RotateTile ();
		Game.PlaySound (SoundType.tileRotate);
		CurrentState = MRotatingState;
	}
}
