using UnityEngine;

public class MoveInfo {

	public float   time;
	public Vector3 pos;
}

/// <summary>
/// Simple class to store position and rotation of the camera.
/// Has a few functions to make the code a little more readable.
/// </summary>
public class MovePosition {

	public Vector3    pos;
	public Quaternion rot;
    public float fov;

    /// <summary>
    /// Copies the target's world pose and the fov that CameraTarget read in Start.
    /// </summary>
    public void Set(CameraTarget _target) {
        pos = _target.transform.position;
		rot = _target.transform.rotation;
        fov = _target.fov;
    }

	public void Set(Vector3 _pos, Quaternion _rot, float _fov) {
		pos = _pos;
		rot = _rot;
        fov = _fov;
	}

	public void Set(MovePosition _pos) {
		pos = _pos.pos;
		rot = _pos.rot;
        fov = _pos.fov;
    }
}

/// <summary>
/// The camera can be controlled by this class.
/// Scrolling and zooming functions called from UIListener.
/// </summary>
public class CamControl : MonoBehaviour {

	/// <summary>
	/// The last CamControl to wake becomes the instance every static method uses.
	/// </summary>
	public static CamControl instance;

    public CameraTarget     startPosition;

    //! Sensitivity of cam movement during mouse movement at screen edges
    public float            sensitivity = 1.8f;

    //! Size of area from which maximum acceleration in border direction begins
    public float            border = 1.0f;

    public float            zoomFactor = 20.0f;


    /// <summary>
    /// Static, so shared by all instances; Update restores it to true when a zoom finishes in the
    /// free state.
    /// </summary>
    public static bool      scrollingEnabled { get; protected set; }
    public static CamState  state { get; protected set; }

    public Camera cam;


    void Awake () {
        scrollingEnabled = true;
        instance = this;
        state    = CamState.free;

        // Create MovePosition arrays for all states
        for (int i = 0; i < (int)CamState.numStates; ++i)
            savedPositions[i] = new MovePosition();
    }

	void Start () {
		
	}

    /// <summary>
    /// Lerping towards target on zoom.
    /// </summary>
    void Update () {

        // Zoom zoom
        if (!scrollingEnabled)
        {
            // Progress runs only while scrolling is off; zoomCounter goes from 0 to 1 at zoomSpeed
            // per second.
            if(zoomIn && zoomCounter < 1.0f)
            {
                zoomCounter += zoomSpeed * Time.deltaTime;

                if( zoomCounter >= 1.0f ) // FINSIHED!
                {
                    // Clamped to exactly 1 so LerpZoom lands on the target and IsZooming turns
                    // false.
                    zoomCounter = 1.0f;

                    if(Game.actScreen != null)
                        Game.actScreen.CamAtTarget();

                    // Other states keep scrolling locked until EnableScrolling is called.
                    if (state == CamState.free)
                        scrollingEnabled = true;
                }
            }

            // Still runs after finishing, holding the camera at the target pose every frame.
            LerpZoom();
        }
    }

    // Set start position anew from startPosition var
    public static void SetStartPosition() {
        SetState(CamState.free, instance.startPosition, true);
    }

    public static Vector3 GetPosition() {
        return instance.transform.position;
    }

    public static Transform GetTransform() {
        return instance.transform;
    }

    // Disable scrolling, for example while zooming or other camera animations
    public static void EnableScrolling(bool _enable) {
        scrollingEnabled = _enable;
    }

    // Zoom in on target
    public static void ZoomIn(CameraTarget _target, float _time) {
        instance.zoomIn          = true;
        // Example: _time 1 gives 0.5 per second, so the zoom lasts 2 seconds, twice _time. _time 0
        // gives infinity and finishes on the next frame.
        instance.zoomSpeed       = 0.5f / _time;
        instance.zoomStartPos.Set (instance.transform.position, instance.transform.rotation, instance.cam.fieldOfView);
        instance.zoomTargetPos.Set(_target);
        instance.zoomCounter     = 0.0f;
        scrollingEnabled         = false;
    }

    // Zoom in on target
    public static void ZoomIn(MovePosition _target, float _time) {
        instance.zoomIn = true;
        instance.zoomSpeed = 0.5f / _time;
        instance.zoomStartPos.Set(instance.transform.position, instance.transform.rotation, instance.cam.fieldOfView);
        instance.zoomTargetPos.Set(_target);
        instance.zoomCounter = 0.0f;
        scrollingEnabled = false;
    }

    // Set position without zooming to it
    public static void SetPosition(CameraTarget _target) {
        instance.zoomIn          = true;
        instance.zoomSpeed       = 1.0f;
        instance.zoomStartPos.Set (instance.transform.position, instance.transform.rotation, instance.cam.fieldOfView);
        instance.zoomTargetPos.Set(_target);
        // Counter already 1, so the next Update snaps to the target without calling CamAtTarget,
        // and scrolling stays disabled.
        instance.zoomCounter     = 1.0f;
        scrollingEnabled         = false;
    }

    public static bool IsZooming() {
        return (instance.zoomIn && instance.zoomCounter < 1.0f) ||
               (!instance.zoomIn && instance.zoomCounter > 0.0f);
    }

    // Save cam position for old state, reset to startPosition and zoom in for new state
    public static void SetState(CamState _state, CameraTarget _target, bool _instant) {
        // Saves the pose under the state being left; state changes only further down.
        instance.savedPositions[(int) state].Set(instance.transform.position, instance.transform.rotation, instance.cam.fieldOfView);
		
		if( _target != null )
		{
        	// A given target is zoomed to; without one the pose saved for _state is restored.
        	CamControl.ZoomIn( _target, 1.0f);
		}
		else
		{
			CamControl.ZoomIn( instance.savedPositions[ (int)_state ], 1.0f );
		}
		
        state = _state;

        if (_target != null)
        {
            // Projection switches at once, not eased, at the start of the zoom.
            instance.cam.orthographic = _target.isOrthographic;
            instance.cam.orthographicSize = _target.OrthographicSize;
        }

        // An instant switch skips the finishing branch in Update, so CamAtTarget is not called and
        // scrolling stays off.
        if (_instant) { instance.zoomCounter = 1.0f; }
    }
    public CameraAnimation CamAnimation;

    public static void ZoomAnimation(bool InOut, float sDelay)
    {
        // StopAllCoroutines affects only coroutines started on this component.
        instance.StopAllCoroutines();
        // The current orthographic size becomes the base that ZoomInVal and ZoomOutVal scale.
        instance.CamAnimation.Init(instance.cam.orthographicSize);
        instance.CamAnimation.Delay = sDelay;

        if(InOut)
            instance.CamAnimation.ZoomIn();
        else
            instance.CamAnimation.ZoomOut();
    }

    //! Actually lerps the camera between two animations
    private void LerpZoom() {
        // Sine easing starts fast and slows on arrival; counter 0.5 gives about 0.707 of the way.
        float zoom = Mathf.Sin(zoomCounter * (Mathf.PI / 2.0f));
		transform.position = Vector3.Lerp (zoomStartPos.pos, zoomTargetPos.pos, zoom);
		// Quaternion.Lerp normalizes its result, so the rotation stays valid.
		transform.rotation = Quaternion.Lerp (zoomStartPos.rot, zoomTargetPos.rot, zoom);
        cam.fieldOfView    = Mathf.Lerp (zoomStartPos.fov, zoomTargetPos.fov, zoom);
    }

    //! Replace one of the positions for new states
    public static void OverwriteSavedState(CamState _state, CameraTarget _target) {
        instance.savedPositions[(int)_state].Set(_target);
    }

    // Internal variables
    private bool          zoomIn;
    private float         zoomCounter;
    private float         zoomSpeed;
    private MovePosition  zoomStartPos = new MovePosition();
    private MovePosition  zoomTargetPos = new MovePosition();
    private MovePosition[] savedPositions = new MovePosition[(int)CamState.numStates];

}
