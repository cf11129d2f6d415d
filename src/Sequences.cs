/*
 * Plays one sequence that moves the target up while rotating it, then flattens it, with an X slide
 * throughout.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour {
	public Transform target;	// Assign in inspector

	void Start()
	{
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(target.DOMoveY(2, 1));
		mySequence.Join(target.DORotate(new Vector3(0,135,0), 1));
		mySequence.Append(target.DOScaleY(.2f, 1));
		// Duration() is read here as 2 seconds, so the slide spans both steps.
		mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());
		mySequence.SetLoops(4,LoopType.Yoyo);
	}
}
