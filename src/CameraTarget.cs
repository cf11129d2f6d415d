using UnityEngine;

/// <summary>
/// Class only used to get camera settings needed for CamControl.
/// </summary>
public class CameraTarget : MonoBehaviour {

    [HideInInspector]
	public float fov;

    [HideInInspector]
    public bool isOrthographic;

    [HideInInspector]
    public float OrthographicSize = 10f; //Default value of camera orthographic Size (10)

	//Destroy unused camera settings so all cameras are clones of the main camera
	void Start () {
		// Copies the Camera's settings, then removes it so it renders nothing. Values exist only
		// after Start; without a Camera, fov stays 0 and OrthographicSize 10.
		Camera cam = GetComponent<Camera>();
		if(cam != null) {
			fov = cam.fieldOfView;
            isOrthographic = cam.orthographic;
            OrthographicSize = cam.orthographicSize;
			Destroy(cam);
		}
	}
}
