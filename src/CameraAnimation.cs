using System.Collections;
using UnityEngine;

// This class represents a zoom animation of a single camera.
// The zoom will start as soon as ZoomIn or ZoomOut is executed.
// A delay (in seconds) can be inserted with the Delay value.
// Zoom duration is also editable.
public class CameraAnimation : MonoBehaviour
{
    void Awake()
    {
        // Undef lets the first ZoomIn or ZoomOut always run.
        CurrentZoomState = ZoomState.Undef;
        camRef = GetComponent<Camera>();
    }

    public enum ZoomState
    {
        ZoomedOut = 0,
        ZoomedIn = 1,
        Undef = 2
    };

    public float ZoomOutVal = 1.1f;
    public float ZoomInVal = 1.0f;
    public float ZoomDuration = 0.5f;
    public float Delay = 0.2f; // default delay in sec

    public EasingFunctions.EaseType ZoomEaseMethod;

    public ZoomState CurrentZoomState { get; private set; }

    private FloatEaser zoomEaser;

    private float start;
    private float end;

    private float defaultVal;

    private Camera camRef;

    private bool delay;


    // MUST BE CALLED FROM OUT SIDE
    public void Init(float defaultZoomVal)
    {
        defaultVal = defaultZoomVal;
        zoomEaser = new FloatEaser(ZoomEaseMethod);
    }

    public void ZoomIn()
    {
        if (CurrentZoomState == ZoomState.ZoomedIn)
            return;

        // While zooming in, the state reads ZoomedOut, and when done it becomes ZoomedIn; while
        // zooming out it reads ZoomedIn.
        CurrentZoomState = ZoomState.ZoomedOut;
        start = ZoomOutVal;
        end = ZoomInVal;
        delay = true;
        StartCoroutine(Zoom());
    }
    public void ZoomOut()
    {
        if (CurrentZoomState == ZoomState.ZoomedOut)
            return;

        CurrentZoomState = ZoomState.ZoomedIn;
        start = ZoomInVal;
        end = ZoomOutVal;
        delay = false;
        StartCoroutine(Zoom());
    }

    private IEnumerator Zoom()
    {
        // Snaps to the start scale, so a zoom begun mid-animation jumps. Example: base 5 and
        // ZoomOutVal 1.1 start at 5.5.
        camRef.orthographicSize = defaultVal * start;

        float cDelay = 0.0f;
        // Only zoom-in waits for Delay; zoom-out starts at once.
        if (delay)
            cDelay = Delay;

        zoomEaser.Start(start, end, ZoomDuration, cDelay);
        while (!zoomEaser.Finished)
        {
            camRef.orthographicSize = defaultVal * zoomEaser.GetCurrentValue();
            yield return new WaitForEndOfFrame();
        }

        if (CurrentZoomState == ZoomState.ZoomedOut)
            CurrentZoomState = ZoomState.ZoomedIn;
        else if (CurrentZoomState == ZoomState.ZoomedIn)
            CurrentZoomState = ZoomState.ZoomedOut;

        yield return null;
    }
}
