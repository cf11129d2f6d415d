using UnityEngine;

/// <summary>
/// Placed once in the scene. While movement is on, feeds each frame's press, hold and release of
/// the mouse or the first touch into the current MovementState, then updates that state.
/// </summary>
public class MovementHandler : MonoBehaviour
{
	static bool movementEnabled;

	/// <summary>
	/// The camera's view on the table plane: the box around the four screen corners cast onto it.
	/// </summary>
	public static Bounds CameraBounds
	{
		get
		{
			Vector3 min = Vector3.zero, max = Vector3.zero, corner;
			Vector3[] screenCorners = new Vector3[] {
				new Vector3(0f, 0f, 0f), new Vector3(Screen.width, 0f, 0f),
				new Vector3(0f, Screen.height, 0f), new Vector3(Screen.width, Screen.height, 0f) };

			for (int i = 0; i < screenCorners.Length; i++)
			{
				MovementState.RaycastPlane(screenCorners[i], out corner, false);
				if (i == 0)
				{
					min = max = corner;
					continue;
				}
				min = new Vector3(Mathf.Min(min.x, corner.x), 0f, Mathf.Min(min.z, corner.z));
				max = new Vector3(Mathf.Max(max.x, corner.x), 0f, Mathf.Max(max.z, corner.z));
			}

			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	/// <summary>
	/// Turning movement off drops the selection, so a drag cut short does not carry over.
	/// </summary>
	public static void SetMovement(bool enabled)
	{
		movementEnabled = enabled;
		if (!enabled)
			MovementState.Reset();
	}

	void Update()
	{
		if (!movementEnabled)
			return;

		// A touch screen also reports its first touch as the mouse, so touches go first.
		if (Input.touches.Length > 0)
		{
			Touch touch = Input.touches[0];
			MovementState.ProcessInput(touch.fingerId, new Vector3(touch.position.x, touch.position.y, 0f), touch.phase);
		}
		else if (Input.GetMouseButtonDown(0))
		{
			MovementState.ProcessInput(0, Input.mousePosition, TouchPhase.Began);
		}
		else if (Input.GetMouseButton(0))
		{
			MovementState.ProcessInput(0, Input.mousePosition, TouchPhase.Moved);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			MovementState.ProcessInput(0, Input.mousePosition, TouchPhase.Ended);
		}

		MovementState.UpdateState();
	}
}
