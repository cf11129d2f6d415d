using UnityEngine;
using System.Collections;

/// <summary>
/// The base screen, which handles show and close, the camera, fading and the return button.
/// </summary>
public class IScreen : IClickReciever {

	public ScreenID id;
	public ScreenID ReturnId = ScreenID.mainmenu; 
	public bool HasReturnButton = true;			//activate the return button
	public bool ZoomInOnShow;
	public float ZoomInDelay;
	public bool WaitTileAnimationEnd;

	public CameraTarget camTarget;
	public Overlay overlay;
    public int targetFrameRate = 30;

	Coroutine changeRoutine = null;

	public virtual void OnAwake(){
	}
		
	public virtual void Return(){
        MovementState.Reset();
		
		// Movement state is reset even when there is nowhere to return to.
		if (ReturnId == ScreenID.undef)
			return; 

		Game.PlaySound(SoundType.button);
		Game.SetNextScreen(ReturnId);
	}

	public virtual void Show() {
		gameObject.SetActive(true);
        Application.targetFrameRate = targetFrameRate;
		if (camTarget != null) {
			// The last argument is true only while the overlay is more than half visible.
			CamControl.SetState(CamState.free, camTarget, overlay != null && overlay.alpha > 0.5f);
			if(ZoomInOnShow)
				CamControl.ZoomAnimation(true, ZoomInDelay);
		}

		ConstantUIManager.SetReturnButton(HasReturnButton);
	}

	IEnumerator ReturnAfterTileAnimation() {
		Puzzle p = GameLevels.myRef.CurrentPuzzle;

		//wait for tiles to recover
		while(!p.HasFinishedSpawn) {
			yield return new WaitForEndOfFrame();
		}

		internalClose();
		yield return null;
	}
	
	public virtual void Close() {
		//force close of a message box if it was open before the fade is called
		if (WaitTileAnimationEnd) {
			// A second Close restarts the wait rather than running two of them.
			if(changeRoutine != null)
				StopCoroutine(changeRoutine);
			changeRoutine = StartCoroutine(ReturnAfterTileAnimation());
		} else {
			internalClose();
		}
	}

	void internalClose() {
		MessageWindowHandler.CloseMessage();

		//fade
		if (overlay != null) {
			// With an overlay, deactivation waits for OnFadeOutComplete; without one, the screen
			// closes at once.
			overlay.Show(true);
		} else {
			gameObject.SetActive(false);
			Game.OnScreenClosed(this);
		}

		if (camTarget != null && ZoomInOnShow) {
				CamControl.ZoomAnimation(false, 0f);
			}
	}
	
	public virtual void OnFadeOutComplete() {
		gameObject.SetActive(false);
		// The fade-in is asked for first, so a next screen that moves on in its Show keeps its fade.
		overlay.Show(false);
		Game.OnScreenClosed(this);
	}
	
	public virtual void OnFade( float _progress ) {
	}

	public virtual void CamAtTarget() {

	}
}
