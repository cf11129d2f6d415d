/*
 * On first enable, computes endPosition.x from the canvas width, its own anchorMin.x and half of
 * Target's width, then moves in. Because isInit is already set, the base coroutine keeps the
 * inspector startPosition and skips its one-frame wait.
 */
using UnityEngine;

public class UIMoveTarget : UIMoveIn {

	public RectTransform Target;


	protected override void OnEnable() {
		
		if (!isInit) {
			isInit = true;
			moveInEaser = new Vector3Easer(MoveInEaseType);
			mTrans = GetComponent<RectTransform>();
			endPosition.x = -HoldingCanvas.rect.width * mTrans.anchorMin.x + Target.rect.width / 2.0f;
		}

		

		if (MoveInOnEnable) {
			MoveIn();
		}
	}

}
