/*
 * A selectable button in a radio group. At Start it records its normal sprite, text color and
 * scale, and registers itself with its group under its index. SetSelected then swaps between those
 * normal values and the configured selected ones, and can also set an Animator's "selected" bool.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioButton : MonoBehaviour
{
    public int index;
    public RadionButtonGroup group;
    public Sprite spriteSelected;
    public bool changeSprite = true;

    public bool changeTextColor;
    public Color textColorSelected;

    public bool changeScaling;
    public Vector3 scalingSelected;

    public bool useAnimator;

    private Sprite spriteNormal;
    private Color textColorNormal;
    private Text textComponent;

    private Vector3 scalingNormal;

    private Animator animator;

    // Use this for initialization
    void Start()
    {
        if (changeSprite)
        {
            // Normal values are read only in Start, so SetSelected has to run after Start for the
            // unselected state to restore them.
            spriteNormal = gameObject.GetComponent<Image>().sprite;
        }
        if (changeTextColor)
        {
            textComponent = gameObject.GetComponentInChildren<Text>();
            if (textComponent != null)
            {
                textColorNormal = textComponent.color;
            }
        }
        if (changeScaling)
        {
            scalingNormal = gameObject.transform.localScale;
        }
        if (group != null)
        {
            group.AddButton(this, index);
        }
        animator = GetComponent<Animator>();
    }

    public void SetSelected(bool _selected)
    {
        // If no selected sprite is set, the Image keeps its current sprite in both states.
        if (changeSprite && spriteSelected != null)
        {
            gameObject.GetComponent<Image>().sprite = _selected ? spriteSelected : spriteNormal;
        }
        if (changeTextColor && textComponent != null)
        {
            textComponent.color = _selected ? textColorSelected : textColorNormal;
        }
        if (changeScaling)
        {
            gameObject.transform.localScale = _selected ? scalingSelected : scalingNormal;
        }
        if (useAnimator && animator != null)
        {
            animator.SetBool("selected", _selected);
        }
    }
}
