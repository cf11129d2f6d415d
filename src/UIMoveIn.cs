/*
 * Slides a RectTransform into place from just outside one edge of HoldingCanvas. On its first run
 * the coroutine waits one frame so layout rects are valid, then sets only the x or y of
 * startPosition, depending on Side; every run eases anchoredPosition to endPosition after
 * DelayTime.
 */
using System.Collections;
using UnityEngine;

public class UIMoveIn : MonoBehaviour {
	public bool MoveInOnEnable = true;
	
	public RectTransform HoldingCanvas;
	public RectTransform.Edge Side;

	public float AnimationTime;
	public float DelayTime;
	public EasingFunctions.EaseType MoveInEaseType;

	public Vector3 startPosition;
	public Vector3 endPosition;

	public bool Debug;


	protected RectTransform mTrans;
	protected Vector3Easer moveInEaser;
	protected bool isInit;



	protected virtual void OnEnable() {
		if (MoveInOnEnable) {
			MoveIn();
		}
	}

	public void MoveIn() {
		StopAllCoroutines();
		StartCoroutine(MoveInAnimation());
	}

	IEnumerator MoveInAnimation() {
		if (!isInit) {
			yield return new WaitForEndOfFrame();
			isInit = true;
			moveInEaser = new Vector3Easer(MoveInEaseType);
			mTrans = GetComponent<RectTransform>();
			switch (Side) {
				case RectTransform.Edge.Bottom:
					// Example: canvas height 1000, anchorMin.y 0.5, height 200 and pivot 0.5 give
					// -500 - 100 = -600, which puts the top edge exactly at the canvas bottom.
					startPosition.y = -HoldingCanvas.rect.height * mTrans.anchorMin.y - (mTrans.rect.height * mTrans.pivot.y);
					break;
				case RectTransform.Edge.Left:
					startPosition.x = -HoldingCanvas.rect.width * mTrans.anchorMin.x - (mTrans.rect.width * mTrans.pivot.x);
					break;
				case RectTransform.Edge.Right:
					startPosition.x = HoldingCanvas.rect.width * mTrans.anchorMax.x + (mTrans.rect.width * mTrans.pivot.x);
					break;
				case RectTransform.Edge.Top:
					startPosition.y = HoldingCanvas.rect.height * mTrans.anchorMax.y + (mTrans.rect.height * mTrans.pivot.y);
					break;
			}
		}

		moveInEaser.Start(startPosition, endPosition, AnimationTime, DelayTime);
		do {
			// The position is set before yielding, so the start position shows on the first frame.
			mTrans.anchoredPosition = moveInEaser.GetCurrentValue();
			yield return new WaitForEndOfFrame();
		} while (!moveInEaser.Finished);
		yield return null;
	}

	/// <summary>
	/// Clearing isInit before calling OnEnable makes the start position be computed again.
	/// </summary>
	void Update() {
		if (Debug) {
			Debug = false;
			StopAllCoroutines();
			isInit = false;
			OnEnable();
		}
	}
}
