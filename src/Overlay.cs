using UnityEngine;
using UnityEngine.UI;

public class Overlay : MonoBehaviour
{
    private float fadeSpeed;
    private Image cImage;
	public bool show{get; protected set; }
	public float alpha {get; protected set; }
	public float fadeTime = 0.6f;
	
    private void Awake()
    {
		// With fadeTime 0.6, alpha changes by about 1.67 per second, so a full fade takes 0.6 s.
		fadeSpeed = 1 / fadeTime;
		alpha = 0;
		cImage = GetComponent<Image>();
		cImage.color = Color.clear;
    }

    private void Update()
    {		
        if (show && alpha <= 1)
		{
			alpha += fadeSpeed * Time.deltaTime;
			// Only the frame on which alpha crosses 1 reports completion instead of a fade step.
			// alpha is held at 1, so a screen that closes in that same frame completes its fade too.
			if (alpha >= 1)
			{
				alpha = 1;
				Game.actScreen.OnFadeOutComplete();	
			}
			else
			{
				Game.actScreen.OnFade(alpha);	
			}
		}
		else if (!show && alpha > 0)
		{
			alpha -= fadeSpeed * Time.deltaTime;
			Game.actScreen.OnFade(alpha);
		}
		cImage.color = new Color(0,0,0, Mathf.Clamp01(alpha));
		
		// The overlay deactivates itself once it has fully faded in; Show(true) reactivates it.
		if(!show && alpha <= 0)
		{
			gameObject.SetActive(false);
		}
    }
	
	public void Show(bool _show)
	{
		show = _show;
		if(show)
			gameObject.SetActive (show);
	}
}
