using UnityEngine;

/// <summary>
/// Draws a full-screen texture through OnGUI with an alpha that fades towards 0 or 1.
/// </summary>
public class ScreenOverlay : MonoBehaviour
{
    public float fadeTime; // fading duration
    public Texture2D texture; // texture to fade
    public int guiDepth = 0;
    public Color color;

    public bool destroyOnFadeout = true;

    private float alpha; // the texture's alpha value between 0 and 1
    private float speed; // the fading speed
    private bool fadeOut; // if true fade out, if false fade in

    public void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        alpha = color.a; // start with the alpha of the configured color
        // A non-positive fadeTime falls back to a one-second fade instead of dividing by zero.
        speed = (fadeTime > 0) ? 1 / fadeTime : 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (fadeOut && alpha > 0)
        {
            // Fading out is not clamped, so alpha may end slightly below 0; OnGUI and IsVisible
            // treat that as hidden.
            alpha -= Time.deltaTime * speed;
        }
        else if (!fadeOut && alpha < 1)
        {
            alpha += Time.deltaTime * speed;
            if (alpha > 1)
            {
                alpha = 1;
            }
        }
    }

    void OnGUI()
    {
        if (alpha > 0)
        {
            GUI.depth = guiDepth;
            // Only alpha is taken from the fade; the configured colour's RGB is not applied.
            GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texture);
            GUI.color = Color.white;
        }
    }

    public void FadeOut(bool _fadeOut)
    {
        fadeOut = _fadeOut;
    }

    public float GetAlpha()
    {
        return alpha;
    }

    public bool IsVisible()
    {
        return alpha > 0 ? true : false;
    }
}
