/*
 * Animates a grid of square objects in and out by scaling. AddSquare parents each square and sets
 * its scale to zero. OnSetupFinished then builds one easer and one staggered delay per square and
 * shows the grid. Show and Hide must only run after setup, because the coroutine indexes those
 * arrays. Hide plays the same animation from 1 down to 0 and destroys the grid's game object once
 * every easer has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardGrid : MonoBehaviour {
    public bool show { get; private set; }
    public EasingFunctions.EaseType EaseMethod;
    public Vector3 posOff;
    public Vector3 posOn;
    public float animationTime;
    public float maxDelay;
    private FloatEaser[] SquareScaleEasers;
    private float[] delays;
    private List<GameObject> actSqares = new List<GameObject>();

    private void Awake() {
        transform.position = posOff;
    }

    public void Show() {
        show = true;
        StartCoroutine(GridAnimationRoutine());
    }

    public void Hide() {
        show = false;
        StartCoroutine(GridAnimationRoutine());
    }

    /// <summary>
    /// Starts every easer, then each frame copies every easer's current value into its square's
    /// uniform scale. It keeps going until all easers report finished.
    /// </summary>
    IEnumerator GridAnimationRoutine() {
        for (int i = 0; i < SquareScaleEasers.Length; i++) {
            FloatEaser GSEaser = SquareScaleEasers[i];
            if (show)
                GSEaser.Start(0, 1, animationTime, delays[i]);
            else
                GSEaser.Start(1, 0, animationTime,delays[i]);
        }

        bool finished = false;

        while (!finished) {
            finished = true;
            for (int i =0; i < SquareScaleEasers.Length; i++) {

                FloatEaser GSEaser = SquareScaleEasers[i];
                if (!GSEaser.Finished)
                    finished = false;

                float val = GSEaser.GetCurrentValue();
                actSqares[i].transform.localScale = new Vector3(val, val, val);
            }
            yield return new WaitForEndOfFrame();
        }

        if(!show)
            Destroy(this.gameObject);
        
        yield return null;
    }

    public void AddSquare(GameObject _square) {
        actSqares.Add(_square);
        _square.transform.parent = transform;
        _square.transform.localScale = Vector3.zero;
    }

    public void OnSetupFinished() {
        SquareScaleEasers = new FloatEaser[actSqares.Count];
        delays = new float[actSqares.Count];
        float delayStep = actSqares.Count > 1 ? 1f / (actSqares.Count - 1) : 0f;
        for (int i = 0; i < SquareScaleEasers.Length; i++) {
            SquareScaleEasers[i] = new FloatEaser(EaseMethod);
            // Delays spread evenly from 0 to maxDelay. With 5 squares and maxDelay 1 they are 0,
            // 0.25, 0.5, 0.75 and 1, each plus Mathf.Epsilon.
            delays[i] = (i * delayStep * maxDelay) + Mathf.Epsilon;
        }
        Show();
    }

    public void OnSuicide() {
        Hide();
    }
}
