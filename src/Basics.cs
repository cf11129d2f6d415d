using UnityEngine;
using DG.Tweening;
                         
public class Basics : MonoBehaviour {
    public Transform cubeA;	// Assign in inspector
    public Transform cubeB;	// Assign in inspector

    void Start()
    {
		// Init takes recycling off, safe mode on and logging of errors only, and runs before any
		// tween here is created.
		DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

		// Tweening parameters as usual
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);

		// DOTween.To
		DOTween.To(()=> cubeB.position, x => cubeB.position = x, new Vector3(-2,2,0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
