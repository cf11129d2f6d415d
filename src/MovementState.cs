using UnityEngine;

/// <summary>
/// Base of the tile control states. The selection, the touch that owns it and the current state
/// are shared by all states; MovementHandler feeds the input through ProcessInput and UpdateState.
/// </summary>
public class MovementState
{
	public static MovementState MTileIdleState = new TileIdleState();
	static MovementState currentState = MTileIdleState;

	public static bool HasValidTouch;
	public static int CurrentValidTouch, CurrentProcessedTouch;
	public static Vector3 WorldClickPosition;
	public static TileMover SelectedTileMover;

	/// <summary>
	/// Setting a state calls its OnStateEnter.
	/// </summary>
	public static MovementState CurrentState
	{
		get { return currentState; }
		protected set
		{
			currentState = value;
			currentState.OnStateEnter();
		}
	}

	public MovementState () {}

	public static void Reset()
	{
		HasValidTouch = false;
		SelectedTileMover = null;
		CurrentState = MTileIdleState;
	}

	/// <summary>
	/// Hands one press (Began), hold (Moved or Stationary) or release (Ended or Canceled) of a touch
	/// to the current state; the mouse uses touch 0.
	/// </summary>
	public static void ProcessInput(int touch, Vector3 screenPos, TouchPhase phase)
	{
		CurrentProcessedTouch = touch;

		if (phase == TouchPhase.Began)
			currentState.ClickDown(screenPos);
		else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
			currentState.ClickUp(screenPos);
		else
			currentState.Click(screenPos);
	}

	public static void UpdateState()
	{
		currentState.Update();
	}

	protected virtual void OnStateEnter() {}
	protected virtual void Update() {}
	protected virtual void ClickDown(Vector3 screenPos) {}
	protected virtual void Click(Vector3 screenPos) {}
	protected virtual void ClickUp(Vector3 screenPos) {}

	/// <summary>
	/// Casts the ray through the screen point onto the table plane (y = 0, where the card squares
	/// lie); rasterize snaps the point to the card grid.
	/// </summary>
	public static bool RaycastPlane(Vector3 screenPos, out Vector3 worldPos, bool rasterize)
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		worldPos = Vector3.zero;

		if (ray.direction.y == 0f)
			return false;

		float distance = -ray.origin.y / ray.direction.y;
		if (distance < 0f)
			return false;

		worldPos = ray.origin + ray.direction * distance;
		if (rasterize)
			worldPos = TileMover.RasterPosition(worldPos);
		return true;
	}

	/// <summary>
	/// Finds the tile model under the screen point (ClickRayCast's layer 8) and the TileMover on it
	/// or its parents; worldPos is the hit point on the model.
	/// </summary>
	public static bool TouchRaycastTileMover(Vector3 screenPos, out TileMover tileMover, out Vector3 worldPos)
	{
		tileMover = null;
		worldPos = Vector3.zero;

		GameObject hitObject = ClickRayCast.GetObjectUnderPoint((int)screenPos.x, (int)screenPos.y);
		if (hitObject == null)
			return false;

		worldPos = ClickRayCast.GetHitInfo().point;

		Transform t = hitObject.transform;
		while (t != null && tileMover == null)
		{
			tileMover = t.GetComponent<TileMover>();
			t = t.parent;
		}

		return tileMover != null;
	}
}
