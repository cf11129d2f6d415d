/*
 * Turns a press and release over the same collider into a click. The press records the object
 * under the pointer in a static field. On release, the object hit is compared with it and, if they
 * match and are not null, it is sent an OnUserClick message. Hits come from a raycast from the
 * main camera, capped at 100 units, and the result is kept for GetHitInfo.
 */
using UnityEngine;

public class ClickRayCast : MonoBehaviour {
	static GameObject downObject;
	static RaycastHit hitInfo;

	void Awake() {
		// Keeps this component across scene loads.
		DontDestroyOnLoad(this);
	}
	

	public void Update () 
	{
	}

	void HandleMouseInput()
	{
		if (Input.GetMouseButtonDown(0)) 
		{
			downObject = GetObjectUnderPoint((int)Input.mousePosition.x, (int)Input.mousePosition.y);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			GameObject upObject = GetObjectUnderPoint((int)Input.mousePosition.x, (int)Input.mousePosition.y);
			if (upObject == downObject)
			{
				OnObjectActivated(upObject);
			}
		}		
	}

	void HandleTouchInput() 
	{		
		if (Input.touches.Length == 0)
			return;

		Touch touch = Input.touches[0];

		if (touch.phase == TouchPhase.Began)
		{
			downObject = GetObjectUnderPoint((int)touch.position.x, (int)touch.position.y);
		}
		else if (touch.phase == TouchPhase.Ended) 
		{
			GameObject upObject = GetObjectUnderPoint((int)touch.position.x, (int)touch.position.y);
			if (upObject == downObject)
			{
				OnObjectActivated(upObject);
			}
		}
	}

	void OnObjectActivated(GameObject _obj)
	{
		if (_obj == null)
			return;

		_obj.SendMessage("OnUserClick", SendMessageOptions.DontRequireReceiver);
	}

	static public GameObject GetObjectUnderPoint(int _x, int _y, int _layerMask)
	{
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(_x, _y, 0));
	 	float maxdist = 100f;
	 	// hitInfo is static, so GetHitInfo returns the result of the latest raycast from any
	 	// caller.
	 	bool didHit = Physics.Raycast(ray, out hitInfo, maxdist, _layerMask);

		if (didHit)
			return hitInfo.collider.gameObject;
		else
			return null;
	}

	static public GameObject GetObjectUnderPoint(int _x, int _y)
	{
		int layerMask = 256;
		return GetObjectUnderPoint(_x, _y, layerMask);
	}


	static public GameObject GetDownObject()
	{
		return downObject;
	}

	static public RaycastHit GetHitInfo()
	{
		return hitInfo;
	}
}
